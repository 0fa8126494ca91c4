/*
 * Turns rows into SVM vectors that keep only the selected columns, in selection order, renumbered
 * from 1.
 */
using SVM;
using DTO;

namespace DAO
{
    public static class Procedures
    {
        public static Problem ConvertToSvmProb(ProcessedDataDTO data, int[] selectedFeatures)
        {
            int numSample = data.Inputs.Length;
            Node[][] x = new Node[numSample][];

            for (int i = 0; i < numSample; i++)
                x[i] = ConvertToSvmNodes(data.Inputs[i], selectedFeatures);

            // The last argument is the number of kept columns.
            return new Problem(numSample, data.ActualOutputs, x, selectedFeatures.Length);
        }

        // Index is 1-based, as in the files Problem.Read takes.
        public static Node[] ConvertToSvmNodes(double[] input, int[] selectedFeatures)
        {
            // For example, selection {0, 2} and input {a, b, c} give nodes 1:a and 2:c. Training
            // and prediction must therefore use the same selection.
            Node[] nodes = new Node[selectedFeatures.Length];

            for (int j = 0; j < nodes.Length; j++)
            {
                nodes[j] = new Node();
                nodes[j].Index = j + 1;
                nodes[j].Value = input[selectedFeatures[j]];
            }

            return nodes;
        }
    }
}
