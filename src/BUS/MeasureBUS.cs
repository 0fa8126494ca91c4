/*
 * Computes forecast accuracy measures from parallel arrays of actual and forecast values and
 * writes them to a result file. CalculateMeasures fills MSE, tolerance within 5 percent and hit
 * rate from a ProcessedDataDTO. SaveResult prints those three values, then one row per date, so it
 * prints zeros unless CalculateMeasures ran first. Each Calculate method loops over one array's
 * length (the current prices in CalculateDM, the actual values elsewhere), so the other arrays
 * must be at least as long.
 */
using System;
using System.Collections.Generic;
using System.IO ;
using DTO;

namespace BUS
{
    public class MeasureBUS
    {
        private double _hitRate;
        private double _mse = 0;
        private double _mape = 0;
        private double _tolerance = 0;
        private double[] _directionMeasure = null;
        private List<string> _listTimeMeasure = new List<string>();

        public MeasureBUS()
        {

        }

        public double MSE
        {
            get { return _mse; }
        }

        public double MAPE
        {
            get { return _mape; }
        }

        public double TOLERANCE
        {
            get { return _tolerance; }
        }

        public double[] DirectionMeasure
        {
            get { return _directionMeasure ; }
        }

        public List<string> ListTimeMeasure
        {
            get { return _listTimeMeasure; }
        }

        public double HitRate
        {
            get { return _hitRate; }
            set { _hitRate = value; }
        }

        public double CalculateMSE(double[] actualValues, double[] forecastValues)
        {
            double mse = 0;
            for (int i = 0; i < actualValues.Length; i++)
            {
                mse += Math.Pow(actualValues[i] - forecastValues[i], 2);
            }

            // For example, actual [1, 3] and forecast [2, 3] give (1 + 0) / 2 = 0.5, while empty
            // arrays give NaN from 0 / 0.
            mse /= actualValues.Length;
            return mse;
        }

        public double CalculateMAPE(double[] actualValues, double[] forecastValues)
        {
            double mape = 0;
            for (int i = 0; i < actualValues.Length; i++)
            {
                // For example, actual 100 and forecast 95 add 5; an actual of zero makes the term
                // infinite or NaN.
                mape += Math.Abs((actualValues[i] - forecastValues[i]) / actualValues[i]) * 100;
            }

            mape /= actualValues.Length;
            return mape;
        }

        public double CalculateTolerance(double[] actualValues, double[] forecastValues, double percent)
        {
            double tolerance = 0;
            for (int i = 0; i < actualValues.Length; i++)
            {
                // The band is inclusive and relative to the actual value: with percent 5 and
                // actual 200, forecasts from 190 to 210 count.
                double upDownValue = actualValues[i] * percent / 100;
                if (actualValues[i] - upDownValue <= forecastValues[i]
                    && forecastValues[i] <= actualValues[i] + upDownValue)
                    tolerance++;
            }
            tolerance = tolerance * 100 / actualValues.Length;

            return tolerance;
        }

        public double[] CalculateDM(double[] curPrices, double[] actualPrices, double[] forecastPrice)
        {
            double[] dirMeasure = new double[3]{0,0,0};

            for (int i = 0; i < curPrices.Length; i++)
            {
                // The product is positive when both moved the same way from the current price,
                // negative when they moved opposite ways and zero when either stayed put. The
                // three slots hold these shares in percent.
                double t = (actualPrices[i] - curPrices[i]) * (forecastPrice[i] - curPrices[i]);
                if (t > 0)
                    dirMeasure[0] ++;
                else if (t < 0)
                    dirMeasure[1] ++;
                else
                    dirMeasure[2] ++;
            }

            dirMeasure[0] = (dirMeasure[0] * 100) / curPrices.Length;
            dirMeasure[1] = (dirMeasure[1] * 100) / curPrices.Length;
            dirMeasure[2] = (dirMeasure[2] * 100) / curPrices.Length;

            return dirMeasure;
        }

        public double CalculatePOCFD(double[] curPrices, double[] actualPrices, double[] forecastPrice)
        {
            double poc = 0;

            for (int k = 0; k < actualPrices.Length; k++)
            {
                // A sample counts when the directions agree, or when the actual price did not
                // change, whatever the forecast did.
                if ((actualPrices[k] - curPrices[k]) * (forecastPrice[k] - curPrices[k]) > 0
                    || (actualPrices[k] - curPrices[k]) == 0)
                {
                    poc++;
                }
            }
            poc = poc * 100 / actualPrices.Length;

            return poc;
        }

        public double CalculateHitRate(double[] actualValues, double[] forecastValues)
        {
            int hit = 0, error = 0;

            for (int i = 0; i < actualValues.Length; i++)
            {
                // Only the signs matter; zero products count as neither hit nor error, and if all
                // are zero the result is 0.0 / 0, which is NaN.
                if (actualValues[i] * forecastValues[i] > 0)
                    hit += 1;
                else if (actualValues[i] * forecastValues[i] < 0)
                    error += 1;
            }

            return hit * 100.0 / (hit + error);
        }

        public void CalculateMeasures(ProcessedDataDTO data)
        {
            double[] actualValues = data.ActualOutputs;
            double[] forecastValues = data.ForecastClosePrices;

            _mse = CalculateMSE(actualValues, forecastValues);
            _tolerance = CalculateTolerance(actualValues, forecastValues, 5);
            _hitRate = CalculateHitRate(actualValues, forecastValues);
        }

        public void SaveResult(string resultFile, ProcessedDataDTO data)
        {
            StreamWriter writer = new StreamWriter(resultFile);

            // The unfilled template is written as the header line, then reused with MSE at three
            // decimals and the others at two.
            string line = "[MSE],[Tolerance],[HitRate]";
            writer.WriteLine(line);

            line = line.Replace("[MSE]", _mse.ToString("0.000"));
            line = line.Replace("[Tolerance]", _tolerance.ToString("0.00"));
            line = line.Replace("[HitRate]", _hitRate.ToString("0.00"));
            writer.WriteLine(line);

            writer.WriteLine();
            
            // The row count comes from Dates, so ActualOutputs and ForecastClosePrices need at
            // least as many entries.
            int numSample = data.Dates.Length;
            writer.WriteLine("Date, Actual, Forecast");
            for (int i = 0; i < numSample; i++)
            {
                line = "[Date], [Actual], [Forecast]";
                line = line.Replace("[Date]", data.Dates[i].ToShortDateString());
                line = line.Replace("[Actual]", data.ActualOutputs[i].ToString());
                line = line.Replace("[Forecast]", data.ForecastClosePrices[i].ToString());

                writer.WriteLine(line);
            }

            writer.Close();
        }
    }
}
