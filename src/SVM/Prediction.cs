namespace SVM
{
    using System;

    public static class Prediction
    {
        public static double Predict(Model model, Node[] x)
        {
            double sum = model.Bias;
            for (int i = 0; i < model.SupportVectors.Length; i++)
                sum += model.Coefficients[i] * Kernel(model.SupportVectors[i], x, model.Gamma);

            return sum;
        }

        // The RBF kernel exp(-gamma * |x - z|^2). Both vectors hold their nodes in rising Index order,
        // and an index one of them lacks counts as 0 there.
        internal static double Kernel(Node[] x, Node[] z, double gamma)
        {
            double sum = 0;
            int i = 0, j = 0;
            while (i < x.Length || j < z.Length)
            {
                double d;
                if (j == z.Length || (i < x.Length && x[i].Index < z[j].Index))
                    d = x[i++].Value;
                else if (i == x.Length || z[j].Index < x[i].Index)
                    d = z[j++].Value;
                else
                    d = x[i++].Value - z[j++].Value;
                sum += d * d;
            }

            return Math.Exp(-gamma * sum);
        }
    }
}
