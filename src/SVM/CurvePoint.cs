/*
 * An immutable pair of float coordinates, fixed in the constructor and printed by ToString as "(x,
 * y)" in the current culture's number format.
 */
namespace SVM
{
    public class CurvePoint
    {
        private float _x;
        private float _y;

        public CurvePoint(float x, float y)
        {
            _x = x;
            _y = y;
        }

        public float X
        {
            get { return _x; }
        }

        public float Y
        {
            get { return _y; }
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", _x, _y);
        }
    }
}
