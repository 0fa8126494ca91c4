/*
 * Holds a trained RBF SVR: support vectors, one coefficient each, a bias and gamma. Prediction
 * sums coefficient × kernel over the support vectors and adds the bias. Write and Read store this
 * as a text file.
 */
namespace SVM
{
    using System;
    using System.IO;

    [Serializable]
    public class Model
    {
        private Node[][] _supportVectors;
        private double[] _coefficients;
        private double _bias;
        private double _gamma;

        public Model()
        {
        }

        public Node[][] SupportVectors
        {
            get { return _supportVectors; }
            set { _supportVectors = value; }
        }

        public double[] Coefficients
        {
            get { return _coefficients; }
            set { _coefficients = value; }
        }

        public double Bias
        {
            get { return _bias; }
            set { _bias = value; }
        }

        public double Gamma
        {
            get { return _gamma; }
            set { _gamma = value; }
        }

        // Two header lines, then one line per support vector in the format of Problem: its
        // coefficient, then index:value pairs.
        public static void Write(string filename, Model model)
        {
            FileStream stream = File.Open(filename, FileMode.Create);
            try
            {
                StreamWriter writer = new StreamWriter(stream);

                TemporaryCulture.Start();
                writer.WriteLine("gamma {0}", model.Gamma);
                writer.WriteLine("bias {0}", model.Bias);
                TemporaryCulture.Stop();
                // The writer buffers, so it must flush before Problem.Write uses the same stream;
                // otherwise the headers would land after the vectors.
                writer.Flush();

                // Coefficients travel as the Problem's Y values, in the same order as the support
                // vectors.
                Problem.Write(stream, new Problem(model.Coefficients.Length, model.Coefficients, model.SupportVectors, 0));
            }
            finally
            {
                stream.Close();
            }
        }

        public static Model Read(string filename)
        {
            StreamReader reader = new StreamReader(filename);
            try
            {
                Model model = new Model();

                TemporaryCulture.Start();
                // A header line such as "gamma 0.5" splits into two parts, and part 1 is the
                // number.
                model.Gamma = double.Parse(reader.ReadLine().Split(' ')[1]);
                model.Bias = double.Parse(reader.ReadLine().Split(' ')[1]);
                TemporaryCulture.Stop();

                // The reader has already buffered past the headers, so the rest is read through it
                // and handed to Problem.Read as a memory stream.
                Problem supportVectors = Problem.Read(new MemoryStream(reader.CurrentEncoding.GetBytes(reader.ReadToEnd())));
                model.Coefficients = supportVectors.Y;
                model.SupportVectors = supportVectors.X;

                return model;
            }
            finally
            {
                reader.Close();
            }
        }
    }
}
