/*
 * Wraps an SVR model whose input features and parameters come from GaSearch.Search. Train lets
 * that search fill the selected feature indices, the parameters and MinError through ref
 * arguments, then trains once on the full data with that choice. Predict keeps only the selected
 * features of each input and returns the model output without descaling. SaveModel and LoadModel
 * use two files, ModelFile and SelectedFeaturesFile, so both must be set.
 */
using System;
using SVM;
using DTO ;
using DAO;

namespace BUS
{
    public class GaSVRModelBUS : IModelBUS
    {
        private string _modelFile;
        private double _minError;

        private Model _svrModel;
        private Parameter _svrParam;
        private string _selectedFeaturesFile;
        private int[] _selectedFeatures;
        private string _gaSearchFile;

        public string ModelFile
        {
            get { return _modelFile; }
            set { _modelFile = value; }
        }

        public double MinError
        {
            get { return _minError; }
            set { _minError = value; }
        }

        public Model SvrModel
        {
            get { return _svrModel; }
            set { _svrModel = value; }
        }

        public Parameter SvrParam
        {
            get { return _svrParam; }
            set { _svrParam = value; }
        }

        public string SelectedFeaturesFile
        {
            get { return _selectedFeaturesFile; }
            set { _selectedFeaturesFile = value; }
        }

        public int[] SelectedFeatures
        {
            get { return _selectedFeatures; }
            set { _selectedFeatures = value; }
        }

        public string GaSearchFile
        {
            get { return _gaSearchFile; }
            set { _gaSearchFile = value; }
        }

        public GaSVRModelBUS()
        {
            _modelFile = null;
            // MinError stays at Double.MaxValue until Train runs the search.
            _minError = Double.MaxValue;

            _svrModel = new Model();
            _svrParam = new Parameter();
            _selectedFeaturesFile = null;
            _selectedFeatures = null;
            _gaSearchFile = null;
        }

        public void Train(ProcessedDataDTO data)
        {
            GaSearch.Search(data, _gaSearchFile, ref _selectedFeatures, ref _svrParam, ref _minError);

            // Training uses the same feature subset that Predict applies later, taken from the
            // search result.
            Problem problem = Procedures.ConvertToSvmProb(data, _selectedFeatures);

            _svrModel = Training.Train(problem, _svrParam);
        }

        public double Predict(double[] input)
        {
            Node[] subinput = Procedures.ConvertToSvmNodes(input, _selectedFeatures);

            return Prediction.Predict(_svrModel, subinput);
        }

        public void Predict(ProcessedDataDTO data)
        {
            int numSample = data.Inputs.Length;
            data.ForecastClosePrices = new double[numSample];

            for (int i = 0; i < numSample; i++)
                data.ForecastClosePrices[i] = Predict(data.Inputs[i]);
        }

        public void SaveModel()
        {
            Model.Write(_modelFile, _svrModel);
            DataHandlerBUS.SaveSelectedFeatures(_selectedFeatures, _selectedFeaturesFile);
        }

        public void LoadModel()
        {
            _svrModel = Model.Read(_modelFile);
            _selectedFeatures = DataHandlerBUS.LoadSelectedFeatures(_selectedFeaturesFile);
        }
    }
}
