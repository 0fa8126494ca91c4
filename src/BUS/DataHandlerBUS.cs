/*
 * Static helpers for min-max scaling, feature selection and clipping of extreme targets on
 * ProcessedDataDTO. FindMaxMin writes a scale file with one "max min" line per input column, then
 * one line for the outputs. ReadScaleFile reads it back in that order, and ScaleByMaxMin rescales
 * the data in place from it, so the file must be written first. Numbers are written and parsed
 * with the current culture, so both sides must run under the same one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DAO;
using DTO;

namespace BUS
{
    public static class DataHandlerBUS
    {
        public static void FindMaxMin(ProcessedDataDTO data, string scaleFile)
        {
            StreamWriter writer = new StreamWriter(scaleFile);

            // Empty data throws here, since the width comes from the first sample.
            int numFeature = data.Inputs[0].Length;
            int numSample = data.Inputs.Length;

            // The extra slot holds the output range, which becomes the last line of the file.
            double[]
                max = new double[numFeature + 1],
                min = new double[numFeature + 1];

            string line;

            for (int i = 0; i < numFeature; i++ )
            {
                // Starting from the opposite extremes lets the first sample set both bounds.
                max[i] = double.MinValue;
                min[i] = double.MaxValue;
                for (int k = 0; k < numSample; k++)
                {
                    if (data.Inputs[k][i] > max[i])
                        max[i] = data.Inputs[k][i];

                    if (data.Inputs[k][i] < min[i])
                        min[i] = data.Inputs[k][i];
                }

                line = "[Max] [Min]";
                line = line.Replace("[Max]", max[i].ToString());
                line = line.Replace("[Min]", min[i].ToString());

                writer.WriteLine(line);
            }

            max[numFeature] = double.MinValue;
            min[numFeature] = double.MaxValue;

            for (int k = 0; k < numSample; k++)
            {
                if (data.ActualOutputs[k] > max[numFeature])
                    max[numFeature] = data.ActualOutputs[k];
                if (data.ActualOutputs[k] < min[numFeature])
                    min[numFeature] = data.ActualOutputs[k];
            }

            line = "[Max] [Min]";
            line = line.Replace("[Max]", max[numFeature].ToString());
            line = line.Replace("[Min]", min[numFeature].ToString());

            writer.WriteLine(line);

            writer.Close();
        }

        public static List<double[]> ReadScaleFile(string scaleFile)
        {
            List<double[]> scaleData = new List<double[]>();

            StreamReader reader = new StreamReader(scaleFile);

            while (reader.Peek() >= 0)
            {
                string line = reader.ReadLine();

                // Each line splits on one space into max, then min; further fields are ignored.
                string[] items = line.Split(' ');

                double[] item = new double[2];
                item[0] = double.Parse(items[0]);
                item[1] = double.Parse(items[1]);

                scaleData.Add(item);
            }

            reader.Close();

            return scaleData;
        }

        public static void ScaleByMaxMin(ref double value, double max, double min)
        {
            // For example, 105 with max 110 and min 90 gives 0.75. Equal max and min divide by
            // zero, which for doubles yields infinity or NaN rather than an exception.
            value = (value - min) / (max - min);
        }

        public static void ScaleByMaxMin(ProcessedDataDTO data, string scaleFile, bool scaleOutput)
        {
            int numFeature = data.Inputs[0].Length;
            int numSample = data.Inputs.Length;

            List<double[]> scaleData = ReadScaleFile(scaleFile);

            int i = 0;
            // i is declared outside the loop so that afterwards it equals numFeature and indexes
            // the output line of the scale file.
            for (; i < numFeature; i++)
            {
                for (int k = 0; k < numSample; k++)
                {
                    ScaleByMaxMin(ref data.Inputs[k][i], scaleData[i][0], scaleData[i][1]);
                    
                }
            }

            if (scaleOutput)
            {
                for (int k = 0; k < numSample; k++)
                    ScaleByMaxMin(ref data.ActualOutputs[k], scaleData[i][0], scaleData[i][1]);
            }
        }

        public static void DescaleByMaxMin(ref double value, double max, double min)
        {
            // This is the inverse of ScaleByMaxMin: 0.75 with max 110 and min 90 gives 105.
            value = value * (max - min) + min;
        }

        public static void RestorePrice(ref double value, double curPrice)
        {
            // value is a percent change from curPrice, so 2 with curPrice 50 gives 51.
            value = value / 100 * curPrice + curPrice;
        }

        public static double[] Convert2Subinput(double[] input, int[] selectedFeatures)
        {
            double[] subinput = new double[selectedFeatures.Length];

            // Each index must lie inside input; input [a, b, c] with [0, 2] gives [a, c].
            for (int i = 0; i < subinput.Length; i++)
                subinput[i] = input[selectedFeatures[i]];

            return subinput;
        }

        public static int[] Convert2SelectedFeatures(string featuresMask)
        {
            List<int> selectedFeatures = new List<int>();

            // Mask "1011" gives [0, 2, 3], and any character other than '1' leaves its position
            // out.
            for (int i = 0; i < featuresMask.Length; i++)
                if (featuresMask[i] == '1')
                    selectedFeatures.Add(i);

            int[] selectedFeaturesArray = new int[selectedFeatures.Count];
            for (int i = 0; i < selectedFeaturesArray.Length; i++)
                selectedFeaturesArray[i] = selectedFeatures[i];

            return selectedFeaturesArray;
        }

        public static int[] LoadSelectedFeatures(string file)
        {
            StreamReader reader = new StreamReader(file);

            // Only the first line is read, in the space-separated form that SaveSelectedFeatures
            // writes.
            string line = reader.ReadLine();
            string[] strSelectedFeatures = line.Split(' ');
            int[] selectedFeatures = new int[strSelectedFeatures.Length];

            for (int i = 0; i < selectedFeatures.Length; i++)
                selectedFeatures[i] = int.Parse(strSelectedFeatures[i]);

            reader.Close();

            return selectedFeatures;
        }

        public static void SaveSelectedFeatures(int[] selectedFeatures, string file)
        {
            StreamWriter writer = new StreamWriter(file);

            string line = Convert2SelectedFeaturesString(selectedFeatures);

            writer.WriteLine(line);

            writer.Close();
        }

        public static string Convert2SelectedFeaturesString(int[] selectedFeatures)
        {
            // An empty array throws here because the first element is read unconditionally.
            string line = selectedFeatures[0].ToString();

            for (int i = 1; i < selectedFeatures.Length; i++)
                line += " " + selectedFeatures[i];

            return line;
        }
        
        /// <summary>
        /// Clips ActualOutputs in place to the band mean ± (std + 3); values outside it become the
        /// largest or smallest value inside it. Inputs only supply the sample count.
        /// </summary>
        public static void FilterOutlier(ProcessedDataDTO data)
        {
            int numSample = data.Inputs.Length;
            
            double mean = 0;
            for (int k = 0; k < numSample; k++)
                mean += data.ActualOutputs[k];
            mean /= numSample;
            
            double std = 0;
            for (int k = 0; k < numSample; k++)
                std += Math.Pow(data.ActualOutputs[k] - mean, 2);
            // Dividing by numSample gives the population deviation. With no samples, mean and std
            // are NaN and no value changes.
            std /= numSample;
            std = Math.Sqrt(std);

            double lowerBound = double.MaxValue;
            double upperBound = double.MinValue;

            for (int k = 0; k < numSample; k++)
            {
                // The 3 is added to std, not multiplied, so mean 0.5 and std 1.2 give the band
                // -3.7 to 4.7.
                if (data.ActualOutputs[k] >= mean - std - 3 && data.ActualOutputs[k] <= mean + std + 3)
                {
                    if (data.ActualOutputs[k] > upperBound)
                        upperBound = data.ActualOutputs[k];
                    if (data.ActualOutputs[k] < lowerBound)
                        lowerBound = data.ActualOutputs[k];
                }
            }

            for (int k = 0; k < numSample; k++)
            {
                if (data.ActualOutputs[k] < mean - std - 3)
                {
                    data.ActualOutputs[k] = lowerBound;
                }
                else if (data.ActualOutputs[k] > mean + std + 3)
                {
                    data.ActualOutputs[k] = upperBound;
                }
            }
        }
    }
}
