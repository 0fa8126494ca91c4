/*
 * Pairs one input vector with its target vector. The arrays are stored as given, so later changes
 * to them show through.
 */
using System;

namespace NeuronDotNet.Core
{
	[Serializable]
	public class TrainingSample
	{
		private readonly double[] inputVector;
		private readonly double[] outputVector;

		public TrainingSample(double[] inputVector, double[] outputVector)
		{
			this.inputVector = inputVector;
			this.outputVector = outputVector;
		}

		public double[] InputVector
		{
			get { return inputVector; }
		}

		public double[] OutputVector
		{
			get { return outputVector; }
		}
	}
}
