/*
 * Holds the SVR settings C, RBF gamma and epsilon P. The defaults are C 1, gamma 1 and P 0.1.
 */
namespace SVM
{
    using System;

    [Serializable]
    public class Parameter
    {
        private double _c;
        private double _gamma;
        private double _p;

        public Parameter()
        {
            _c = 1;
            _gamma = 1;
            _p = 0.1;
        }

        /// <summary>
        /// The search code sets C, Gamma and P to two raised to a searched power.
        /// </summary>
        public double C
        {
            get { return _c; }
            set { _c = value; }
        }

        public double Gamma
        {
            get { return _gamma; }
            set { _gamma = value; }
        }

        // The half-width of the epsilon-insensitive tube.
        public double P
        {
            get { return _p; }
            set { _p = value; }
        }
    }
}
