namespace EldaVan.Material
{
    /// <summary>
    /// One wall cell: the index of its material and its position on the grid.
    /// </summary>
    class Cell
    {
        public Cell(int materialIndex)
        {
            MaterialIndex = materialIndex;
        }

        public int MaterialIndex { get; set; }

        public Point Position { get; set; }

        /// <summary>
        /// The byte stored in the wall grid. Byte 0 is air, so material index i is byte i + 1.
        /// </summary>
        public byte MaterialByte
        {
            get { return (byte)(MaterialIndex + 1); }
        }
    }
}
