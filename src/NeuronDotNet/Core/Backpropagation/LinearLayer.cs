/*
 * Identity activation with derivative 1, so its outputs are not confined to a range.
 */
using System;

namespace NeuronDotNet.Core.Backpropagation
{
	[Serializable]
	public class LinearLayer : ActivationLayer
	{
		public LinearLayer(int neuronCount)
			: base(neuronCount)
		{
		}

		protected internal override double Activate(double input)
		{
			return input;
		}

		protected internal override double Derivative(double output)
		{
			return 1d;
		}
	}
}
