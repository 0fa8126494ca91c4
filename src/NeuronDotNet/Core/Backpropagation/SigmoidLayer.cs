/*
 * Logistic activation with outputs in (0, 1). For example, output 0.5 gives derivative 0.25.
 */
using System;

namespace NeuronDotNet.Core.Backpropagation
{
	[Serializable]
	public class SigmoidLayer : ActivationLayer
	{
		public SigmoidLayer(int neuronCount)
			: base(neuronCount)
		{
		}

		protected internal override double Activate(double input)
		{
			return 1d / (1d + Math.Exp(-input));
		}

		protected internal override double Derivative(double output)
		{
			return output * (1d - output);
		}
	}
}
