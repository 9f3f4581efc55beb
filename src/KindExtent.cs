/*
 * Three grid sizes usable in Cudafy kernels; Length, which gives X·Y·Z, is available on the host
 * only.
 */
using Cudafy;

namespace EldaVan
{
    [Cudafy]
    public struct KindExtent
    {
        [CudafyIgnore]
        public int Length
        {
            get { return X*Y*Z; }
        }

        public int X;

        public int Y;

        public int Z;
    }
}
