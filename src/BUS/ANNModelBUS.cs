/*
 * Trains and runs a feed-forward backpropagation network that forecasts one value from a feature
 * vector. Train scales each target with the MaxOutput and MinOutput pair and estimates its error
 * by 5-fold cross-validation. It writes that error to CrossFile and then learns on all samples.
 * Predict descales the network output back to the original range. The scale bounds are not saved
 * with the network, so callers must set MaxOutput and MinOutput before Train, and again before
 * Predict after LoadModel.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using NeuronDotNet.Core;
using NeuronDotNet.Core.Backpropagation;
using DTO;
using DAO;

namespace BUS
{
    public class ANNModelBUS : IModelBUS
    {
        /// <summary>
        /// Null until Train or LoadModel assigns it; both Predict overloads and SaveModel read it.
        /// </summary>
        private BackpropagationNetwork network;
        private string _modelFile;
        private double _minError;
        private double _maxOutput;
        private double _minOutput;
        private string _crossFile;

        

        public ANNModelBUS()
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

        public string CrossFile
        {
            get { return _crossFile; }
            set { _crossFile = value; }
        }

        public void Train(ProcessedDataDTO data)
        {
            // The input width comes from the first sample and goes into the shared static
            // ANNParameterBUS.InputNode, so every row must have that length; an empty Inputs array
            // throws here.
            ANNParameterBUS.InputNode = data.Inputs[0].Length;

            LinearLayer inputLayer = new LinearLayer(ANNParameterBUS.InputNode);
            SigmoidLayer hiddenLayer = new SigmoidLayer(ANNParameterBUS.HiddenNode);            
            LinearLayer outputLayer = new LinearLayer(1);

            // The connectors are not kept, because constructing them is what joins the layers that
            // the network reaches from its input and output layers.
            new BackpropagationConnector(inputLayer, hiddenLayer);
            new BackpropagationConnector(hiddenLayer, outputLayer);

            network = new BackpropagationNetwork(inputLayer, outputLayer);

            int numSample = data.Inputs.Length;    
            TrainingSet trainingSet = new TrainingSet(ANNParameterBUS.InputNode, 1);
            
            for (int k = 0; k < numSample; k++)
            {
                double predictValue = data.ActualOutputs[k];
                // Targets are scaled as (v - min) / (max - min), so with max 110 and min 90 a
                // target of 105 becomes 0.75.
                DataHandlerBUS.ScaleByMaxMin(ref predictValue, _maxOutput, _minOutput);
                trainingSet.Add(new TrainingSample(data.Inputs[k], new double[] { predictValue }));
            }
            
            // calculate mse using 5-fold cross-validation
            int numFold = 5;
            // The out-of-fold forecasts overwrite data.ForecastClosePrices as a side effect of
            // training.
            data.ForecastClosePrices = new double[numSample];

            for (int k = 0; k < numFold; k++)
            {
                // Integer division gives five contiguous blocks. With 10 samples, fold 1 has
                // startVal 2 and endVal 4: samples 2 to 4 stay out of training, and samples 2 and
                // 3 are forecast.
                int startVal = (k * data.Inputs.Length / numFold);
                int endVal = ((k + 1) * data.Inputs.Length / numFold);

                TrainingSet foldSet = new TrainingSet(ANNParameterBUS.InputNode, 1);
                for (int i = 0; i < numSample; i++)
                {
                    if (!(i >= startVal && i <= endVal))
                        foldSet.Add(trainingSet[i]);
                }
                // Each fold learns on a new network, so the held-out samples are never seen.
                network.Initialize();
                network.Learn(foldSet, ANNParameterBUS.MaxEpoch);              
                
                for (int i = startVal; i < endVal; i++)
                {
                    // Predict already descales, so these forecasts share the range of
                    // ActualOutputs and can be compared with them.
                    data.ForecastClosePrices[i] = Predict(data.Inputs[i]);
                }
            }                

            // The model itself learns on all samples.
            network.Initialize();
            network.Learn(trainingSet, ANNParameterBUS.MaxEpoch);
      
            MeasureBUS measure = new MeasureBUS();
            // MinError is the MSE of the cross-validated forecasts, not of the final network.
            _minError = measure.CalculateMSE(data.ActualOutputs, data.ForecastClosePrices);

            StreamWriter writer = new StreamWriter(_crossFile);
            writer.WriteLine(_minError.ToString());
            writer.Close();
        }

        public double Predict(double[] input)
        {
            double result = network.Run(input)[0];
            // This is the inverse of the training scale: 0.75 with max 110 and min 90 gives 0.75 *
            // 20 + 90 = 105.
            DataHandlerBUS.DescaleByMaxMin(ref result, _maxOutput, _minOutput);

            return result;
        }

        public void Predict(ProcessedDataDTO data)
        {
            int numSample = data.Inputs.Length;
            data.ForecastClosePrices = new double[numSample];

            for (int i = 0; i < numSample; i++)
            {
                data.ForecastClosePrices[i] = network.Run(data.Inputs[i])[0];
                DataHandlerBUS.DescaleByMaxMin(ref data.ForecastClosePrices[i], _maxOutput, _minOutput);
            }
        }

        public void SaveModel()
        {
            System.IO.Stream stream = System.IO.File.Open(ModelFile, System.IO.FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();

            // BinaryFormatter writes the whole network object graph, and LoadModel casts it back
            // to BackpropagationNetwork.
            formatter.Serialize(stream, network);
            stream.Close();
        }

        public void LoadModel()
        {
            System.IO.Stream stream = System.IO.File.Open(ModelFile, System.IO.FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();

            network = (BackpropagationNetwork)formatter.Deserialize(stream);
            stream.Close();
        }
    }
}
