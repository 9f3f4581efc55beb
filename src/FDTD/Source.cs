/*
 * Describes one sound source as a value type that Cudafy translates for the GPU kernel. The kernel
 * drives a sine at the cell X, Y, Z and compares the generation with InvokeAtGeneration. The
 * fields are readonly, so Mutate replaces the whole struct and keeps InvokeAtGeneration.
 */
namespace EldaVan.FDTD
{
    using Cudafy;

    [Cudafy]
    public struct Source {
        public readonly int X;
        public readonly int Y;
        public readonly int Z;
        public readonly float Frequency;
        public readonly float PressureAmplitude;
        public readonly int InvokeAtGeneration;
        public readonly int Type;
        
        public Source(
            int x,
            int y,
            int z,
            float frequency,
            float pressureAmplitude = 0.02f,
            int invokeAtGeneration = 0,
            int type = 0
        ) {
            X = x;
            Y = y;
            Z = z;
            Frequency = frequency;
            PressureAmplitude = pressureAmplitude;
            InvokeAtGeneration = invokeAtGeneration;
            Type = type;
        }

        /// <summary>
        /// Host-only: kept out of the translated GPU code.
        /// </summary>
        [CudafyIgnore]
        public void Mutate(
            int x = -1,
            int y = -1, 
            int z = -1,
            float frequency = float.NaN,
            float pressureAmplitude = float.NaN,
            int type = -1
            ) {
            // -1 and NaN mean "keep the current value", so -1 cannot be set as a coordinate or
            // type, nor NaN as frequency or amplitude.
            int x2 = x == -1 ? X : x;
            int y2 = y == -1 ? Y : y;
            int z2 = z == -1 ? Z : z;
            float frequency2 = float.IsNaN(frequency) ? Frequency : frequency;
            float pressureAmplitude2 = float.IsNaN(pressureAmplitude) ? PressureAmplitude : pressureAmplitude;
            int type2 = type == -1 ? Type : type;
            this = new Source(x2, y2, z2, frequency: frequency2, pressureAmplitude: pressureAmplitude2, invokeAtGeneration: InvokeAtGeneration, type: type2);
        }

    }
}
