using System;

namespace NeuronDotNet.Core.SOM
{
	[Serializable]
	public class KohonenNetwork
	{
		private const double initialLearningRate = 0.5;
		private readonly double[][] weights;

		// Each neuron starts on a different random sample, so that none starts out of reach of the data.
		public KohonenNetwork(double[][] samples, int neuronCount)
		{
			int[] order = Helper.GetRandomOrder(samples.Length);
			weights = new double[neuronCount][];
			for (int i = 0; i < neuronCount; i++)
			{
				weights[i] = (double[])samples[order[i % samples.Length]].Clone();
			}
		}

		// The winner of each sample moves toward it, at a rate falling linearly over the epochs.
		public void Learn(double[][] samples, int trainingEpochs)
		{
			Helper.ValidatePositive(trainingEpochs, "trainingEpochs");
			for (int epoch = 0; epoch < trainingEpochs; epoch++)
			{
				double learningRate = initialLearningRate * (trainingEpochs - epoch) / trainingEpochs;
				int[] order = Helper.GetRandomOrder(samples.Length);
				for (int k = 0; k < order.Length; k++)
				{
					double[] sample = samples[order[k]];
					double[] winner = weights[GetWinner(sample)];
					for (int i = 0; i < winner.Length; i++)
					{
						winner[i] += learningRate * (sample[i] - winner[i]);
					}
				}
			}
		}

		// The index of the neuron nearest to the input by Euclidean distance.
		public int GetWinner(double[] input)
		{
			int winner = 0;
			double minDistance = double.MaxValue;
			for (int j = 0; j < weights.Length; j++)
			{
				double distance = 0d;
				for (int i = 0; i < input.Length; i++)
				{
					distance += (input[i] - weights[j][i]) * (input[i] - weights[j][i]);
				}
				if (distance < minDistance)
				{
					minDistance = distance;
					winner = j;
				}
			}
			return winner;
		}
	}
}
