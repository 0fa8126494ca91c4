/*
 * Adds an extension that swaps two elements of an array in place.
 */
namespace SVM
{
    internal static class SVMExtensions
    {
        public static void SwapIndex<T>(this T[] list, int i, int j)
        {
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
