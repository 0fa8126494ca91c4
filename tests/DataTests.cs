/*
 * Checks the static helpers in DataHandlerBUS, the error measures in MeasureBUS and the path
 * builders in ProgramInfo against tiny inputs whose results can be worked out by hand. Helpers
 * that use files write into the test's temporary folder and are read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BUS;
using DTO;
using Xunit;

namespace StockForecast.Tests
{
    public class DataTests : TempFolderTest
    {
        /// <summary>
        /// Three rows of two inputs. The column ranges are 1 to 3 and 10 to 30, and the outputs run
        /// 5 to 9.
        /// </summary>
        private static ProcessedDataDTO Small()
        {
            return new ProcessedDataDTO
            {
                Inputs = new[] { new[] { 1.0, 10 }, new[] { 3.0, 30 }, new[] { 2.0, 20 } },
                ActualOutputs = new[] { 5.0, 9, 7 }
            };
        }

        [Fact]
        public void ScaleFileIsWrittenReadAndScalesBothWays()
        {
            ProcessedDataDTO data = Small();
            DataHandlerBUS.FindMaxMin(data, "scale.txt");

            List<double[]> scale = DataHandlerBUS.ReadScaleFile("scale.txt");
            // The file holds one [max, min] pair per input column, then one for the outputs.
            Assert.Equal(new[] { new[] { 3.0, 1 }, new[] { 30.0, 10 }, new[] { 9.0, 5 } }, scale);

            DataHandlerBUS.ScaleByMaxMin(data, "scale.txt", true);
            // Each value becomes (v - min) / (max - min), so row (2, 20) gives (2 - 1) / 2 = 0.5
            // and (20 - 10) / 20 = 0.5.
            Assert.Equal(new[] { new[] { 0.0, 0 }, new[] { 1.0, 1 }, new[] { 0.5, 0.5 } }, data.Inputs);
            Assert.Equal(new[] { 0, 1, 0.5 }, data.ActualOutputs);

            ProcessedDataDTO inputsOnly = Small();
            // With false the inputs are scaled the same way, but the outputs keep their raw
            // values.
            DataHandlerBUS.ScaleByMaxMin(inputsOnly, "scale.txt", false);
            Assert.Equal(data.Inputs, inputsOnly.Inputs);
            Assert.Equal(new[] { 5.0, 9, 7 }, inputsOnly.ActualOutputs);

            double value = 0.5;
            // This inverts the scaling: 5 + 0.5 * (9 - 5) = 7.
            DataHandlerBUS.DescaleByMaxMin(ref value, 9, 5);
            Assert.Equal(7, value);
            // The expected 53.5 is 50 raised by 7 percent.
            DataHandlerBUS.RestorePrice(ref value, 50);
            Assert.Equal(53.5, value);
        }

        [Fact]
        public void FeatureMasksSelectColumnsAndSurviveTheFile()
        {
            // Each '1' selects its zero-based position, so 10110 gives 0, 2 and 3.
            int[] selected = DataHandlerBUS.Convert2SelectedFeatures("10110");

            Assert.Equal(new[] { 0, 2, 3 }, selected);
            Assert.Equal(new[] { 5.0, 7, 8 }, DataHandlerBUS.Convert2Subinput(new[] { 5.0, 6, 7, 8, 9 }, selected));
            DataHandlerBUS.SaveSelectedFeatures(selected, "features.txt");
            Assert.Equal("0 2 3", File.ReadAllText("features.txt").Trim());
            Assert.Equal(selected, DataHandlerBUS.LoadSelectedFeatures("features.txt"));
        }

        [Fact]
        public void FilterOutlierClipsOutputsOutsideTheBandToItsEdges()
        {
            double[] outputs = { -40, 0, 1, 2, 0, 1, 2, 0, 1, 2, 0, 1, 2, 40 };
            // Only the outputs matter here. The expected result turns -40 into 0 and 40 into 2,
            // the lowest and highest of the other values, and leaves the rest unchanged.
            ProcessedDataDTO data = new ProcessedDataDTO { Inputs = new double[outputs.Length][], ActualOutputs = outputs };

            DataHandlerBUS.FilterOutlier(data);

            Assert.Equal(new double[] { 0, 0, 1, 2, 0, 1, 2, 0, 1, 2, 0, 1, 2, 2 }, data.ActualOutputs);
        }

        [Fact]
        public void MeasuresCompareActualAndForecast()
        {
            MeasureBUS measure = new MeasureBUS();
            double[] actual = { 10, 20, 30, 40 }, forecast = { 11, 18, 30, 44 };
            double[] current = { 10, 10, 10, 10 }, moved = { 12, 8, 12, 10 }, guessed = { 11, 11, 10, 9 };

            // Squared errors 1, 4, 0 and 16 sum to 21, and 21 / 4 = 5.25. Percentage errors of 10,
            // 10, 0 and 10 average 7.5. Within 5 percent only the exact third forecast counts, so
            // 25.
            Assert.Equal(5.25, measure.CalculateMSE(actual, forecast));
            Assert.Equal(7.5, measure.CalculateMAPE(actual, forecast), 9);
            Assert.Equal(25, measure.CalculateTolerance(actual, forecast, 5));
            Assert.Equal(new double[] { 25, 25, 50 }, measure.CalculateDM(current, moved, guessed));
            Assert.Equal(50, measure.CalculatePOCFD(current, moved, guessed));
            Assert.Equal(50, measure.CalculateHitRate(new double[] { 1, -1, 2, 0 }, new double[] { 1, 1, 0, 3 }));
        }

        [Fact]
        public void CalculateMeasuresAndSaveResultWriteTheSummaryAndEveryDate()
        {
            DateTime day = new DateTime(2022, 5, 2);
            ProcessedDataDTO data = new ProcessedDataDTO
            {
                ActualOutputs = new double[] { 10, 20, 30, 40 },
                ForecastClosePrices = new double[] { 11, 18, 30, 44 },
                Dates = new[] { day, day.AddDays(1), day.AddDays(2), day.AddDays(3) }
            };
            MeasureBUS measure = new MeasureBUS();

            measure.CalculateMeasures(data);
            measure.SaveResult("result.csv", data);

            // The same pairs as above give MSE 5.25 and tolerance 25; the hit rate is expected to
            // be 100.
            Assert.Equal(new[] { 5.25, 25, 100 }, new[] { measure.MSE, measure.TOLERANCE, measure.HitRate });
            string[] lines = File.ReadAllLines("result.csv");
            // The eight lines are the summary header and values, the table header at index 3 and
            // one line per date at indexes 4 to 7. Index 2 is not checked.
            Assert.Equal(8, lines.Length);
            Assert.Equal("[MSE],[Tolerance],[HitRate]", lines[0]);
            // The expectation formats the numbers with the current culture, just as the file does:
            // three decimals for MSE and two for the others.
            Assert.Equal(5.25.ToString("0.000") + "," + 25.0.ToString("0.00") + "," + 100.0.ToString("0.00"), lines[1]);
            Assert.Equal("Date, Actual, Forecast", lines[3]);
            Assert.Equal(day.AddDays(3).ToShortDateString() + ", 40, 44", lines[7]);
        }

        [Fact]
        public void ProgramInfoBuildsTheFileNames()
        {
            ProgramInfo.StockID = "AAA";
            ProgramInfo.StockModel = "ANN";
            ProgramInfo.IoType = 1;
            ProgramInfo.NumDaysBefore = 5;
            ProgramInfo.NumDaysPredict = 2;

            // Each path joins a fixed folder, the stock id, the model name and the three numeric
            // settings with underscores and backslashes.
            Assert.Equal(@"Data\RawData\AAA.csv", ProgramInfo.RawFile());
            Assert.Equal(@"Data\ProcessedData\AAA_1_5_2.csv", ProgramInfo.ProcessedFile());
            Assert.Equal(@"Data\Training\AAA_ANN_1_5_2_model.txt", ProgramInfo.TrainingFile("model.txt"));
            Assert.Equal(@"Data\Testing\AAA_ANN_1_5_2_result.csv", ProgramInfo.TestingFile("result.csv"));
        }
    }
}
