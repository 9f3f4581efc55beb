/*
 * Holds a grid position as three integer cell indices and can be used in device code. The indexer
 * is host only and maps 0, 1 and 2 to X, Y and Z, so a loop over the axes can read or write a
 * coordinate by number.
 */
using Cudafy;

namespace EldaVan.Material
{
    /// <summary>
    /// A position on the grid in cell indices.
    /// </summary>
    [Cudafy]
    public struct Point
    {
        public int X;

        public int Y;

        public int Z;

        /// <summary>
        /// Host only. Index 0, 1 and 2 are X, Y and Z.
        /// </summary>
        [CudafyIgnore]
        public int this[int index]
        {
            get
            {
                switch (index) {
                    case 0:
                        return X;
                    case 1:
                        return Y;
                    case 2:
                        return Z;
                }
                // Any index other than 0, 1 or 2 falls out of the switch and throws, and the
                // setter's default case does the same.
                throw new System.IndexOutOfRangeException();
            }
            set
            {
                switch (index) {
                    case 0:
                        X = value;
                        break;
                    case 1:
                        Y = value;
                        break;
                    case 2:
                        Z = value;
                        break;
                    default:
                        throw new System.IndexOutOfRangeException();
                }
            }
        }
    }
}
