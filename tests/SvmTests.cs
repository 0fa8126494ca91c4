/*
 * Tests the SVM library directly and the two SVR models built on it. Problems and models are
 * written to text files and read back, and each test checks that the copy behaves like the
 * original. The grid and genetic searches run on tiny search spaces, so their log files have a
 * known number of lines.
 */
using System.IO;
using System.Linq;
using BUS;
using DAO;
using DTO;
using SVM;
using Xunit;

namespace StockForecast.Tests
{
    public class SvmTests : TempFolderTest
    {
        /// <summary>
        /// Each range spans one power: SetGrid(2, 0, -3) gives C powers 2 to 3, gamma powers 0 to 1
        /// and epsilon powers -3 to -2.
        /// </summary>
        private static void SetGrid(double minC, double minG, double minE)
        {
            ProgramInfo.MinCPower = minC; ProgramInfo.MaxCPower = minC + 1;
            ProgramInfo.MinGPower = minG; ProgramInfo.MaxGPower = minG + 1;
            ProgramInfo.MinEPower = minE; ProgramInfo.MaxEPower = minE + 1;
        }

        [Fact]
        public void ProblemWriteThenReadGivesTheSameProblem()
        {
            // Only columns 0 and 2 go into the problem, so MaxIndex after reading must be 2.
            Problem problem = Procedures.ConvertToSvmProb(TestData.Make(5, 3), new[] { 0, 2 });

            Problem.Write("problem.txt", problem);
            Problem read = Problem.Read("problem.txt");

            Assert.Equal(5, read.Count);
            Assert.Equal(2, read.MaxIndex);
            Assert.Equal(problem.Y, read.Y);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(problem.X[i].Select(n => n.Index), read.X[i].Select(n => n.Index));
                Assert.Equal(problem.X[i].Select(n => n.Value), read.X[i].Select(n => n.Value));
            }
        }

        [Fact]
        public void RegressionLearnsKeepsFewerVectorsForAWiderTubeAndSurvivesAFile()
        {
            ProcessedDataDTO data = TestData.Make(100, 3);
            Problem.Write("train.txt", Procedures.ConvertToSvmProb(data, new[] { 0, 1, 2 }));
            Problem problem = Problem.Read("train.txt");
            Parameter narrow = new Parameter { C = 16, Gamma = 2, P = 0.05 };
            Parameter wide = new Parameter { C = 16, Gamma = 2, P = 1 };

            Model model = Training.Train(problem, narrow);
            double[] predictions = problem.X.Select(x => Prediction.Predict(model, x)).ToArray();
            Assert.True(new MeasureBUS().CalculateMSE(problem.Y, predictions) < TestData.Variance(problem.Y) / 20);
            // In Training.Train a larger P raises the soft threshold P / K[i][i], so more
            // coefficients end at zero and fewer vectors are kept.
            Assert.True(Training.Train(problem, wide).SupportVectors.Length < model.SupportVectors.Length);

            Model.Write("model.txt", model);
            Model read = Model.Read("model.txt");
            // Predictions from the reread model must match exactly, not just closely.
            Assert.Equal(predictions, problem.X.Select(x => Prediction.Predict(read, x)));
        }

        [Fact]
        public void KernelCountsAMissingIndexAsZero()
        {
            // Each line is a target followed by index:value pairs. The dense file spells out the
            // zeros that the sparse one leaves out.
            File.WriteAllText("sparse.txt", "0.5 1:0.5 3:0.2\n1 2:0.4\n");
            File.WriteAllText("dense.txt", "0.5 1:0.5 2:0 3:0.2\n1 1:0 2:0.4 3:0\n");
            Parameter parameter = new Parameter();
            Model sparse = Training.Train(Problem.Read("sparse.txt"), parameter);
            Model dense = Training.Train(Problem.Read("dense.txt"), parameter);

            foreach (Node[] x in Problem.Read("sparse.txt").X)
                Assert.Equal(Prediction.Predict(dense, x), Prediction.Predict(sparse, x), 12);
        }

        [Fact]
        public void GridSvrScoresEveryGridPointAndKeepsTheBest()
        {
            ProcessedDataDTO data = TestData.Make(80, 3);
            SetGrid(2, 0, -3);
            GridSVRModelBUS model = new GridSVRModelBUS { ModelFile = "grid.txt", GridSearchFile = "search.txt" };

            model.Train(data);
            model.SaveModel();

            string[] lines = File.ReadAllLines("search.txt");
            // Two values for each of three parameters make 2 * 2 * 2 = 8 lines, one per grid
            // point.
            Assert.Equal(8, lines.Length);
            // The fourth space-separated field of each line is read as that point's error, and
            // MinError must be the smallest.
            Assert.Equal(lines.Min(l => double.Parse(l.Split(' ')[3])), model.MinError, 9);

            GridSVRModelBUS loaded = new GridSVRModelBUS { ModelFile = "grid.txt" };
            loaded.LoadModel();
            model.Predict(data);
            double[] expected = data.ForecastClosePrices;
            loaded.Predict(data);
            Assert.Equal(expected, data.ForecastClosePrices);
        }

        [Fact]
        public void GaSvrSearchesTrainsSavesAndLoads()
        {
            ProcessedDataDTO data = TestData.Make(100, 4);
            SetGrid(2, 0, -3);
            ProgramInfo.FeatureSelection = true;
            ProgramInfo.PopulationSize = 6;
            ProgramInfo.MaxIteration = 3;
            GaSVRModelBUS model = new GaSVRModelBUS { ModelFile = "ga.txt", SelectedFeaturesFile = "features.txt", GaSearchFile = "search.txt" };

            model.Train(data);
            model.SaveModel();

            Assert.True(model.MinError < TestData.Variance(data.ActualOutputs) / 5, "cross-validation MSE " + model.MinError);
            // There is one line per iteration, and MaxIteration is 3.
            Assert.Equal(3, File.ReadAllLines("search.txt").Length);

            GaSVRModelBUS loaded = new GaSVRModelBUS { ModelFile = "ga.txt", SelectedFeaturesFile = "features.txt" };
            loaded.LoadModel();
            // With FeatureSelection on, LoadModel must restore the chosen columns from
            // features.txt.
            Assert.Equal(model.SelectedFeatures, loaded.SelectedFeatures);
            model.Predict(data);
            double[] expected = data.ForecastClosePrices;
            loaded.Predict(data);
            Assert.Equal(expected, data.ForecastClosePrices);
        }
    }
}
