/*
 * Wraps a two-neuron KohonenNetwork. It trains the network on the input rows, maps a row to the
 * index of its nearest neuron, and splits a dataset into one subset per neuron. The network is
 * stored with BinaryFormatter. The split keeps row order within each subset and copies only Inputs
 * and ActualOutputs, so Dates and forecasts stay null there.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using NeuronDotNet.Core.SOM;
using DTO;

namespace BUS
{
    public static class SomBUS
    {
        private const int NumNeuron = 2;
        private const int TrainingEpochs = 100;

        public static KohonenNetwork Train(double[][] inputs)
        {
            // The network constructor starts each neuron on a copy of a randomly chosen row, so
            // training needs at least one row.
            KohonenNetwork network = new KohonenNetwork(inputs, NumNeuron);
            network.Learn(inputs, TrainingEpochs);

            return network;
        }

        public static int Cluster(double[] sample, KohonenNetwork network)
        {
            return network.GetWinner(sample);
        }

        public static ProcessedDataDTO[] Cluster(ProcessedDataDTO data, KohonenNetwork network)
        {
            List<double[]>[] inputs = new List<double[]>[NumNeuron];
            List<double>[] outputs = new List<double>[NumNeuron];
            for (int c = 0; c < NumNeuron; c++)
            {
                inputs[c] = new List<double[]>();
                outputs[c] = new List<double>();
            }

            for (int i = 0; i < data.Inputs.Length; i++)
            {
                // The winner index lies in 0..NumNeuron-1, so it indexes the lists directly.
                int c = Cluster(data.Inputs[i], network);
                inputs[c].Add(data.Inputs[i]);
                outputs[c].Add(data.ActualOutputs[i]);
            }

            // A neuron that wins no row gives a subset with empty arrays, not null ones.
            ProcessedDataDTO[] clusters = new ProcessedDataDTO[NumNeuron];
            for (int c = 0; c < NumNeuron; c++)
            {
                clusters[c] = new ProcessedDataDTO();
                clusters[c].Inputs = inputs[c].ToArray();
                clusters[c].ActualOutputs = outputs[c].ToArray();
            }

            return clusters;
        }

        public static void SaveModel(KohonenNetwork network, string file)
        {
            Stream stream = File.Open(file, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();

            // The whole object graph is written, which is why KohonenNetwork is marked
            // [Serializable]. LoadModel expects this same type back.
            formatter.Serialize(stream, network);
            stream.Close();
        }

        public static KohonenNetwork LoadModel(string file)
        {
            Stream stream = File.Open(file, FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();

            KohonenNetwork network = (KohonenNetwork)formatter.Deserialize(stream);
            stream.Close();

            return network;
        }
    }
}
