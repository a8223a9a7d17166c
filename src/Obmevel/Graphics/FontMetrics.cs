/*
 * Holds three font measurements, ascent, descent and height, as plain mutable floats; the
 * constructor and setters store values unchecked and derive none from the others.
 */
namespace Obmevel.Graphics
{
    public class FontMetrics
    {
        private float _ascent;
        private float _descent;
        private float _height;

        public FontMetrics(float ascent, float descent, float height)
        {
            _ascent = ascent;
            _descent = descent;
            _height = height;
        }

        public float Ascent
        {
            get { return _ascent; }
            set { _ascent = value; }
        }

        public float Descent
        {
            get { return _descent; }
            set { _descent = value; }
        }

        public float Height
        {
            get { return _height; }
            set { _height = value; }
        }
    }
}
