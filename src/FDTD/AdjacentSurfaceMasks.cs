namespace EldaVan.FDTD
{
    /// <summary>
    /// One bit for each face of a cell that borders a non-air neighbour. The least significant
    /// bit is left free for surface interrogation.
    /// </summary>
    enum AdjacentSurfaceMasks : byte
    {
        Right = 1 << 1,
        Top = 1 << 2,
        PlusZ = 1 << 3,
        Left = 1 << 4,
        Bottom = 1 << 5,
        MinusZ = 1 << 6
    }
}
