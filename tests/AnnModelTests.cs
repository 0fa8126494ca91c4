/*
 * Runs each neural network model end to end. Every test builds synthetic data, sets the static
 * network settings in ANNParameterBUS, trains, saves, loads the model into a fresh instance and
 * checks that both instances give the same forecasts. The settings are static, so each test sets
 * them before building a model. The last test checks the learning rate schedule on its own,
 * including a binary serialization round trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using BUS;
using DTO;
using NeuronDotNet.Core.LearningRateFunctions;
using Xunit;

namespace StockForecast.Tests
{
    public class AnnModelTests : TempFolderTest
    {
        private static double Max(ProcessedDataDTO data)
        {
            return data.ActualOutputs.Max();
        }

        private static double Min(ProcessedDataDTO data)
        {
            return data.ActualOutputs.Min();
        }

        [Fact]
        public void AnnTrainsSavesAndLoads()
        {
            ProcessedDataDTO data = TestData.Make(150, 3);
            ANNParameterBUS.HiddenNode = 6;
            ANNParameterBUS.MaxEpoch = 150;
            ANNModelBUS model = new ANNModelBUS { ModelFile = "ann.bin", CrossFile = "cross.txt", MaxOutput = Max(data), MinOutput = Min(data) };

            model.Train(data);
            model.SaveModel();

            // One fifth of the output variance is the bar, since forecasting the mean everywhere
            // would score exactly the variance.
            Assert.True(model.MinError < TestData.Variance(data.ActualOutputs) / 5, "cross-validation MSE " + model.MinError);
            // The cross-validation file must hold MinError, equal to nine decimal places once
            // parsed.
            Assert.Equal(model.MinError, double.Parse(File.ReadAllText("cross.txt")), 9);
            // Training must set the shared InputNode to the data's three input columns.
            Assert.Equal(3, ANNParameterBUS.InputNode);

            ANNModelBUS loaded = new ANNModelBUS { ModelFile = "ann.bin", MaxOutput = Max(data), MinOutput = Min(data) };
            loaded.LoadModel();
            model.Predict(data);
            double[] expected = data.ForecastClosePrices;
            loaded.Predict(data);
            Assert.Equal(expected, data.ForecastClosePrices);
            // The single-row overload must return the same value as the batch forecast for row 0.
            Assert.Equal(expected[0], loaded.Predict(data.Inputs[0]));
        }

        [Fact]
        public void BaggedAnnTrainsSavesItsNetworksAndLoads()
        {
            ProcessedDataDTO data = TestData.Make(120, 3);
            ANNParameterBUS.HiddenNode = 6;
            ANNParameterBUS.MaxEpoch = 100;
            ProgramInfo.StockID = "T";
            BagANNModelBUS model = new BagANNModelBUS { ModelFile = "bag.bin", CrossFile = "cross.txt", MaxOutput = Max(data), MinOutput = Min(data) };

            model.Train(data);
            model.SaveModel();

            BagANNModelBUS loaded = new BagANNModelBUS { ModelFile = "bag.bin", MaxOutput = Max(data), MinOutput = Min(data) };
            loaded.LoadModel();
            model.Predict(data);
            double[] expected = data.ForecastClosePrices;
            loaded.Predict(data);
            Assert.Equal(expected, data.ForecastClosePrices);
            double variance = TestData.Variance(data.ActualOutputs);
            double mse = new MeasureBUS().CalculateMSE(data.ActualOutputs, data.ForecastClosePrices);
            // In-sample forecasts of the bag must have an MSE below half the output variance.
            Assert.True(mse < variance / 2, "MSE " + mse + ", variance " + variance);
            Assert.True(model.MinError < variance, "cross-validation MSE " + model.MinError);

            // Blocks of 0 and 10 in time order: the other folds never tell a held-out block's level,
            // so only an epoch chosen on the held-out fold itself keeps the error below the variance.
            ProcessedDataDTO blocks = TestData.Make(50, 3);
            for (int i = 0; i < 50; i++)
            {
                blocks.Inputs[i][0] = i / 50.0;
                // The output is 0 or 10 in runs of ten. For i = 15, 15 / 10 % 2 = 1, giving 10; i
                // = 23 gives 0. Thirty zeros and twenty tens make mean 4 and variance 24, the
                // bound checked below.
                blocks.ActualOutputs[i] = 10 * (i / 10 % 2);
            }
            // There is no ModelFile: this model is only trained, never saved.
            BagANNModelBUS blockModel = new BagANNModelBUS { CrossFile = "cross.txt", MaxOutput = 10, MinOutput = 0 };
            blockModel.Train(blocks);
            Assert.True(blockModel.MinError < TestData.Variance(blocks.ActualOutputs), "cross-validation MSE " + blockModel.MinError);
        }

        [Fact]
        public void AnnWithoutEpochsFails()
        {
            ProcessedDataDTO data = TestData.Make(20, 3);
            ANNParameterBUS.HiddenNode = 3;
            // With zero epochs there is nothing to train, and Train must throw ArgumentException.
            ANNParameterBUS.MaxEpoch = 0;

            Assert.Throws<ArgumentException>(() => new ANNModelBUS { CrossFile = "cross.txt", MaxOutput = Max(data), MinOutput = Min(data) }.Train(data));
        }

        [Fact]
        public void LearningRateScheduleStartsAtInitialRateChecksItsRangeAndSerializes()
        {
            ExponentialFunction function = new ExponentialFunction(0.4, 0.1);

            Assert.Equal(0.4, function.GetLearningRate(0, 10));
            // The iteration must lie in [0, total). Both 10 of 10 and -1 throw
            // ArgumentOutOfRangeException, and a total of 0 throws ArgumentException.
            Assert.Throws<ArgumentOutOfRangeException>(() => function.GetLearningRate(10, 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => function.GetLearningRate(-1, 10));
            Assert.Throws<ArgumentException>(() => function.GetLearningRate(0, 0));

            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, function);
            stream.Position = 0;
            // The copy is read back through the AbstractFunction base type and must give the same
            // rate at iteration 7 of 10.
            AbstractFunction copy = (AbstractFunction)new BinaryFormatter().Deserialize(stream);
            Assert.Equal(function.GetLearningRate(7, 10), copy.GetLearningRate(7, 10));
        }
    }
}
