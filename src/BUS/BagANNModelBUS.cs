/*
 * Trains a bagged ensemble of small feed-forward networks, each mapping an input row to one scaled
 * output, and serves averaged predictions from it. Train saves a snapshot of one network after
 * every epoch of repeated shuffled passes to a temporary file. It scores each snapshot by
 * training-set MSE and keeps numNetwork of them in networks. It then runs a separate 5-fold
 * cross-validation whose error goes to MinError and CrossFile. Predict averages the kept networks,
 * so it needs Train or LoadModel first. MaxOutput and MinOutput must be set before Train, since
 * targets are scaled and outputs descaled with them.
 */
namespace BUS
{
    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using NeuronDotNet.Core;
    using NeuronDotNet.Core.Backpropagation;
    using DTO;

    public class BagANNModelBUS: IModelBUS
    {
        /// <summary>
        /// One network that every training pass updates. Ensemble members are serialized copies of
        /// it taken at different epochs, and the cross-validation phase reinitializes and reuses
        /// it.
        /// </summary>
        private BackpropagationNetwork tempNetwork;
        /// <summary>
        /// After Train or LoadModel, holds the numNetwork networks that Predict averages; during
        /// Train it briefly holds every epoch snapshot.
        /// </summary>
        private BackpropagationNetwork[] networks;
        /// <summary>
        /// Permutation of snapshot indices; after the ordering step its first entries name the
        /// lowest-MSE snapshots among those compared.
        /// </summary>
        private int[] ranking;
        /// <summary>
        /// Ensemble size, and also the number of training rounds in Train and the count of networks
        /// SaveModel writes and LoadModel reads.
        /// </summary>
        private int numNetwork = 5;
        private string _modelFile;
        /// <summary>
        /// Set by Train to the cross-validation MSE on the unscaled output scale.
        /// </summary>
        private double _minError;
        private double _maxOutput;
        private double _minOutput;
        private string _crossFile;
        
        public BagANNModelBUS()
        { }

