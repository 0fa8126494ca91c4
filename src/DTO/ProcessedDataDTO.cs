/*
 * Carries one set of samples. Inputs, ActualOutputs and Dates are aligned by row index, and
 * ForecastClosePrices receives a model's predictions. The setters store the arrays they are given.
 */
using System;

namespace DTO
{
    public class ProcessedDataDTO
    {
        private double[][] _inputs;
        private double[] _actualOutputs;
        private double[] _forecastClosePrices;
        private DateTime[] _dates;

        public ProcessedDataDTO()
        {

        }

        public double[][] Inputs
        {
            get { return _inputs; }
            set { _inputs = value; }
        }

        public double[] ActualOutputs
        {
            get { return _actualOutputs; }
            set { _actualOutputs = value; }
        }

        /// <summary>
        /// This is null until a model's Predict fills it.
        /// </summary>
        public double[] ForecastClosePrices
        {
            get { return _forecastClosePrices; }
            set { _forecastClosePrices = value; }
        }

        public DateTime[] Dates
        {
            get { return _dates; }
            set { _dates = value; }
        }
    }
}
