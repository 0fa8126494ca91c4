/*
 * Shared fixtures: a base class that gives each test its own working folder, and a generator of
 * repeatable synthetic regression data with a variance helper used for the error bounds.
 */
using System;
using System.IO;
using DTO;
using Xunit;

// The models share static settings and write into the current folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StockForecast.Tests
{
    // Each test runs in a new temporary folder.
    public abstract class TempFolderTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts in a fresh folder and
        /// its relative file names never collide.
        /// </summary>
        protected TempFolderTest()
        {
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("forecast-tests").FullName);
        }
    }

    internal static class TestData
    {
        /// <summary>
        /// The seed is fixed and shared by all calls, so the data depends on the order of Make
        /// calls, and repeated calls give different samples.
        /// </summary>
        private static readonly Random random = new Random(7);

        public static double Smooth(double[] x)
        {
            // This needs at least three inputs. For inputs in [0, 1) the sine term lies in [-10,
            // 10] and the product in [0, 5), so outputs fall between 10 and 35; (0, 0, 0) gives
            // 20.
            return 20 + 10 * Math.Sin(3 * x[0]) + 5 * x[1] * x[2];
        }

        // Inputs drawn from [0, 1); with twoGroups, even samples from [0, 0.3) and odd ones from [0.7, 1).
        public static ProcessedDataDTO Make(int numSample, int numInput, bool twoGroups = false)
        {
            ProcessedDataDTO data = new ProcessedDataDTO();
            data.Inputs = new double[numSample][];
            data.ActualOutputs = new double[numSample];
            data.Dates = new DateTime[numSample];
            for (int i = 0; i < numSample; i++)
            {
                // An odd sample whose NextDouble is 0.5 gets 0.7 + 0.3 * 0.5 = 0.85.
                double low = twoGroups && i % 2 == 1 ? 0.7 : 0, width = twoGroups ? 0.3 : 1;
                data.Inputs[i] = new double[numInput];
                for (int j = 0; j < numInput; j++)
                    data.Inputs[i][j] = low + width * random.NextDouble();
                data.ActualOutputs[i] = Smooth(data.Inputs[i]);
                data.Dates[i] = new DateTime(2021, 3, 1).AddDays(i);
            }
            return data;
        }

        public static double Variance(double[] values)
        {
            // This is the population variance, dividing by the count: {0, 10} gives mean 5 and
            // variance 25, and an empty array gives 0.
            double mean = 0, variance = 0;
            foreach (double v in values)
                mean += v / values.Length;
            foreach (double v in values)
                variance += (v - mean) * (v - mean) / values.Length;
            return variance;
        }
    }
}
