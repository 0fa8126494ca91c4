namespace SVM
{
    using System;
    using System.Collections.Generic;

    public static class Training
    {
        private const int MaxSweeps = 1000;
        private const double Tolerance = 1e-4;

        // Epsilon-SVR solved in the dual by coordinate descent over beta = alpha - alpha*, each in
        // [-C, C]. The kernel gets 1 added, which folds the bias into the coefficients: the bias is
        // their sum, and the dual needs no equality constraint.
        public static Model Train(Problem problem, Parameter parameter)
        {
            int n = problem.Count;
            double[][] kernel = new double[n][];
            for (int i = 0; i < n; i++)
            {
                kernel[i] = new double[n];
                for (int j = 0; j <= i; j++)
                    kernel[i][j] = kernel[j][i] = Prediction.Kernel(problem.X[i], problem.X[j], parameter.Gamma) + 1;
            }

            double[] beta = new double[n];
            // gradient[i] = (K beta)[i] - y[i]
            double[] gradient = new double[n];
            for (int i = 0; i < n; i++)
                gradient[i] = -problem.Y[i];

            for (int sweep = 0; sweep < MaxSweeps; sweep++)
            {
                double maxChange = 0;
                for (int i = 0; i < n; i++)
                {
                    // Minimum along beta[i]: a soft threshold by P, then the box.
                    double z = beta[i] - gradient[i] / kernel[i][i];
                    double newBeta = Math.Sign(z) * Math.Max(Math.Abs(z) - parameter.P / kernel[i][i], 0);
                    newBeta = Math.Max(-parameter.C, Math.Min(parameter.C, newBeta));

                    double delta = newBeta - beta[i];
                    if (delta == 0)
                        continue;
                    beta[i] = newBeta;
                    for (int j = 0; j < n; j++)
                        gradient[j] += delta * kernel[i][j];
                    maxChange = Math.Max(maxChange, Math.Abs(delta));
                }
                if (maxChange < Tolerance)
                    break;
            }

            List<Node[]> supportVectors = new List<Node[]>();
            List<double> coefficients = new List<double>();
            double bias = 0;
            for (int i = 0; i < n; i++)
            {
                if (beta[i] == 0)
                    continue;
                supportVectors.Add(problem.X[i]);
                coefficients.Add(beta[i]);
                bias += beta[i];
            }

            Model model = new Model();
            model.SupportVectors = supportVectors.ToArray();
            model.Coefficients = coefficients.ToArray();
            model.Bias = bias;
            model.Gamma = parameter.Gamma;

            return model;
        }

        // Mean squared error over nrfold folds. Fold k holds samples k * n / nrfold up to, but not
        // including, (k + 1) * n / nrfold.
        public static double PerformCrossValidation(Problem problem, Parameter parameter, int nrfold)
        {
            int n = problem.Count;
            double error = 0;

            for (int k = 0; k < nrfold; k++)
            {
                int start = k * n / nrfold;
                int end = (k + 1) * n / nrfold;

                List<double> y = new List<double>();
                List<Node[]> x = new List<Node[]>();
                for (int i = 0; i < n; i++)
                {
                    if (i >= start && i < end)
                        continue;
                    y.Add(problem.Y[i]);
                    x.Add(problem.X[i]);
                }

                Model model = Train(new Problem(y.Count, y.ToArray(), x.ToArray(), problem.MaxIndex), parameter);
                for (int i = start; i < end; i++)
                    error += Math.Pow(problem.Y[i] - Prediction.Predict(model, problem.X[i]), 2);
            }

            return error / n;
        }
    }
}
