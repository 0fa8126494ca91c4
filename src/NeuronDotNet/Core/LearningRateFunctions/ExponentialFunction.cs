using System;

namespace NeuronDotNet.Core.LearningRateFunctions
{
	#region designs
	/*The base class used for these funtions is the AbstractFunction
     * you will notice that the learning rate depends linearly on the learnrate
     * and exponentially on the epoch.
     */
	#endregion 

	/// <summary>
	/// Exponential Relation
	/// </summary>
	[Serializable]
	public sealed class ExponentialFunction : AbstractFunction
	{
		private readonly double logFinalByInitial;

		public ExponentialFunction(double initialLearningRate, double finalLearningRate)
			: base(initialLearningRate, finalLearningRate)
		{
			// Adding 0.0001 keeps the denominator nonzero when finalLearningRate is 0.
			logFinalByInitial = Math.Log(
				Math.Max(initialLearningRate, initialLearningRate + 0.0001)/
				Math.Max(finalLearningRate, finalLearningRate + 0.0001));
		}

		#region ISerializable Members

		public ExponentialFunction(System.Runtime.Serialization.SerializationInfo info,
		                           System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			// The value is recomputed from the base rates instead of being stored in the
			// serialized data.
			logFinalByInitial = Math.Log(
				Math.Max(initialLearningRate, initialLearningRate + 0.0001)/
				Math.Max(finalLearningRate, finalLearningRate + 0.0001));
		}

		#endregion

		#region implementations/overridings

		public override double GetLearningRate(int currentIteration, int trainingEpochs)
		{
			Helper.ValidatePositive(trainingEpochs, "trainingEpochs");
			// currentIteration must lie within [0, trainingEpochs - 1].
			Helper.ValidateWithinRange(currentIteration, 0, trainingEpochs - 1, "currentIteration");

			// Returns initialLearningRate at iteration 0, and the rate changes exponentially with
			// currentIteration / trainingEpochs.
			return initialLearningRate*Math.Exp(logFinalByInitial*currentIteration/trainingEpochs);
		}

		#endregion
	}
}
