/*
 * Cross-validates an RBF SVR at every integer step of the three power ranges, using all input
 * columns. It logs each grid point to GridSearchFile and trains the final model on the whole
 * training set with the point of lowest MSE. Prediction, saving and loading all go through the one
 * Model held in _svrModel, so Predict needs Train or LoadModel first.
 */
using System;
using System.IO;
using SVM;
using DTO;
using DAO;

namespace BUS
{
    // SVR on every input column, with C, gamma and epsilon picked by a grid search over powers of
    // two.
    public class GridSVRModelBUS : IModelBUS
    {
        private string _modelFile;
        private string _gridSearchFile;
        /// <summary>
        /// Train does not reset this value, so a grid point is kept only if it beats the lower of
        /// earlier Train calls and any value set through MinError.
        /// </summary>
        private double _minError = double.MaxValue;
        private Model _svrModel;

        public GridSVRModelBUS()
        {

        }

        public string ModelFile
        {
            get { return _modelFile; }
            set { _modelFile = value; }
        }

        public string GridSearchFile
        {
            get { return _gridSearchFile; }
            set { _gridSearchFile = value; }
        }

        public double MinError
        {
            get { return _minError; }
            set { _minError = value; }
        }

        public void Train(ProcessedDataDTO data)
        {
            Problem problem = Procedures.ConvertToSvmProb(data, AllFeatures(data.Inputs[0].Length));
            // These defaults (C 1, gamma 1, epsilon 0.1) train the final model when no grid point
            // beats _minError, for example when a Min power is above its Max.
            Parameter bestParam = new Parameter();

            // One line per grid point: C, gamma, epsilon and the 5-fold cross-validation MSE.
            StreamWriter writer = new StreamWriter(_gridSearchFile);
            // Steps are by 1 from each Min. With the example's ranges there are 2 × 2 × 2 = 8
            // points, each a 5-fold run.
            for (double c = ProgramInfo.MinCPower; c <= ProgramInfo.MaxCPower; c++)
                for (double g = ProgramInfo.MinGPower; g <= ProgramInfo.MaxGPower; g++)
                    for (double e = ProgramInfo.MinEPower; e <= ProgramInfo.MaxEPower; e++)
                    {
                        Parameter param = new Parameter();
                        param.C = Math.Pow(2, c);
                        param.Gamma = Math.Pow(2, g);
                        param.P = Math.Pow(2, e);

                        double mse = Training.PerformCrossValidation(problem, param, 5);
                        writer.WriteLine(param.C + " " + param.Gamma + " " + param.P + " " + mse);

                        if (mse < _minError)
                        {
                            _minError = mse;
                            bestParam = param;
                        }
                    }
            writer.Close();

            // The final model is fitted on all samples, not on a fold.
            _svrModel = Training.Train(problem, bestParam);
        }

        public double Predict(double[] input)
        {
            // The input must have as many columns as the training rows, because node indices are
            // positions in this selection.
            Node[] nodes = Procedures.ConvertToSvmNodes(input, AllFeatures(input.Length));

            return Prediction.Predict(_svrModel, nodes);
        }

        public void Predict(ProcessedDataDTO data)
        {
            int numSample = data.Inputs.Length;
            // A new array replaces any earlier forecasts.
            data.ForecastClosePrices = new double[numSample];

            for (int i = 0; i < numSample; i++)
                data.ForecastClosePrices[i] = Predict(data.Inputs[i]);
        }

        public void SaveModel()
        {
            Model.Write(_modelFile, _svrModel);
        }

        public void LoadModel()
        {
            _svrModel = Model.Read(_modelFile);
        }

        private static int[] AllFeatures(int numFeature)
        {
            return DataHandlerBUS.Convert2SelectedFeatures(new string('1', numFeature));
        }
    }
}
