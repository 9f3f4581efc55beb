/*
 * Holds the integer cell counts of a three-axis grid in a KindExtent, together with an optional
 * physical range per axis. From these it derives the largest axis, a CUDA extent for float data
 * and the physical step between cells. The indexers read an axis by number or by SliceDimension
 * and return 0 for any other value. The KindExtent-only constructor leaves the range array null,
 * so SetFloatRange and GetStepSize for axes longer than one cell need one of the other two
 * constructors.
 */
namespace EldaVan.Material {
    using System;
    using Cudafy;
    using GASS.CUDA;
    using GASS.Types;

    using EldaVan.FDTD;

    /// <summary>
    /// Stores extents, which are important to never exceed in computations.
    /// This works for any +Z (in accordance to Math and physics, but against screens top-to-bottom notation)
    /// right-handed cartesian spaces.
    /// Dimensions must never be lowered.
    /// </summary>
    internal class Extent {
        private const int AxisCount = 3;
        private readonly Range[] _floatRanges;
        private KindExtent _kindE;

        public Extent(int x, int y, int z)
        {
            this.KindE = new KindExtent {X = x, Y = y, Z = z};
            this._floatRanges = new Range[AxisCount];
        }

        /// <summary>
        /// Example usage:
        /// int[] lengthInXYZAsCheckerboard = { 235, 339, 201 };
        /// </summary>
        /// <param name="axes"></param>
        public Extent(int[] axes) {
            // Any array that does not have exactly three axes is rejected before anything is
            // stored.
            if (axes.Length != AxisCount) throw new ExtentDimensionException("Can only make three-dimensional extents, i.e. from axes of length 3. Supplied axes had length " + axes.Length);
            
            this.KindE = new KindExtent {X = axes[0], Y = axes[1], Z = axes[2]};
            this._floatRanges = new Range[axes.Length];
        }

        /// <summary>
        /// With X = 235, Y = 339 and Z = 201 this returns 339.
        /// </summary>
        public int GetMax()
        {
            return Math.Max(Math.Max(this.X, this.Y), this.Z);
        }

        public Extent(KindExtent kindExtent)
        {
            this._kindE = kindExtent;
        }

        /// <summary>
        /// Always 3, whichever constructor was used.
        /// </summary>
        public int Rank {
            get {
                return AxisCount;
            }
        }

        /// <summary>
        /// Supposed to store the measured area of the model that is bounded by this
        /// instance of UserExtent in Meters.
        /// </summary>
        internal Range[] FloatRanges {
            get {
                return this._floatRanges;
            }
        }

        public int X {
            get {
                return this.KindE.X;
            }
        }

        public int Y {
            get {
                return this.KindE.Y;
            }
        }

        public int Z {
            get {
                return this.KindE.Z;
            }
        }

        public KindExtent KindE {
            get {
                return this._kindE;
            }
            set {
                this._kindE = value;
            }
        }

        /// <summary>
        /// Width is in bytes, X times sizeof(float), as CUDA 3D extents count width in bytes;
        /// height and depth stay in elements. For X = 100 the width is 400.
        /// </summary>
        public cudaExtent ToCudaExtent() {
            return new cudaExtent {
                height = (SizeT)Y,
                depth = (SizeT)Z,
                width = (SizeT)(X * sizeof(float))
            };
        }

        /// <summary>
        /// Overwrites any earlier range for that axis; dimension is 0, 1 or 2.
        /// </summary>
        private void SetFloatRange(int dimension, float min, float max)
        {
            this._floatRanges[dimension] = new Range(min, max);
        }

        internal void SetFloatRange(char dimension, float min, float max)
        {
            // Any character other than lowercase x, y or z is ignored without error.
            switch (dimension) {
                case 'x':
                    SetFloatRange(0, min, max);
                    break;
                case 'y':
                    SetFloatRange(1, min, max);
                    break;
                case 'z':
                    SetFloatRange(2, min, max);
                    break;
            }
        }

        [CudafyIgnore]
        internal float GetStepSize(int dimension)
        {
            // An unknown dimension leaves n at 0, so the method returns 1.
            var n = 0;
            switch (dimension)
            {
            // n counts the gaps between cells: a range spanning 2.0 over X = 5 cells gives n = 4
            // and a step of 0.5.
            case 0:
                n = this.X - 1;
                break;
            case 1:
                n = this.Y - 1;
                break;
            case 2:
                n = this.Z - 1;
                break;
            }

            // One cell on an axis has no gap; its one coordinate maps to index 0 with any step.
            return n > 0 ? this._floatRanges[dimension].Span / n : 1;
        }

        public int this[SliceDimension sliceDimension]
        {
            get
            {
                switch (sliceDimension) {
                    case SliceDimension.X:
                        return this.X;
                    case SliceDimension.Y:
                        return this.Y;
                    case SliceDimension.Z:
                        return this.Z;
                }
                return 0;
            }
        }

        public int this[int index]
        {
            get
            {
                switch (index) {
                    case 0:
                        return this.X;
                    case 1:
                        return this.Y;
                    case 2:
                        return this.Z;
                }
                return 0;
            }
        }
    }
}