        public string ModelFile
        {
            get
            {
                return _modelFile;
            }
            set
            {
                _modelFile = value;
            }
        }
        public double MinError
        {
            get
            {
                return _minError;
            }
            set
            {
                _minError = value;
            }
        }
        public double MaxOutput
        {
            get
            {
                return _maxOutput;
            }
            set
            {
                _maxOutput = value;
            }
        }
        public double MinOutput
        {
            get
            {
                return _minOutput;
            }
            set
            {
                _minOutput = value;
            }
        }
        public string CrossFile
        {
            get
            {
                return _crossFile;
            }
            set
            {
                _crossFile = value;
            }
        }
        //Bagging
        public void Train(ProcessedDataDTO data)
        {
            // Network Layered Configuration
            ANNParameterBUS.InputNode = data.Inputs[0].Length;
            // The input width is read from the first row, so data needs at least one row and every
            // row must have that length.
            LinearLayer inputLayer = new LinearLayer(ANNParameterBUS.InputNode);
            SigmoidLayer hiddenLayer = new SigmoidLayer(ANNParameterBUS.HiddenNode);
            // One linear output unit: each network gives one value per row, read as Run(...)[0]
            // everywhere below.
            LinearLayer outputLayer = new LinearLayer(1);

            // The connector objects are not kept; creating them is what joins input to hidden and
            // hidden to output.
            new BackpropagationConnector(inputLayer, hiddenLayer);
            new BackpropagationConnector(hiddenLayer, outputLayer);

            tempNetwork = new BackpropagationNetwork(inputLayer, outputLayer);

            //Training data set
            int n = data.Inputs.Length;
            TrainingSet trainingSet = new TrainingSet(ANNParameterBUS.InputNode, 1);

            for (int i = 0; i < n; i++)
            {
                double predictValue = data.ActualOutputs[i];
                // Targets are scaled with the output bounds before training. Every network output
                // below goes back through DescaleByMaxMin with the same bounds before it is
                // compared with ActualOutputs.
                DataHandlerBUS.ScaleByMaxMin(ref predictValue, _maxOutput, _minOutput);
                trainingSet.Add(new TrainingSample(data.Inputs[i], new double[] { predictValue }));
            }

            // Snapshot file, overwritten on each call; its path follows the ProgramInfo settings
            // at call time.
            Stream stream = File.Open(ProgramInfo.TrainingFile("temp.txt"), FileMode.Create);
            BinaryFormatter bFormatter = new BinaryFormatter();

            // tempNetwork is not reset between rounds, so the rounds form one continuous run; 5
            // rounds of 100 epochs give 500 snapshots.
            for (int i = 0; i < numNetwork; i++)
            {
                for (int j = 0; j < ANNParameterBUS.MaxEpoch; j++)
                {
                    int[] order = Helper.GetRandomOrder(trainingSet.TrainingSampleCount);
                    for (int k = 0; k < trainingSet.TrainingSampleCount; k++)
                    {
                        TrainingSample sample = trainingSet[order[k]];
                        // j restarts at 0 in each round, so the epoch values Learn receives repeat
                        // per round.
                        tempNetwork.Learn(sample, j, ANNParameterBUS.MaxEpoch);
                    }

                    // Snapshots are appended back to back, so snapshot index = round × MaxEpoch +
                    // epoch; they must be read back in this order.
                    bFormatter.Serialize(stream, tempNetwork);
                }
            }

            stream.Close();

            double[] mse = new double[ANNParameterBUS.MaxEpoch * numNetwork];
            networks = new BackpropagationNetwork[ANNParameterBUS.MaxEpoch * numNetwork];
            ranking = new int[ANNParameterBUS.MaxEpoch * numNetwork];

            MeasureBUS tool = new MeasureBUS();
            stream = File.Open(ProgramInfo.TrainingFile("temp.txt"), FileMode.Open);
            for (int j = 0; j < ANNParameterBUS.MaxEpoch * numNetwork; j++)
            {
                ranking[j] = j;
                networks[j] = (BackpropagationNetwork)bFormatter.Deserialize(stream);

                // Used as scratch here and replaced before cross-validation; the caller's array
                // ends up holding cross-validation forecasts.
                data.ForecastClosePrices = new double[n];
                for (int k = 0; k < n; k++)
                {
                    data.ForecastClosePrices[k] = networks[j].Run(data.Inputs[k])[0];
                    DataHandlerBUS.DescaleByMaxMin(ref data.ForecastClosePrices[k], _maxOutput, _minOutput);
                }

                // Training-set MSE of snapshot j on the original scale.
                mse[j] = tool.CalculateMSE(data.ActualOutputs, data.ForecastClosePrices);
            }
            stream.Close();

            //Ordering
            for (int j = 0; j < ANNParameterBUS.MaxEpoch - 1; j++)
            {
                // Exchange sort over indices 0 to MaxEpoch − 1 only, so only the first round's
                // snapshots are compared. mse and ranking are swapped together so ranking[j] keeps
                // naming the snapshot whose error is mse[j]; later entries keep ranking[j] = j.
                for (int k = j + 1; k < ANNParameterBUS.MaxEpoch; k++)
                {
                    if (mse[j] > mse[k])
                    {
                        double x = mse[j];
                        mse[j] = mse[k];
                        mse[k] = x;

                        int xx = ranking[j];
                        ranking[j] = ranking[k];
                        ranking[k] = xx;
                    }
                }
            }

            // Predict and SaveModel use the first numNetwork of that order, as LoadModel does.
            BackpropagationNetwork[] selected = new BackpropagationNetwork[numNetwork];
            // With MaxEpoch 100, the five kept networks are the five lowest-MSE snapshots of the
            // first 100. With MaxEpoch 3, ranking[3] and ranking[4] stay 3 and 4, the first two
            // snapshots of round two.
            for (int j = 0; j < numNetwork; j++)
                selected[j] = networks[ranking[j]];
            networks = selected;

            //Cross_validating data
            int numFold = 5; //5-fold Cross validation
            // Holds actual values outside the held-out fold and descaled predictions inside it.
            // Its MSE therefore counts only the fold's errors, divided over all n rows.
            double[] validationOutputs = new double[n];
            data.ForecastClosePrices = new double[n];

            for (int fold = 0; fold < numFold; fold++)
            {

                // Integer division gives contiguous folds; with n = 103, fold 0 starts at 0 with
                // endVal 20, and fold 4 starts at 82 with endVal 103.
                int startVal = fold * data.Inputs.Length / numFold;
                int endVal = (fold + 1) * data.Inputs.Length / numFold;

                //Training
                double minMSE = Double.MaxValue;
                mse = new double[ANNParameterBUS.MaxEpoch];

                // Weights are reset for each fold, so every fold trains from scratch, and nothing
                // here changes the ensemble in networks.
                tempNetwork.Initialize();
                for (int j = 0; j < ANNParameterBUS.MaxEpoch; j++)
                {
                    int[] order = Helper.GetRandomOrder(trainingSet.TrainingSampleCount);
                    for (int k = 0; k < trainingSet.TrainingSampleCount; k++)
                    {
                        // Rows with startVal ≤ index ≤ endVal are held out; endVal is included, so
                        // adjacent folds share their boundary row.
                        if (order[k] >= startVal && order[k] <= endVal)
                            continue;
                        TrainingSample sample = trainingSet[order[k]];
                        tempNetwork.Learn(sample, j, ANNParameterBUS.MaxEpoch);
                    }

                    //Cross - Validating
                    for (int k = 0; k < trainingSet.TrainingSampleCount; k++)
                    {
                        if (k < startVal || k > endVal)
                        {
                            validationOutputs[k] = data.ActualOutputs[k];
                        }
                        else
                        {
                            validationOutputs[k] = tempNetwork.Run(data.Inputs[k])[0];
                            DataHandlerBUS.DescaleByMaxMin(ref validationOutputs[k], _maxOutput, _minOutput);
                        }
                    }

                    mse[j] = tool.CalculateMSE(data.ActualOutputs, validationOutputs);
                    // >= keeps the later epoch on ties. Each new best rewrites the fold's
                    // forecasts for startVal through endVal − 1, so across all folds every index
                    // 0..n−1 is written.
                    if (minMSE >= mse[j])
                    {
                        minMSE = mse[j];
                        for (int k = startVal; k < endVal; k++)
                        {
                            data.ForecastClosePrices[k] = tempNetwork.Run(data.Inputs[k])[0];
                            DataHandlerBUS.DescaleByMaxMin(ref data.ForecastClosePrices[k], _maxOutput, _minOutput);
                        }
                    }
                }
            }

            // The cross-validation error becomes MinError and is written to CrossFile.
            _minError = tool.CalculateMSE(data.ActualOutputs, data.ForecastClosePrices);
            SaveTrainingData(_minError);
        }
        /// <summary>
        /// Overwrites _crossFile with the error on a single line, formatted in the current culture.
        /// </summary>
        private void SaveTrainingData(double minError)
        {
            StreamWriter w = new StreamWriter(_crossFile);
            w.WriteLine(minError.ToString());
            w.Close();
        }
        /// <summary>
        /// Averages the raw outputs of all kept networks, then descales once; outputs 0.2, 0.4 and
        /// 0.6 average to 0.4 before the output bounds are applied.
        /// </summary>
        public double Predict(double[] input)
        {
            double output = 0;
            for (int i = 0; i < networks.Length; i++) 
            {
                output += networks[i].Run(input)[0];
            }

            output /= (networks.Length);

            DataHandlerBUS.DescaleByMaxMin(ref output, _maxOutput, _minOutput);
            return output;
        }

