using System.Linq;
using Cudafy;
using System;

namespace EldaVan.FDTD
{
    /// <summary>
    /// The struct is translated for the GPU; members marked CudafyIgnore run on the host only.
    /// </summary>
    [Cudafy]
    public struct GridSettings
    {
        /* Simulation variables. */
        internal float InverseCourantNumber;

        internal float CP;
        internal float CU;
        internal float DT;
        internal float DX;
        internal float FS;

        internal float GridMaxFreq;
        internal float GridNyquistFreq;
        internal int MinCellsPerWavelength; //must be an integer!!!

        internal float MurCoefficient1;
        internal float MurCoefficient2;
        internal float MurCoefficient3;
        private float _rmax;

        internal float R0;
        internal float Rk;
        internal float C0;

        internal float SoundPressure;
        internal float Impedance;

        [CudafyIgnore]
        private static float CalculateTimeSamplingFrequencyWithMargin(float dx)
        {
            // AKA 'Courant condition'.

            float maximumDx = dx;
            float maximumDy = dx;

            // All three values equal dx, so distance is dx and the result is 2·C0/dx.
            float distance = Math.Max(Math.Max(dx, maximumDx), maximumDy);

            return (float) (AirIntrinsicProperties.C0*2.0/distance);
        }

        [CudafyIgnore]
        internal void Setup(float dx)
        {
            // We find that 5 cells per wavelength is stable and requires manageable computational effort. Shaw et al. find 6 cells per wavelength stable. Nujic (2006) 8 to 10.
            Impedance = AirIntrinsicProperties.Impedance;
            R0 = AirIntrinsicProperties.R0;
            Rk = AirIntrinsicProperties.Rk;
            C0 = AirIntrinsicProperties.C0;
            SoundPressure = C0 * R0;

            DX = dx;                // Grid spacing
            // The order DX, FS, DT, then the coefficients matters because each step reads the
            // previous one. DT works out to DX/(2·C0), so InverseCourantNumber below is 2 up to float
            // rounding.
            FS = CalculateTimeSamplingFrequencyWithMargin(DX);      // Time-sampling frequency
            DT = 1.0f / FS;             // Time sampling

            CU = DT / DX / R0;
            CP = Rk * DT / DX;

            /*
             * See Shaw et al. (2007) eq. (1).
             */

            MinCellsPerWavelength = 6;
            // With 6 cells per wavelength this is one third of GridNyquistFreq. For example, DX =
            // 0.05 gives C0/0.3 against C0/0.1.
            GridMaxFreq = AirIntrinsicProperties.C0 / MinCellsPerWavelength / DX;     // Max frequency discretized by grid
            GridNyquistFreq = AirIntrinsicProperties.C0 / 2.0f / DX; // Shaw et al. (2007) eq. 2


            _rmax = 14000f;
            // Because C0·DT = DX/2, with k = _rmax·DT these reduce to (1.5 − k)/(1.5 + k), (k −
            // 0.5)/(1.5 + k) and (−0.5 − k)/(1.5 + k).
            MurCoefficient1 = (C0 * DT + DX - _rmax * DX * DT) / (C0 * DT + DX + _rmax * DX * DT);
            MurCoefficient2 = (C0 * DT - DX + _rmax * DX * DT) / (C0 * DT + DX + _rmax * DX * DT);
            MurCoefficient3 = (C0 * DT - DX - _rmax * DX * DT) / (C0 * DT + DX + _rmax * DX * DT);

            InverseCourantNumber = DX / DT / C0;
        }
    }
}
