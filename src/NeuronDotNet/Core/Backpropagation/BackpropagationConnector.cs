/*
 * Joins a source layer to a target layer with a weight per neuron pair and a bias per target
 * neuron. Propagate sets each target output to Activate(bias + Σ weight·source output).
 * BackPropagate sends error back to the source and then adjusts the weights.
 */
using System;

namespace NeuronDotNet.Core.Backpropagation
{
	[Serializable]
	public class BackpropagationConnector
	{
		private readonly ActivationLayer sourceLayer;
		private readonly ActivationLayer targetLayer;
		private readonly double[,] weights;
		private readonly double[] biases;

		public BackpropagationConnector(ActivationLayer sourceLayer, ActivationLayer targetLayer)
		{
			this.sourceLayer = sourceLayer;
			this.targetLayer = targetLayer;
			// Weights are indexed [target, source].
			weights = new double[targetLayer.NeuronCount, sourceLayer.NeuronCount];
			biases = new double[targetLayer.NeuronCount];
			// Building a connector links both layers. A second connector from the same source
			// would replace this link, so the chain is one straight line.
			sourceLayer.targetConnector = this;
			targetLayer.sourceConnector = this;
		}

		internal ActivationLayer SourceLayer
		{
			get { return sourceLayer; }
		}

		internal ActivationLayer TargetLayer
		{
			get { return targetLayer; }
		}

		internal void Initialize()
		{
			for (int j = 0; j < targetLayer.NeuronCount; j++)
			{
				// Starting values are uniform in [-0.5, 0.5).
				biases[j] = Random.Shared.NextDouble() - 0.5;
				for (int i = 0; i < sourceLayer.NeuronCount; i++)
				{
					weights[j, i] = Random.Shared.NextDouble() - 0.5;
				}
			}
		}

		internal void Propagate()
		{
			for (int j = 0; j < targetLayer.NeuronCount; j++)
			{
				double sum = biases[j];
				for (int i = 0; i < sourceLayer.NeuronCount; i++)
				{
					sum += weights[j, i] * sourceLayer.outputs[i];
				}
				targetLayer.outputs[j] = targetLayer.Activate(sum);
			}
		}

		// Passes the target layer's errors back to the source layer, then moves the weights.
		internal void BackPropagate(double learningRate)
		{
			// Source errors are computed before any weight moves, so they use the same weights
			// that produced the output.
			for (int i = 0; i < sourceLayer.NeuronCount; i++)
			{
				double sum = 0d;
				for (int j = 0; j < targetLayer.NeuronCount; j++)
				{
					sum += weights[j, i] * targetLayer.errors[j];
				}
				sourceLayer.errors[i] = sourceLayer.Derivative(sourceLayer.outputs[i]) * sum;
			}

			for (int j = 0; j < targetLayer.NeuronCount; j++)
			{
				// For example, rate 1, target error 0.2 and source output 0.5 add 0.2 to the bias
				// and 0.1 to the weight.
				double step = learningRate * targetLayer.errors[j];
				biases[j] += step;
				for (int i = 0; i < sourceLayer.NeuronCount; i++)
				{
					weights[j, i] += step * sourceLayer.outputs[i];
				}
			}
		}
	}
}
