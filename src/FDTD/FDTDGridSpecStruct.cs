namespace EldaVan.FDTD
{
    /// <summary>
    /// The rank of a grid and its size along each of those dimensions.
    /// </summary>
    struct FDTDGridSpecStruct
    {
        public int Rank;
        public int[] Dimensions;
    }
}
