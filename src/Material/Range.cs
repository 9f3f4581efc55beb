/*
 * Holds a fixed float interval; Span is Max minus Min, e.g. 2 to 5 gives 3, and it is negative
 * when max is below min.
 */
namespace EldaVan.Material
{
    class Range
    {
        private readonly float _min, _max;
        internal float Min
        {
            get { return _min; }
        }

        internal float Max
        {
            get { return _max; }
        }

        internal float Span
        {
            get
            {
                return _max - _min;
            }
        }

        public Range(float min, float max)
        {
            _min = min;
            _max = max;
        }
    }
}
