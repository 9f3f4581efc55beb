/*
 * Holds absorption coefficients for the 125, 250, 500 and 1000 Hz bands. They are loaded from an
 * array whose first slot is skipped and exported in that same layout. Callers read or write one
 * band through the FrequencyBand indexer, and can ask for the largest coefficient or the band that
 * holds it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace EldaVan
{
    internal class BandCoefficients
    {
        public float Alpha125HzBand;
        public float Alpha250HzBand;
        public float Alpha500HzBand;
        public float Alpha1000HzBand;

        /// <summary>
        /// Index 0 of the input is ignored and indices 1 to 4 map to the bands, so {x, 0.1, 0.3,
        /// 0.6, 0.8} gives 0.1 at 125 Hz and 0.8 at 1000 Hz. Elements past index 4 are also
        /// ignored.
        /// </summary>
        public BandCoefficients(float[] absorptionCoefficients)
        {
            if (absorptionCoefficients == null)
                throw new ArgumentNullException("A non-null argument must be supplied! Please read the function documentation.");
            if (absorptionCoefficients.Length < 5)
                throw new ArgumentException("The absorption coefficients argument must be of length 5 or more! Please read the function documentation.");
            
            Alpha125HzBand = absorptionCoefficients[1];
            Alpha250HzBand = absorptionCoefficients[2];
            Alpha500HzBand = absorptionCoefficients[3];
            Alpha1000HzBand = absorptionCoefficients[4];
        }

        /// <summary>
        /// Leaves all four bands at 0, ready to be filled through the indexer or the fields.
        /// </summary>
        public BandCoefficients()
        {
        }

        public float Maximum
        {
            get
            {
                return Math.Max(Math.Max(Math.Max(Alpha125HzBand, Alpha250HzBand), Alpha500HzBand), Alpha1000HzBand);
            }
        }

        /// <summary>
        /// Any value outside the four named bands, such as an integer cast to FrequencyBand, throws
        /// InvalidEnumArgumentException on both get and set.
        /// </summary>
        internal float this[FrequencyBand band]
        {
            get
            {
                switch (band)
                {
                    case FrequencyBand.Band125Hz:
                        return Alpha125HzBand;
                    case FrequencyBand.Band250Hz:
                        return Alpha250HzBand;
                    case FrequencyBand.Band500Hz:
                        return Alpha500HzBand;
                    case FrequencyBand.Band1000Hz:
                        return Alpha1000HzBand;
                    default:
                        throw new InvalidEnumArgumentException();
                }
            }
            set
            {
                switch (band)
                {
                    case FrequencyBand.Band125Hz:
                        Alpha125HzBand = value;
                        break;
                    case FrequencyBand.Band250Hz:
                        Alpha250HzBand = value;
                        break;
                    case FrequencyBand.Band500Hz:
                        Alpha500HzBand = value;
                        break;
                    case FrequencyBand.Band1000Hz:
                        Alpha1000HzBand = value;
                        break;
                    default:
                        throw new InvalidEnumArgumentException();
                }
            }
        }

        /// <summary>
        /// Ties resolve to the lowest band because the checks run from 125 Hz upward: 0.2, 0.6,
        /// 0.6, 0.4 gives Band250Hz. If any coefficient is NaN, every comparison against it is
        /// false, so no branch matches and the final else throws.
        /// </summary>
        internal FrequencyBand BandOfMaximum
        {
            get
            {
                if (Alpha125HzBand >= Alpha250HzBand && Alpha125HzBand >= Alpha500HzBand && Alpha125HzBand >= Alpha1000HzBand)
                    return FrequencyBand.Band125Hz;
                else if (Alpha250HzBand >= Alpha125HzBand && Alpha250HzBand >= Alpha500HzBand && Alpha250HzBand >= Alpha1000HzBand)
                    return FrequencyBand.Band250Hz;
                else if (Alpha500HzBand >= Alpha125HzBand && Alpha500HzBand >= Alpha250HzBand && Alpha500HzBand >= Alpha1000HzBand)
                    return FrequencyBand.Band500Hz;
                else if (Alpha1000HzBand >= Alpha125HzBand && Alpha1000HzBand >= Alpha250HzBand && Alpha1000HzBand >= Alpha500HzBand)
                    return FrequencyBand.Band1000Hz;
                else
                    throw new NotImplementedException("Something went wrong");
            }
        }

        /// <summary>
        /// Puts 0 in slot 0 so the result has the shape the array constructor expects and
        /// round-trips into an instance with the same four values.
        /// </summary>
        internal float[] ToArray()
        {
            return new float[] { 0, Alpha125HzBand, Alpha250HzBand, Alpha500HzBand, Alpha1000HzBand };
        }
    }
}
