/*
 * One entry of a sparse SVM vector. Kernel expects rising Index order and treats an index a vector
 * lacks as 0.
 */
using System;

namespace SVM
{
    [Serializable]
    public class Node
    {
        private int _index;
        private double _value;

        public Node()
        {
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
