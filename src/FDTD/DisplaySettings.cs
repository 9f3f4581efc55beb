/*
 * Holds how the grid is displayed: which dimension is sliced, the slice index, and two decibel
 * weights, which are exposed as linear scale factors through Toolbox. Every setter raises Changed
 * so a view can redraw. The slice index is kept no higher than the last slice of the chosen
 * dimension.
 */
using EldaVan.Material;

namespace EldaVan.FDTD
{
    class DisplaySettings
    {
        private readonly Extent _extent;
        private int _displaySlice;
        /// <summary>
        /// Stored as an int so SliceDimensionInt can return the raw value; SliceDimension casts it
        /// to the enum.
        /// </summary>
        private int _sliceDimensionInt;
        private float _weightBothInDecibels;
        private float _weightPressureInDecibels;

        public delegate void ChangedEventHandler();

        public DisplaySettings(Extent extent)
        {
            _extent = extent;
            _displaySlice = 0;
            WeightPressureInDecibels = 0;
            WeightBothInDecibels = 0;
        }

        public float WeightPressureInDecibels
        {
            get { return _weightPressureInDecibels; }
            set
            {
                _weightPressureInDecibels = value;
                OnChanged();
            }
        }

        public int NumberOfSlices
        {
            // Size of the extent along the current slice dimension.
            get { return _extent[this.SliceDimension]; }
        }

        public int DisplaySlice
        {
            get { return _displaySlice; }
            set
            {
                SafeSetDisplaySlice(value);
                OnChanged();
            }
        }

        public float WeightBothInDecibels
        {
            get { return _weightBothInDecibels; }
            set
            {
                _weightBothInDecibels = value;
                OnChanged();
            }
        }

        public SliceDimension SliceDimension
        {
            get { return (SliceDimension) _sliceDimensionInt; }
            set
            {
                _sliceDimensionInt = (int) value;
                // Clamped again because the new dimension may be shorter: slice 40 in a dimension
                // of length 30 becomes 29.
                SafeSetDisplaySlice(DisplaySlice);
                OnChanged();
            }
        }

        public float ScalePressure
        {
            get { return Toolbox.DecibelsRef1ToPressure(_weightPressureInDecibels); }
        }

        public float ScaleBoth
        {
            get { return Toolbox.DecibelsRef1ToPressure(_weightBothInDecibels); }
        }

        public int SliceDimensionInt
        {
            get { return _sliceDimensionInt; }
        }

        /// <summary>
        /// Only the upper bound is enforced; a negative slice is stored as given.
        /// </summary>
        private void SafeSetDisplaySlice(int slice)
        {
            if (slice > NumberOfSlices - 1)
                _displaySlice = NumberOfSlices - 1;
            else
                _displaySlice = slice;
        }

        public event ChangedEventHandler Changed;

        protected virtual void OnChanged()
        {
            // Changed is null until a handler is added, so setters called from the constructor
            // raise nothing.
            if (Changed != null) Changed();
        }
    } // end DisplaySettings
}
