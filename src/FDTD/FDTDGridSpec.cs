/*
 * Wraps an FDTDGridSpecStruct, keeping its rank and dimension array together. X, Y and Z name the
 * first three dimensions, and ToDim3 converts to a two-dimensional CUDA launch size.
 */
using System.Diagnostics.CodeAnalysis;
using Cudafy;

namespace EldaVan.FDTD
{
    class FDTDGridSpec
    {
        private FDTDGridSpecStruct _internalStruct;

        public FDTDGridSpecStruct Struct
        {
            get { return _internalStruct; }
        }

        public FDTDGridSpec(int rank)
        {
            _internalStruct = new FDTDGridSpecStruct();
            Rank = rank;
            // The array has rank entries, so reading Z throws IndexOutOfRangeException when rank
            // is below 3. The second constructor replaces this array with the caller's, whose
            // length need not match rank.
            Dimensions = new int[Rank];
        }

        internal int[] Dimensions
        {
            get { return _internalStruct.Dimensions; }
            set { _internalStruct.Dimensions = value; }
        }

        public FDTDGridSpec(int rank, int[] dimensions)
            : this(rank)
        {
            Dimensions = dimensions;
        }

        public int Rank
        {
            get { return Struct.Rank; }
            private set { _internalStruct.Rank = value; }
        }
        public int X
        {
            get { return Dimensions[0]; }
            set { _internalStruct.Dimensions[0] = value; }
        }
        public int Y
        {
            get { return Dimensions[1]; }
            set { _internalStruct.Dimensions[1] = value; }
        }
        public int Z
        {
            get { return Dimensions[2]; }
            set { _internalStruct.Dimensions[2] = value; }
        }

        internal dim3 ToDim3()
        {
            return new dim3(X, Y);
        }
    }
}
