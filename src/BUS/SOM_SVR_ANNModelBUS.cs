/*
 * Splits data into clusters with SomTreeBUS, trains a GridSVRModelBUS and an ANNModelBUS on each
 * cluster, and keeps for each cluster the one with the lower training error. Predict finds the
 * input's cluster and asks only that expert. ModelFile names a folder: every saved part gets its
 * own file under it, built the same way in Train and LoadModel. MaxOutput and MinOutput must be
 * set before Train and LoadModel, since each ANN copies them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SVM;
using DAO;
using DTO;

namespace BUS
{
    public class SOM_SVR_ANNModelBUS : IModelBUS
    {
        private string _modelFile = null;
        private double _minError = double.MaxValue;
        private double _maxOutput;
        private double _minOutput;

        /// <summary>
        /// Cluster index i selects the same position in _gridSvrs, _anns and _experts. Train and
        /// LoadModel start these lists anew.
        /// </summary>
        private SomTreeBUS _somTree = new SomTreeBUS();
        private List<GridSVRModelBUS> _gridSvrs = new List<GridSVRModelBUS>();
        private List<ANNModelBUS> _anns = new List<ANNModelBUS>();
        private List<string> _experts = new List<string>();

        public SOM_SVR_ANNModelBUS()
        {

        }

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

        public SomTreeBUS SomTree
        {
            get { return _somTree; }
            set { _somTree = value; }
        }

        public List<GridSVRModelBUS> GridSvrs
        {
            get { return _gridSvrs; }
            set { _gridSvrs = value; }
        }

        public List<ANNModelBUS> Anns
        {
            get { return _anns; }
            set { _anns = value; }
        }

        public double MaxOutput
        {
            get { return _maxOutput; }
            set { _maxOutput = value; }
        }

        public double MinOutput
        {
            get { return _minOutput; }
            set { _minOutput = value; }
        }

        public void Train(ProcessedDataDTO data)
        {
            _somTree.Train(data);
            ProcessedDataDTO[] dataClusters = _somTree.Cluster(data);
            _gridSvrs = new List<GridSVRModelBUS>();
            _anns = new List<ANNModelBUS>();
            _experts = new List<string>();

            for (int i = 0; i < dataClusters.Length; i++)
            {
                GridSVRModelBUS svr = new GridSVRModelBUS();
                // Paths join _modelFile with a backslash, so _modelFile must name a folder.
                svr.GridSearchFile = _modelFile + "\\GridSVR_GridSearch_Cluster" + i + ".txt";
                svr.ModelFile = _modelFile + "\\GridSVR_Model_Cluster" + i + ".txt";
                svr.Train(dataClusters[i]);
                _gridSvrs.Add(svr);

                ANNModelBUS ann = new ANNModelBUS();
                ann.CrossFile = _modelFile + "\\ANN_Cross_Cluster" + i + ".txt";
                ann.ModelFile = _modelFile + "\\ANN_Model_Cluster" + i + ".txt";
                ann.MaxOutput = _maxOutput;
                ann.MinOutput = _minOutput;
                ann.Train(dataClusters[i]);
                _anns.Add(ann);

                // ann.MinError is the cross-validated MSE from ANNModelBUS.Train. The comparison
                // is strict, so a tie picks GridSVR.
                string expert = ann.MinError < svr.MinError ? "ANN" : "GridSVR";
                _experts.Add(expert);
            }
        }

        public double Predict(double[] input)
        {
            double result;
            // The returned index selects from all three lists, so it must be below the number of
            // clusters trained or loaded.
            int cluster = _somTree.Cluster(input);

            if (_experts[cluster] == "ANN")
            {
                result = _anns[cluster].Predict(input);
            }
            else
            {
                result = _gridSvrs[cluster].Predict(input);
            }

            return result;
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
            _somTree.ModelFile = _modelFile + "\\SomTreeModel.txt";
            _somTree.SaveModel();

            // The loop runs NumCluster times, which must match the number of submodels Train
            // built; each submodel saves to the ModelFile set for it in Train.
            for (int i = 0; i < _somTree.NumCluster; i++)
            {
                _gridSvrs[i].SaveModel();
                _anns[i].SaveModel();
            }

            StreamWriter writer = new StreamWriter(_modelFile + "\\Experts.txt");

            // Expert names go on one line, separated by spaces, in cluster order; with no
            // clusters, _experts[0] throws.
            string line = _experts[0];

            for (int i = 1; i < _experts.Count; i++)
                line += " " + _experts[i];

            writer.WriteLine(line);

            writer.Close();
        }

        public void LoadModel()
        {
            _somTree.ModelFile = _modelFile + "\\SomTreeModel.txt";
            _somTree.LoadModel();

            _gridSvrs = new List<GridSVRModelBUS>();
            _anns = new List<ANNModelBUS>();
            for (int i = 0; i < _somTree.NumCluster; i++)
            {
                GridSVRModelBUS gridSvrModel = new GridSVRModelBUS();
                gridSvrModel.ModelFile = _modelFile + "\\GridSVR_Model_Cluster" + i + ".txt";
                gridSvrModel.LoadModel();
                _gridSvrs.Add(gridSvrModel);

                ANNModelBUS annModel = new ANNModelBUS();
                annModel.ModelFile = _modelFile + "\\ANN_Model_Cluster" + i + ".txt";
                // The ANN needs the bounds here because its Predict descales with them and its
                // saved file does not hold them.
                annModel.MaxOutput = _maxOutput;
                annModel.MinOutput = _minOutput;
                annModel.LoadModel();
                _anns.Add(annModel);
            }

            _experts = new List<string>();
            StreamReader reader = new StreamReader(_modelFile + "\\Experts.txt");
            string line = reader.ReadLine();
            // Names come back in cluster order, matching the line SaveModel wrote.
            string[] strExperts = line.Split(' ');
            for (int i = 0; i < strExperts.Length; i++)
            {
                _experts.Add(strExperts[i]);
            }

            reader.Close();
        }
    }
}
