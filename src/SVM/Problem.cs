/*
 * Holds a labelled sparse data set: one label per row in Y, and one row of index:value Node pairs
 * per label in X. Read parses text lines into a Problem and tracks the largest feature index as
 * MaxIndex. Write prints a Problem back in the same layout. The filename overloads open and close
 * the file around the stream versions.
 */
namespace SVM
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    [Serializable]
    public class Problem
    {
        /// <summary>
        /// Number of rows Write emits; the constructor does not check it against the lengths of Y
        /// and X.
        /// </summary>
        private int _count;
        private double[] _Y;
        private Node[][] _X;
        private int _maxIndex;
        public Problem(int count, double[] y, Node[][] x, int maxIndex)
        {
                _count = count;
                _Y = y;
                _X = x;
                _maxIndex = maxIndex;
        }

        public Problem()
        {
        }

        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
            }
        }

        public double[] Y
        {
            get
            {
                return _Y;
            }
            set
            {
                _Y = value;
            }
        }

        public Node[][] X
        {
            get
            {
                return _X;
            }
            set
            {
                _X = value;
            }
        }
        public int MaxIndex
        {
            get { return _maxIndex; }
            set { _maxIndex = value; }
        }

        
        public static Problem Read(Stream stream)
        {
            TemporaryCulture.Start();

            try
            {
                StreamReader reader = new StreamReader(stream);

                List<double> Y = new List<double>();
                List<Node[]> X = new List<Node[]>();

                int maxIndex = 0;
                while (reader.Peek() > -1)
                {
                    // Each line is a label followed by index:value pairs, so "1 3:0.5 7:2" gives Y
                    // 1 and nodes (3, 0.5) and (7, 2). A blank line leaves one empty token, and
                    // double.Parse then throws.
                    string[] line = reader.ReadLine().Trim().Split();

                    Y.Add(double.Parse(line[0]));

                    int count = line.Length - 1;
                    Node[] nodes = new Node[count];
                    for (int j = 0; j < count; j++)
                    {
                        nodes[j] = new Node();

                        string[] pair = line[j + 1].Split(':');
                        nodes[j].Index = int.Parse(pair[0]);
                        nodes[j].Value = double.Parse(pair[1]);
                    }

                    // Only each row's last index is compared, so MaxIndex is the true maximum only
                    // when indices ascend within a row; rows without pairs leave it unchanged.
                    if (count > 0)
                        maxIndex = Math.Max(maxIndex, nodes[count - 1].Index);

                    X.Add(nodes);
                }

                return new Problem(Y.Count, Y.ToArray(), X.ToArray(), maxIndex);
            }
            finally
            {
                // Stop is in finally, so it runs even when parsing throws.
                TemporaryCulture.Stop();
            }
        }

        public static void Write(Stream stream, Problem problem)
        {
            TemporaryCulture.Start();

            StreamWriter writer = new StreamWriter(stream);

            for (int i = 0; i < problem.Count; i++)
            {
                writer.Write(problem.Y[i]);
                for (int j = 0; j < problem.X[i].Length; j++)
                    writer.Write(" {0}:{1}", problem.X[i][j].Index, problem.X[i][j].Value);
                writer.WriteLine();
            }

            // The writer is flushed but not closed, which leaves the caller's stream open.
            writer.Flush();

            TemporaryCulture.Stop();
        }

        public static Problem Read(String filename)
        {
            FileStream stream = File.OpenRead(filename);
            try
            {
                return Read(stream);
            }
            finally
            {
                // The file is closed even when Read throws.
                stream.Close();
            }
        }

        public static void Write(String filename, Problem problem)
        {
            FileStream stream = File.Open(filename, FileMode.Create);
            try
            {
                Write(stream, problem);
            }
            finally
            {
                stream.Close();
            }
        }
    }
}
