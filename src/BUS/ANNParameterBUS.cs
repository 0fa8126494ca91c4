/*
 * Holds process-wide network settings that any code can read. The example sets HiddenNode to 6 and
 * MaxEpoch to 100 before it creates the models.
 */
namespace BUS
{
    public static class ANNParameterBUS
    {
        private static int _inputNode;
        private static int _hiddenNode;
        private static int _maxEpoch;

        public static int InputNode
        {
            get { return _inputNode; }
            set { _inputNode = value; }
        }

        public static int HiddenNode
        {
            get { return _hiddenNode; }
            set { _hiddenNode = value; }
        }

        public static int MaxEpoch
        {
            get { return _maxEpoch; }
            set { _maxEpoch = value; }
        }
    }
}
