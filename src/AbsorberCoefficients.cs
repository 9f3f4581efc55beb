/*
 * Holds per-band absorption coefficients. The indexer returns 0 for any index outside the array
 * instead of throwing, and ToString prints each value to two decimals.
 */
using System;
using System.Linq;

namespace EldaVan
{
    class AbsorberCoefficients
    {
        private readonly float[] _coefficients;

        public AbsorberCoefficients(float[] coefficients)
        {
            _coefficients = coefficients;
        }

        public override string ToString()
        {
            // Each value gets a trailing space and the last one is trimmed, so {0.1, 0.62} prints
            // as "0.10 0.62".
            return _coefficients.Aggregate("", (current, coefficient) => current + coefficient.ToString("0.00") + " ").TrimEnd(' ');
        }

        public float this[int index]
        {
            get { return (0 <= index && index < _coefficients.Length) ? _coefficients[index] : 0; }
        }

        public BandCoefficients ToBandCoefficients()
        {
            return new BandCoefficients(_coefficients);
        }
    }
}
