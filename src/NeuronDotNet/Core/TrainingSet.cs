/*
 * An ordered list of samples whose input and output lengths are fixed when the set is created,
 * read by position.
 */
using System;
using System.Collections.Generic;

namespace NeuronDotNet.Core
{
	[Serializable]
	public class TrainingSet
	{
		private readonly int inputVectorLength;
		private readonly int outputVectorLength;
		private readonly List<TrainingSample> trainingSamples = new List<TrainingSample>();

		public TrainingSet(int inputVectorLength, int outputVectorLength)
		{
			this.inputVectorLength = inputVectorLength;
			this.outputVectorLength = outputVectorLength;
		}

		public int TrainingSampleCount
		{
			get { return trainingSamples.Count; }
		}

		public TrainingSample this[int index]
		{
			get { return trainingSamples[index]; }
		}

		public void Add(TrainingSample sample)
		{
			// Every sample must match both lengths, so each one fits the network's layer widths.
			if (sample.InputVector.Length != inputVectorLength || sample.OutputVector.Length != outputVectorLength)
			{
				throw new ArgumentException("Sample vectors do not match the lengths of the training set", "sample");
			}
			trainingSamples.Add(sample);
		}
	}
}
