/*
 * Runs a chain of layers forward through their connectors and trains it online. For each sample in
 * a freshly shuffled order each epoch, it computes the output errors and walks the connectors from
 * output back to input. The learning rate comes from the schedule for the current epoch. The
 * layers must already be joined by connectors when the network is constructed, because weights are
 * initialized then.
 */
using System;
using NeuronDotNet.Core.LearningRateFunctions;

namespace NeuronDotNet.Core.Backpropagation
{
	[Serializable]
	public class BackpropagationNetwork
	{
		private readonly ActivationLayer inputLayer;
		private readonly ActivationLayer outputLayer;
		// With ExponentialFunction's formula this rate falls from 1 at the first epoch toward 0.5.
		private readonly AbstractFunction learningRateFunction = new ExponentialFunction(1.0, 2.0);

		public BackpropagationNetwork(ActivationLayer inputLayer, ActivationLayer outputLayer)
		{
			this.inputLayer = inputLayer;
			this.outputLayer = outputLayer;
			// If the input layer has no connector yet, this loop does nothing and the weights stay
			// at 0.
			Initialize();
		}

		public void Initialize()
		{
			for (BackpropagationConnector connector = inputLayer.targetConnector; connector != null;
				connector = connector.TargetLayer.targetConnector)
			{
				connector.Initialize();
			}
		}

		public double[] Run(double[] input)
		{
			for (int i = 0; i < inputLayer.NeuronCount; i++)
			{
				// The input layer's own activation is applied too, which a LinearLayer passes
				// through unchanged.
				inputLayer.outputs[i] = inputLayer.Activate(input[i]);
			}
			for (BackpropagationConnector connector = inputLayer.targetConnector; connector != null;
				connector = connector.TargetLayer.targetConnector)
			{
				connector.Propagate();
			}
			// The copy keeps the caller's array from changing on the next Run.
			return (double[])outputLayer.outputs.Clone();
		}

		public void Learn(TrainingSet trainingSet, int trainingEpochs)
		{
			Helper.ValidatePositive(trainingEpochs, "trainingEpochs");
			for (int epoch = 0; epoch < trainingEpochs; epoch++)
			{
				int[] order = Helper.GetRandomOrder(trainingSet.TrainingSampleCount);
				for (int k = 0; k < order.Length; k++)
				{
					// The epoch number is what the learning-rate schedule sees.
					Learn(trainingSet[order[k]], epoch, trainingEpochs);
				}
			}
		}

		public void Learn(TrainingSample trainingSample, int currentIteration, int trainingEpochs)
		{
			double learningRate = learningRateFunction.GetLearningRate(currentIteration, trainingEpochs);
			double[] output = Run(trainingSample.InputVector);
			for (int j = 0; j < output.Length; j++)
			{
				// For example, a sigmoid output of 0.8 with target 1 gives 0.8·0.2·0.2 = 0.032.
				outputLayer.errors[j] = outputLayer.Derivative(output[j]) * (trainingSample.OutputVector[j] - output[j]);
			}
			for (BackpropagationConnector connector = outputLayer.sourceConnector; connector != null;
				connector = connector.SourceLayer.sourceConnector)
			{
				connector.BackPropagate(learningRate);
			}
		}
	}
}
