using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cudafy;

namespace EldaVan
{
    /// <summary>
    /// Estimates a resistance term and one imaginary term per band from four absorption
    /// coefficients. All estimation runs in the constructor. Afterwards only EstimateD and
    /// EstimateM compute anything, and both read the stored imaginary terms.
    /// </summary>
    class RindelImpedanceEstimation
    {
        #region Estimate imaginary terms

        /// <summary>
        /// This class implements formula (7) from Rindel, Olav. "Acoustic Characterization of Absorptive Materials: Second Edition." Chapter 2 in Overview of Acoustic Material Modelling, edited by Kristian Jambrosic and Hrvoje Domitrovic, 20-43. Publisher: Intech, 2013. doi: 10.5772/52336.
        /// </summary>
        class ZfStar
        {
            /// <summary>
            /// Scales the impedance by a fixed per-band factor. Only the four bands listed below
            /// are accepted; any other value throws InvalidEnumArgumentException.
            /// </summary>
            public static float Get(FrequencyBand band, float acousticImpedance)
            {
                float overRho0C0Term = GetOverRhoC(band);
                return overRho0C0Term * acousticImpedance;
            }

            private static float GetOverRhoC(FrequencyBand band)
            {
                switch (band)
                {
                    case FrequencyBand.Band125Hz:
                        return 1.04f;
                    case FrequencyBand.Band250Hz:
                        return 1.35f;
                    case FrequencyBand.Band500Hz:
                        return 1.53f;
                    case FrequencyBand.Band1000Hz:
                        return 1.62f;
                    default:
                        throw new InvalidEnumArgumentException("Illegal FrequencyBand enum type passed");
                }
            }

            /// <summary>
            /// Helper function to return Zf star squared.
            /// </summary>
            /// <param name="band"></param>
            /// <param name="acousticImpedance"></param>
            /// <returns></returns>
            public static float GetSquared(FrequencyBand band, float acousticImpedance)
            {
                // Equals Get squared; Get is evaluated twice with the same arguments.
                return Get(band, acousticImpedance) * Get(band, acousticImpedance);
            }
        }

        #endregion
        #region"Enum" for different kinds of absorbers

        public enum AbsorberType
        {
            Porous,
            Membrane,
            Resonator
        }
        #endregion

        #region Calculate resistance term

        /// <summary>
        /// Selects the sign in front of the square root. Hard adds it and Soft subtracts it, so
        /// Hard gives the larger of the two roots.
        /// </summary>
        enum ResistanceTermSolutionType
        {
            Hard,
            Soft
        }

        #endregion

        #region Fields

        readonly AbsorberType _absorberType;
        readonly float[] _absorptionCoefficients;
        readonly float _acousticImpedance;
        readonly BandCoefficients _bandCoefficients;
        readonly FrequencyBand _whatBandToUse;

        float _estimatedResistanceTerm;
        BandCoefficients _imaginaryTerms;

        /// <summary>
        /// Array of estimated imaginary terms. Order of array:
        /// First index:    125 Hz band
        /// Second index:   250 Hz band
        /// Third index:    500 Hz band
        /// Fourth index:   1000 Hz band
        /// </summary>
        float[] _estimatedImaginaryTermsArray;
        #endregion

        #region Constructors

        ///<summary>
        ///Constructor creates
        ///an object that contains information about the material estimation
        ///needed for setting up boundary conditions.
        ///</summary>
        ///<param name="absorptionCoefficients">An array of floats that may look like [0.10, 0.62, 0.95, 0.93] although they don't always.</param>
        ///<param name="acousticImpedance">Acoustic impedance of the medium.</param>
        internal RindelImpedanceEstimation(float[] absorptionCoefficients, float acousticImpedance)
        {
            // Extract arguments.
            _absorptionCoefficients = absorptionCoefficients;
            // The absorber type must be known before the band choice below, which depends on it.
            // GuessAbsorberType builds its own BandCoefficients from the same array.
            _absorberType = GuessAbsorberType(_absorptionCoefficients);

            _bandCoefficients = new BandCoefficients(_absorptionCoefficients);

            _acousticImpedance = acousticImpedance;

            // Resonators take the band of maximum absorption because WhatBandToUse has no
            // Resonator case and would throw. _bandCoefficients must already be built here.
            if (_absorberType == AbsorberType.Resonator)
                _whatBandToUse = _bandCoefficients.BandOfMaximum;
            else 
                _whatBandToUse = WhatBandToUse(_absorberType);

            // Estimate resistance and imaginary terms.
            EstimatedResistanceTerm = EstimateResistanceTerm();
            // Must follow the resistance estimate, because EstimateImaginaryTerms reads
            // _estimatedResistanceTerm.
            EstimateImaginaryTerms();

            EstimatedImaginaryTermsArray = _imaginaryTerms.ToArray();
        }
        #endregion

