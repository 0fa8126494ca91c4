/*
 * Base for learning-rate schedules that holds a start rate and an end rate. It implements
 * ISerializable, so these two values round-trip through GetObjectData and the protected
 * constructor.
 */
using System;
using System.Runtime.Serialization;

namespace NeuronDotNet.Core.LearningRateFunctions
{
	[Serializable]
	public abstract class AbstractFunction : ISerializable
	{
		protected readonly double initialLearningRate;
		protected readonly double finalLearningRate;

		protected AbstractFunction(double initialLearningRate, double finalLearningRate)
		{
			this.initialLearningRate = initialLearningRate;
			this.finalLearningRate = finalLearningRate;
		}

		/// <summary>
		/// The keys must match those written in GetObjectData. A subclass must forward to this
		/// constructor to be deserialized.
		/// </summary>
		protected AbstractFunction(SerializationInfo info, StreamingContext context)
		{
			initialLearningRate = info.GetDouble("initialLearningRate");
			finalLearningRate = info.GetDouble("finalLearningRate");
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("initialLearningRate", initialLearningRate);
			info.AddValue("finalLearningRate", finalLearningRate);
		}

		public abstract double GetLearningRate(int currentIteration, int trainingEpochs);
	}
}