        /// <summary>
        /// Replaces data.ForecastClosePrices with one ensemble prediction per input row.
        /// </summary>
        public void Predict(ProcessedDataDTO data)
        {
            int n = data.Inputs.Length;
            data.ForecastClosePrices = new double[n];

            for (int i = 0; i < n; i++)
            {
                data.ForecastClosePrices[i] = Predict(data.Inputs[i]);
            }
        }

        /// <summary>
        /// Writes numNetwork networks back to back into ModelFile, in the order LoadModel reads
        /// them.
        /// </summary>
        public void SaveModel()
        {
            Stream stream = File.Open(ModelFile, FileMode.Create);
            BinaryFormatter bFormatter = new BinaryFormatter();

            for (int i = 0; i < numNetwork; i++)
            {
                bFormatter.Serialize(stream, networks[i]);
            }   
            
            stream.Close();
        }

        /// <summary>
        /// Only networks are stored in the file, so MaxOutput and MinOutput must be set again
        /// before Predict.
        /// </summary>
        public void LoadModel()
        {
            Stream stream = File.Open(ModelFile, FileMode.Open);
            BinaryFormatter bFormatter = new BinaryFormatter();

            networks = new BackpropagationNetwork[numNetwork];
            for (int i = 0; i < networks.Length; i++)
                networks[i] = (BackpropagationNetwork)bFormatter.Deserialize(stream);

            stream.Close();
        }
    }
}
