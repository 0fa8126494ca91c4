/*
 * Base for a network layer with one output and one error slot per neuron. It is linked to its
 * neighbours through connectors, and subclasses choose the activation.
 */
using System;

namespace NeuronDotNet.Core.Backpropagation
{
	[Serializable]
	public abstract class ActivationLayer
	{
		internal readonly double[] outputs;
		internal readonly double[] errors;
		/// <summary>
		/// This is null at the ends of the chain, and the network's loops stop there.
		/// </summary>
		internal BackpropagationConnector sourceConnector;
		internal BackpropagationConnector targetConnector;

		protected ActivationLayer(int neuronCount)
		{
			outputs = new double[neuronCount];
			errors = new double[neuronCount];
		}

		public int NeuronCount
		{
			get { return outputs.Length; }
		}

		protected internal abstract double Activate(double input);

		// The derivative of the activation, written in terms of the neuron's output.
		protected internal abstract double Derivative(double output);
	}
}