        #region Properties
        internal float EstimatedResistanceTerm
        {
            get { return _estimatedResistanceTerm; }
            private set { _estimatedResistanceTerm = value; }
        }

        internal float[] EstimatedImaginaryTermsArray
        {
            get { return _estimatedImaginaryTermsArray; }
            private set { _estimatedImaginaryTermsArray = value; }
        }
        #endregion

        #region Private helper functions

        /// <summary>
        /// Nominal band frequency in hertz, used below to form angular frequencies 2·π·f.
        /// </summary>
        private float FrequencyBandFrequencyValue(FrequencyBand band)
        {
            switch (band)
            {
                case FrequencyBand.Band125Hz:
                    return 125; 

                case FrequencyBand.Band250Hz:
                    return 250; 

                case FrequencyBand.Band500Hz:
                    return 500; 

                case FrequencyBand.Band1000Hz:
                    return 1000; 

                default:
                    // This should never happen.
                    Debug.Assert(false);
                    throw new InvalidEnumArgumentException();
            }
        }

        #endregion

        #region Guess absorber type

        /// <summary>
        /// Guesses type of absorber. Not perfect by any means.
        /// </summary>
        /// <param name="bandCoefficients"></param>
        /// <returns></returns>
        private static AbsorberType GuessAbsorberType(BandCoefficients bandCoefficients)
        {
            // Only the shape of the curve counts, not its level. Example [0.10, 0.62, 0.95, 0.93]:
            // the drop from 0.95 to 0.93 rules out Porous and the rise from 0.10 rules out
            // Membrane, so the result is Resonator.
            float alf125 = bandCoefficients.Alpha125HzBand;
            float alf250 = bandCoefficients.Alpha250HzBand;
            float alf500 = bandCoefficients.Alpha500HzBand;
            float alf1000 = bandCoefficients.Alpha1000HzBand;

            // Non-decreasing over all four bands. This test runs first, so a flat curve with all
            // values equal is classed as Porous.
            if (alf125 <= alf250 && alf250 <= alf500 && alf500 <= alf1000)
                return AbsorberType.Porous;

            // Non-increasing over 125 to 500 Hz only; the 1000 Hz value is not looked at.
            if (alf125 >= alf250 && alf250 >= alf500)
                return AbsorberType.Membrane;

            // Go with resonator then. Although no criterion has been established
            // whether a resonator is distinctively guessed as such either.
            return AbsorberType.Resonator;
        }

        /// <summary>
        /// Guesses type of absorber. Not perfect by any means.
        /// </summary>
        /// <param name="absorptionCoefficients"></param>
        /// <returns></returns>
        public static AbsorberType GuessAbsorberType(float[] absorptionCoefficients)
        {
            var bandCoefficients = new BandCoefficients(absorptionCoefficients);
            return GuessAbsorberType(bandCoefficients);
        }

        #endregion

        #region Partial algorithm components

        /// <summary>
        /// This is the fifth point of the estimation algorithm in Table 1. Rindel (2013).
        /// Finds the imaginary terms based upon estimates of material resistivity and bulk reactance.
        /// </summary>
        private void EstimateImaginaryTerms()
        {
            float resistance = _estimatedResistanceTerm;
            _imaginaryTerms = new BandCoefficients();

            // Covers every FrequencyBand value. ZfStar.Get throws if the enum holds any band
            // beyond the four it handles.
            FrequencyBand[] allFrequencyBands = (FrequencyBand[]) Enum.GetValues(typeof (FrequencyBand));
            foreach (FrequencyBand band in allFrequencyBands)
            {
                float zfStar = ZfStar.Get(band, _acousticImpedance);
                float fourRZfstar = 4*resistance*zfStar;
                float alphaS = _bandCoefficients[band];
                float rplusZf = resistance + zfStar;

                // X = sqrt(4·R·Zf/α − (R+Zf)²). Example R = 1, Zf = 1, α = 0.8: 5 − 4 = 1, so X =
                // 1. A negative radicand yields NaN, and α = 0 with positive R·Zf yields infinity;
                // both are stored unchanged.
                float imaginaryTerm = (float) Math.Sqrt(fourRZfstar/alphaS - rplusZf*rplusZf);
                _imaginaryTerms[band] = imaginaryTerm;
            }
        }

