/*
 * Renders a 2-D RGBA byte image on the GPU and copies it back to host memory. Display-setting
 * changes set the image width and height from the simulation extent. Launch then loads the
 * translated kernel module and fills the sound-field device arrays with a pressure ramp and zero
 * speeds. It runs DumbDrawKernel with one thread per pixel, copies the result into
 * DestinationImage and frees the device image.
 */
using System;
using Cudafy;
using Cudafy.Host;
using Cudafy.Translator;

namespace EldaVan.FDTD
{
    class DumbDraw
    {
        private const int BytesPerPixel = 4;

        private readonly GPGPU _gpu;

        private byte[,,] _destinationImage; // Gets copied back from the GPU device memory.
        private byte[,,] _devDestinationImage; // Exists in GPU device memory.

        private readonly CSimulationSpace _simulationSpace;
        private readonly DisplaySettings _displaySettings;

        /// <summary>
        /// Set by DisplaySettingsChanged and read by Launch, which sizes both images and the launch
        /// grid from them; both are 0 for an unknown slice dimension.
        /// </summary>
        private int _imageWidth;
        private int _imageHeight;

        
        public DumbDraw(CSimulationSpace simulationSpace, DisplaySettings displaySettings, GPGPU gpu)
        {
            _gpu = gpu;
            _simulationSpace = simulationSpace;
            _displaySettings = displaySettings;

            // Calling the handler once after subscribing sets the image size before the first
            // Launch; later setting changes resize it again.
            displaySettings.Changed += DisplaySettingsChanged;
            DisplaySettingsChanged();
        }

        /// <summary>
        /// Maps the slice axis to the plane across it: X gives a Y-by-Z image, Y a Z-by-X image, Z
        /// an X-by-Y image. Only the size changes here; the arrays are reallocated at the next
        /// Launch.
        /// </summary>
        private void DisplaySettingsChanged()
        {
            switch (_displaySettings.SliceDimension)
            {
                case SliceDimension.X:
                    _imageWidth = _simulationSpace.KindE.Y;
                    _imageHeight = _simulationSpace.KindE.Z;
                    break;
                case SliceDimension.Y:
                    _imageWidth = _simulationSpace.KindE.Z;
                    _imageHeight = _simulationSpace.KindE.X;
                    break;
                case SliceDimension.Z:
                    _imageWidth = _simulationSpace.KindE.X;
                    _imageHeight = _simulationSpace.KindE.Y;
                    break;
                default:
                    _imageWidth = 0;
                    _imageHeight = 0;
                    break;
            }
        }

        /// <summary>
        /// Types passed to the translator on every Launch; DumbDraw is in the list and holds the
        /// [Cudafy] kernel DumbDrawKernel.
        /// </summary>
        static readonly Type[] Types = new[] { typeof(MicrophoneStruct), typeof(Source), typeof(GridSettings), typeof(KindExtent), typeof(DumbDraw) };

