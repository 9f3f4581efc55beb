namespace EldaVan.FDTD
{
    using Cudafy;

    //This struct cannot be public, because Cudafy's translation routine
    //won't recognize it then as a struct for type declaration.
    [Cudafy]
    internal struct CudaSettings {
        /// <summary>
        /// Kernels are launched with BlockDim x BlockDim threads per block.
        /// </summary>
        public static readonly int BlockDim = 16;
    }
}