        /// <summary>
        /// This is the sixth point of the estimation algorithm in Table 1. Rindel (2013).
        /// </summary>
        /// <returns></returns>
        internal float EstimateD(float speedOfSound)
        {
            // Porous averages Z·c/(ω·|X|) over 125 and 250 Hz. Example Z·c = 1000 and |X| = 1 in
            // both bands gives (1.273 + 0.637)/2 ≈ 0.955. A zero |X| makes that band's term
            // infinite.
            switch (_absorberType)
            {
                case AbsorberType.Porous:
                {
                    float nummer1 = _acousticImpedance * speedOfSound;
                    float denom1 = FrequencyBandFrequencyValue(FrequencyBand.Band125Hz);
                    float denom2 =
                        denom1 * 2 * (float) Math.PI *
                        Math.Abs(_imaginaryTerms[FrequencyBand.Band125Hz]);

                    float nummer2 = _acousticImpedance * speedOfSound;
                    float denom3 = FrequencyBandFrequencyValue(FrequencyBand.Band250Hz);
                    float denom4 =
                        denom3 * 2 * (float) Math.PI *
                        Math.Abs(_imaginaryTerms[FrequencyBand.Band250Hz]);

                    return (nummer1/denom2 + nummer2/denom4)*0.5f;
                }

                // Callers get positive infinity here, not a finite value.
                case AbsorberType.Membrane:
                {
                    // Consider using very large, but constant value instead.
                    return Single.PositiveInfinity;
                }

                case AbsorberType.Resonator:
                {
                    float nummer = _acousticImpedance*speedOfSound;
                    float omega1 = GMath.PI*2*
                                   FrequencyBandFrequencyValue(FrequencyBand.Band125Hz);
                    float denom2 = Math.Abs(_imaginaryTerms[FrequencyBand.Band125Hz])*
                                  omega1;
                    // ω1 = 2π·125 ≈ 785.4 rad/s, so ω1² ≈ 6.17e5 multiplies the mass term from
                    // EstimateM.
                    float denom3 = omega1*omega1*EstimateM() + denom2;

                    return nummer/denom3;
                }

                default:
                    // Should (tm) never get here.
                    Debug.Assert(false);
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// This is the seventh point of the estimation algorithm in Table 1. Rindel (2013).
        /// </summary>
        /// <returns></returns>
        internal float EstimateM()
        {
            // Porous has no mass term. Membrane averages |X|/ω at 250 and 500 Hz.
            switch (_absorberType)
            {
                case AbsorberType.Porous:
                    return 0;

                case AbsorberType.Membrane:
                    {
                        float denom1 = 2*GMath.PI*
                                       FrequencyBandFrequencyValue(FrequencyBand.Band500Hz);
                        float num2 = Math.Abs(_imaginaryTerms[FrequencyBand.Band500Hz]);
                        float term1 = num2/denom1;

                        float denom3 = 2*GMath.PI*
                                       FrequencyBandFrequencyValue(FrequencyBand.Band250Hz);
                        float num4 = Math.Abs(_imaginaryTerms[FrequencyBand.Band250Hz]);
                        float term2 = num4/denom3;

                        return (term1 + term2)*0.5f;
                    }

                // Computes (ω1·|X125| + ω2·|X1000|) / (ω2² − ω1²) with ω1 = 2π·125 and ω2 =
                // 2π·1000.
                case AbsorberType.Resonator:
                    {
                        float omega1 = (GMath.PI*2)*
                                       FrequencyBandFrequencyValue(FrequencyBand.Band125Hz);
                        float omega2 = (GMath.PI*2)*
                                       FrequencyBandFrequencyValue(FrequencyBand.Band1000Hz);

                        //Nominator in term 1 becomes
                        float nom1 = Math.Abs(_imaginaryTerms[FrequencyBand.Band125Hz])*
                                     omega1;

                        //Denominator in term 2 becomes
                        float denom3 = Math.Abs(_imaginaryTerms[FrequencyBand.Band1000Hz])*
                                       omega2;

                        float nom2 = nom1 + denom3;

                        //denominator becomes
                        float denomPlus = (omega2*omega2 - omega1*omega1);

                        // The denominator is fixed at (2π)²·(1000² − 125²) ≈ 3.886e7, so it is
                        // never zero.
                        return nom2/denomPlus;
                    }
                default:
                    // Should never get here.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Helper function to convert an absorber type to the frequency band
        /// used for estimating the resistance term.
        /// </summary>
        /// <param name="absorberType"></param>
        /// <returns>FrequencyBand enum type that corresponds to the absorber type.</returns>
        private static FrequencyBand WhatBandToUse(AbsorberType absorberType)
        {
            FrequencyBand band;

            // Only Porous and Membrane are mapped. Resonator throws, which is why the constructor
            // picks its band from the maximum instead.
            switch (absorberType)
            {
                case AbsorberType.Porous:
                    band = FrequencyBand.Band1000Hz;
                    break;

                case AbsorberType.Membrane:
                    band = FrequencyBand.Band125Hz;
                    break;

                default:
                    throw new InvalidEnumArgumentException("Illegal AbsorberType enum type passed");
            }

            return band;
        }

        #endregion

        #region Calculate resistance term

        /// <summary>
        /// This is the fourth point of the estimation algorithm in Table 1. Rindel (2013).
        /// </summary>
        /// <exception cref="InvalidEnumArgumentException">
        /// absorberType argument can only have
        /// AbsorberType.Porous, AbsorberType.Membrane or AbsorberType.Resonator.
        /// </exception>
        /// <returns></returns>
        float EstimateResistanceTerm()
        {

            // This is true for all three declared members. The throw below is reached only for an
            // AbsorberType cast from an undeclared integer.
            if (_absorberType == AbsorberType.Porous ||
                _absorberType == AbsorberType.Membrane ||
                _absorberType == AbsorberType.Resonator)
            {
                // G = Zf·(2/α − 1); example Zf = 1 and α = 0.5 give G = 3.
                var alphaSoneDown = G(_whatBandToUse, _bandCoefficients[_whatBandToUse], _acousticImpedance);
                // With the numbers above, √(9 − 1) ≈ 2.83, so R is 5.83 (Hard) or 0.17 (Soft). At
                // α = 1 the root is zero and R = Zf. For 1 < α < 2 the radicand is negative and R
                // becomes NaN.
                var inSqrt = (float) Math.Sqrt(alphaSoneDown*alphaSoneDown - ZfStar.GetSquared(_whatBandToUse, _acousticImpedance));

                // Pick hard or soft solution based on the absorption coefficients. See Rindel (2013, Table 1).
                ResistanceTermSolutionType hardOrSoft = ResistanceTermSolutionType.Hard;
                // Porous takes Soft only when its maximum coefficient exceeds 0.2. Membrane is
                // always Hard and Resonator always Soft.
                if (_absorberType == AbsorberType.Porous)
                    hardOrSoft = (_bandCoefficients.Maximum > 0.2)
                                          ? ResistanceTermSolutionType.Soft
                                          : ResistanceTermSolutionType.Hard;
                else if (_absorberType == AbsorberType.Membrane)
                       hardOrSoft = ResistanceTermSolutionType.Hard;
                else if (_absorberType == AbsorberType.Resonator)
                    hardOrSoft = ResistanceTermSolutionType.Soft;

                // R is the EstimatedResistanceTerm.
                return alphaSoneDown + ((hardOrSoft == ResistanceTermSolutionType.Hard) ? +inSqrt : -inSqrt);
            }

            throw new InvalidEnumArgumentException(
                string.Format("absorberType can only be one of {0}, {1} or {2}, but was {3}.",
                              AbsorberType.Porous,
                              AbsorberType.Membrane,
                              AbsorberType.Resonator,
                              _absorberType));
        }

        /// <summary>
        /// Helper function to return ZfStar * (2/alphaS - 1).
        /// </summary>
        /// <param name="omega"></param>
        /// <param name="alphaS"></param>
        /// <param name="acousticImpedance"></param>
        /// <returns></returns>
        private static float G(FrequencyBand omega, float alphaS, float acousticImpedance)
        {
            // α = 1 returns Zf and α = 2 returns 0. α = 0 divides by zero, giving infinity for
            // positive Zf.
            return ZfStar.Get(omega, acousticImpedance)*(2/alphaS - 1);
        }

        #endregion
    }
}
