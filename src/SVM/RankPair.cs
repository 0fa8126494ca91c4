/*
 * Pairs a score with a label. CompareTo compares the other score with this one, reversing the
 * usual order, so sorting puts the highest score first.
 */
using System;

namespace SVM
{
    public class RankPair : IComparable<RankPair>
    {
        private double _score;
        private double _label;

        public RankPair(double score, double label)
        {
            _score = score;
            _label = label;
        }

        public double Score
        {
            get { return _score; }
        }

        public double Label
        {
            get { return _label; }
        }

        public int CompareTo(RankPair other)
        {
            return other.Score.CompareTo(Score);
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", Score, Label);
        }
    }
}
