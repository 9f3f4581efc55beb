namespace EldaVan.FDTD
{
    using Cudafy;

    /// <summary>
    /// The device form of a microphone: the cell it records.
    /// </summary>
    [Cudafy]
    public struct MicrophoneStruct {
        public readonly int X;
        public readonly int Y;
        public readonly int Z;

        public MicrophoneStruct(int x, int y, int z) {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