        internal void Launch()
        {
            // Keeps two Launch calls on one instance from interleaving the allocation, kernel run,
            // copy-back and free of the shared image fields.
            lock(this)
            {
                _gpu.LoadModule(SuperCudafier.Cudafy(Types));

                // A new host array is made on every call, so a reference taken earlier from
                // DestinationImage keeps the previous frame.
                _destinationImage = new byte[_imageWidth, _imageHeight, BytesPerPixel]; // A four-byte "x" by "y" image (texture)
                _devDestinationImage = _gpu.Allocate<byte>(_imageWidth, _imageHeight, BytesPerPixel); // Allocate same amount on GPU device memory

                // Each cell holds the sum of its indices, e.g. cell (1, 2, 3) holds 6.
                var hostP = new float[_simulationSpace.KindE.X, _simulationSpace.KindE.Y, _simulationSpace.KindE.Z];
                for (var i = 0; i < _simulationSpace.KindE.X; i++)
                    for (var j = 0; j < _simulationSpace.KindE.Y; j++)
                        for (var k = 0; k < _simulationSpace.KindE.Z; k++)
                            hostP[i, j, k] = i + j + k;

                // A new float array is zero-filled, so all three speed arrays on the device are
                // set to zero.
                var hostSpeeds = new float[_simulationSpace.KindE.X, _simulationSpace.KindE.Y, _simulationSpace.KindE.Z];

                _gpu.CopyToDevice(hostP, _simulationSpace.TheSoundField.DevP);
                _gpu.CopyToDevice(hostSpeeds, _simulationSpace.TheSoundField.DevHorizontalSpeeds);
                _gpu.CopyToDevice(hostSpeeds, _simulationSpace.TheSoundField.DevVerticalSpeeds);
                _gpu.CopyToDevice(hostSpeeds, _simulationSpace.TheSoundField.DevZSpeeds);

                // If the block count rounds up, e.g. 7 blocks of 16 for a width of 100, the
                // threads for columns 100 to 111 return at the kernel's bounds check.
                var block = new dim3(Toolbox.RoundUpDiv(_imageWidth, CudaSettings.BlockDim), Toolbox.RoundUpDiv(_imageHeight, CudaSettings.BlockDim));
                var thread = new dim3(CudaSettings.BlockDim, CudaSettings.BlockDim);

                #region Kernel call
                _gpu.Launch(block, thread).DumbDrawKernel
                    (
                        _simulationSpace.TheSoundField.DevP,
                        _simulationSpace.TheSoundField.DevHorizontalSpeeds,
                        _simulationSpace.TheSoundField.DevVerticalSpeeds,
                        _simulationSpace.TheSoundField.DevZSpeeds,
                        _devDestinationImage,
                        _simulationSpace.TheWalls.DevMaterialData,
                        scalePressure: _displaySettings.ScalePressure,
                        scaleBoth: _displaySettings.ScaleBoth,
                        displaySlice: _displaySettings.DisplaySlice,
                        sliceDimension: _displaySettings.SliceDimensionInt,
                        imgEx: new KindExtent { X = _imageWidth, Y = _imageHeight, Z = 1 }
                    );
                #endregion Kernel call

                // The copy must come before the Free on the next line, which releases the device
                // image it reads.
                CopyToHost();
                _gpu.Free(_devDestinationImage);
            }
        }

        [Cudafy]
        public static void DumbDrawKernel(GThread thread, float[,,] p,
            // ReSharper disable once InconsistentNaming
            float[,,] horiz, float[,,] vert, float[,,] zData,
            // ReSharper disable once InconsistentNaming
            byte[,,] dest, byte[,,] mat, float scalePressure, float scaleBoth, int displaySlice, int sliceDimension, KindExtent imgEx)
        {
            // x indexes the first dimension of dest and stays below imgEx.X, the image width; y
            // stays below the height.
            var x = thread.threadIdx.x + thread.blockIdx.x * thread.blockDim.x; // Pixel coordinates x and y
            var y = thread.threadIdx.y + thread.blockIdx.y * thread.blockDim.y;

            if (x >= imgEx.X || y >= imgEx.Y) // Outside image?
                return;
            if (x < 0 || y < 0)

                return;

            // Channel 0 grows with x+y, e.g. x+y=4 gives 127.5, stored as 127; it reaches 255 at
            // x+y=8 and stays there.
            dest[x, y, 0] = (byte)((x + y < 8 ? x + y : 8) / 8.0f * 255);
            dest[x, y, 1] = 0;
            dest[x, y, 2] = 0;
            dest[x, y, 3] = 255; // Fully opaque (an alpha value of 255)
        }

        private void CopyToHost()
        {
            _gpu.CopyFromDevice(_devDestinationImage, _destinationImage);
            
        }

        /// <summary>
        /// Null until the first Launch; afterwards the image from the latest Launch, indexed [x, y,
        /// channel].
        /// </summary>
        public byte[,,] DestinationImage
        { get { return _destinationImage; } }
    }
}
