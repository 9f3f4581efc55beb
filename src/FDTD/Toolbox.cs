/*
 * Float helpers built on Cudafy's GMath. RoundUpDiv does ceiling division, so RoundUpDiv(10, 4) is
 * ceil(2.5) = 3. The others convert between decibels and pressure amplitude: 20 dB maps to 10
 * times SPL0, and PressureTodBrefSPL0 inverts that.
 */
using Cudafy;

namespace EldaVan.FDTD
{
    static class Toolbox
    {
        public static int RoundUpDiv(int a, int b)
        {
            return (int)GMath.Ceiling((float)a / b);
        }

        public static float DecibelsRefSPL0ToPressure(float dB)
        {
            return GMath.Pow(10, dB / 20) * AirIntrinsicProperties.SPL0;
        }

        public static float PressureTodBrefSPL0(float pressureAmplitude)
        {
            return 20 * GMath.Log10(pressureAmplitude / AirIntrinsicProperties.SPL0);
        }

        internal static float DecibelsRef1ToPressure(float dB)
        {
            return GMath.Pow(10, dB / 20);
        }
    }
}
