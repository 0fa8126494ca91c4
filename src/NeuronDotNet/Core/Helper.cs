/*
 * Gives a random permutation of 0..size-1 for each epoch's order, and argument checks that throw
 * ArgumentException or ArgumentOutOfRangeException.
 */
using System;

namespace NeuronDotNet.Core
{
	public static class Helper
	{
		public static int[] GetRandomOrder(int size)
		{
			int[] order = new int[size];
			for (int i = 0; i < size; i++)
			{
				order[i] = i;
			}
			// The shuffle is in place, and size 0 gives an empty array.
			Random.Shared.Shuffle(order);
			return order;
		}

		public static void ValidatePositive(int value, string name)
		{
			if (value <= 0)
			{
				throw new ArgumentException(name + " must be positive", name);
			}
		}

		public static void ValidateWithinRange(int value, int min, int max, string name)
		{
			if (value < min || value > max)
			{
				throw new ArgumentOutOfRangeException(name, value, name + " must lie within [" + min + ", " + max + "]");
			}
		}
	}
}
