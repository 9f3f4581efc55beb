/*
 * Renders one axis-aligned slice of the GPU sound field into a 32-bit bitmap. The image size
 * follows the slice axis and is recomputed whenever the display settings change. Each Launch loads
 * the module, runs one kernel thread per pixel on a freshly allocated device image, copies the
 * pixels back and wraps them in a new bitmap exposed by Bitmap. The kernel turns pressure into
 * saturation and particle speed into brightness, and paints wall cells white.
 */
using System;
using Cudafy;
using Cudafy.Host;

namespace EldaVan.FDTD
{
    class FDTDDrawMachine
    {
        /// <summary>
        /// Bytes per pixel in both the device and host images: blue, green, red, alpha.
        /// </summary>
        private const int BytesPerPixel = 4;
        private readonly CudafyModule _thisModule;
        private readonly GPGPU _gpu;
        private readonly CSimulationSpace _simulationSpace;
        private readonly DisplaySettings _displaySettings;
        private byte[, ,] _devDestinationImage;
        private int _imageWidth;
        private int _imageHeight;
        private System.Drawing.Bitmap _bmp;

        /// <summary>
        /// Types handed to SuperCudafier.Cudafy to build the module, including this class, whose
        /// [Cudafy] members are the kernel and its helpers.
        /// </summary>
        private static readonly Type[] Types = new Type[]
        {
            typeof(MicrophoneStruct), typeof(Source), typeof(GridSettings), typeof(KindExtent), typeof(FDTDDrawMachine)
        };

        public FDTDDrawMachine(CSimulationSpace simulationSpace, DisplaySettings displaySettings, GPGPU gpu)
        {
            _gpu = gpu;
            _simulationSpace = simulationSpace;
            _displaySettings = displaySettings;
            _displaySettings.Changed += DisplaySettingsChanged;
            // Sizes the image now as well as on each later change, so Launch never runs with unset
            // dimensions.
            DisplaySettingsChanged();
            _thisModule = SuperCudafier.Cudafy(Types, null);
        }

        private void DisplaySettingsChanged()
        {
            // Width and height are the two axes left after fixing the slice axis, in the order the
            // kernel maps i and j: an X slice gives width Y and height Z, matching the kernel's
            // case 0, where i becomes y and j becomes z.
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
                    _imageWidth = _imageHeight = 0;
                    break;
            }
        }

        internal void Launch()
        {
            // A null module means no kernel was built, so nothing is drawn and Bitmap keeps its
            // previous value.
            if (_thisModule == null) return;
            _gpu.LoadModule(_thisModule, true);
            _devDestinationImage = _gpu.Allocate<byte>(_imageWidth, _imageHeight, BytesPerPixel);
            // The grid tiles the image in BlockDim-square blocks; threads falling past the right
            // or bottom edge leave at the kernel's bounds check.
            var gridDim = new dim3(Toolbox.RoundUpDiv(_imageWidth, CudaSettings.BlockDim), Toolbox.RoundUpDiv(_imageHeight, CudaSettings.BlockDim));
            var blockDim = new dim3(CudaSettings.BlockDim, CudaSettings.BlockDim);

            _gpu.Launch(gridDim, blockDim).FDTDDrawKernel(_simulationSpace.TheSoundField.DevP,
                _simulationSpace.TheSoundField.DevHorizontalSpeeds,
                _simulationSpace.TheSoundField.DevVerticalSpeeds,
                _simulationSpace.TheSoundField.DevZSpeeds,
                _devDestinationImage,
                _simulationSpace.TheWalls.DevMaterialData,
                scalePressure: _displaySettings.ScalePressure,
                scaleBoth: _displaySettings.ScaleBoth,
                srcs: _simulationSpace.DevTheSources,
                mics: _simulationSpace.DevTheMicrophoneStructs,
                displaySlice: _displaySettings.DisplaySlice,
                sliceDimension: _displaySettings.SliceDimensionInt,
                imgEx: new KindExtent() { X = _imageWidth, Y = _imageHeight, Z = 1 });

            var destinationImage = new byte[_imageWidth, _imageHeight, BytesPerPixel];
            _gpu.CopyFromDevice(_devDestinationImage, destinationImage);
            // The previous bitmap is disposed here, so a reference taken from Bitmap before this
            // Launch must not be used afterwards.
            if (_bmp != null) _bmp.Dispose();
            _bmp = ComputeBitmap(destinationImage, _imageWidth, _imageHeight);
            _gpu.Free(_devDestinationImage);
        }

        /// <summary>
        /// Flattens the [x, y, channel] array into a row-major buffer and copies it into a locked
        /// bitmap; for width 4, pixel (2, 1) starts at byte (2 + 1 * 4) * 4 = 24.
        /// </summary>
        private static System.Drawing.Bitmap ComputeBitmap(byte[, ,] fromImage, int width, int height)
        {
            var imageLength = width * height * BytesPerPixel;
            var array = new byte[imageLength];
            for (var j = 0; j < width; j++)
            {
                for (var k = 0; k < height; k++)
                {
                    // Writes row-major (y * width + x) bytes for Format32bppArgb, which lies in
                    // memory in the kernel's BGRA order; assumes the stride equals width * 4,
                    // which holds for 32-bit pixels.
                    var ji = j + k * width;
                    array[ji * BytesPerPixel] = fromImage[j, k, 0];
                    array[ji * BytesPerPixel + 1] = fromImage[j, k, 1];
                    array[ji * BytesPerPixel + 2] = fromImage[j, k, 2];
                    array[ji * BytesPerPixel + 3] = fromImage[j, k, 3];
                }
            }

            var bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var bmLockBits = bitmap.LockBits(new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), bitmap.Size), 
                System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
            var pNative = bmLockBits.Scan0;
            System.Runtime.InteropServices.Marshal.Copy(array, 0, pNative, imageLength);
            // The bitmap must be unlocked before it is drawn or returned.
            bitmap.UnlockBits(bmLockBits);
            return bitmap;
        }

        public System.Drawing.Bitmap Bitmap
        {
            get { return _bmp; }
        }

        /// <summary>
        /// Clamps v in place to [0, 1]; the return value is always 0, and callers ignore it.
        /// </summary>
        [Cudafy]
        public static int Clip(ref float v)
        {
            if (v < 0.0f)
                v = 0.0f;
            else if (v > 1.0f)
                v = 1.0f;
            return 0;
        }

        /// <summary>
        /// Converts hue, saturation and value in [0, 1] to bytes by HSV sextants; for h = 0.5, s =
        /// 1 and v = 1, i = 3 and h1 = 0, giving red 0, green 255 and blue 255.
        /// </summary>
        [Cudafy]
        public static int SetHSV(float h, float s, float v, out byte outR, out byte outG, out byte outB)
        {
            var outr = 0.0f; var outg = 0.0f; var outb = 0.0f;

            if (s == 0.0f)
            {
                outb = v; outr = v; outg = v;
            }
            else
            {
                // Wraps a full-turn hue to 0 so that i stays within 0 to 5; a hue outside [0, 1)
                // matches no case and gives black.
                if (h == 1) h = 0;
                var f = GMath.Floor(h * 6);
                var i = (int)f;
                var h1 = h * 6.0f - f;
                var p = v * (1.0f - s);
                var q = v * (1.0f - s * h1);
                var t = v * (1.0f - s * (1.0f - h1));

                switch (i)
                {
                    case 0:
                        outr = v; outg = t; outb = p;
                        break;
                    case 1:
                        outr = q; outg = v; outb = p;
                        break;
                    case 2:
                        outr = p; outg = v; outb = t;
                        break;
                    case 3:
                        outr = p; outg = q; outb = v;
                        break;
                    case 4:
                        outr = t; outg = p; outb = v;
                        break;
                    case 5:
                        outr = v; outg = p; outb = q;
                        break;
                }
            }
            // Scaling by 256 and then clamping maps 1.0 to 255 and 0.5 to 128.
            int red = (int)(256.0f * outr); if (red > 255) red = 255;
            outR = (byte)red;
            int green = (int)(256.0f * outg); if (green > 255) green = 255;
            outG = (byte)green;
            int blue = (int)(256.0f * outb); if (blue > 255) blue = 255;
            outB = (byte)blue;

            return 0;
        }

        [Cudafy]
        public static void FDTDDrawKernel(GThread thread,
            float[, ,] p, float[, ,] horiz, float[, ,] vert, float[, ,] zData, byte[, ,] dest, byte[, ,] mat,
            float scalePressure, float scaleBoth, Source[] srcs, MicrophoneStruct[] mics, int displaySlice, int sliceDimension, KindExtent imgEx)
        {
            var i = thread.threadIdx.x + (thread.blockIdx.x * thread.blockDim.x);
            var j = thread.threadIdx.y + (thread.blockIdx.y * thread.blockDim.y);
            var s = displaySlice;
            // Image coordinates: i runs across the width and j down the height; threads beyond the
            // image exit here.
            if (i >= imgEx.X || j >= imgEx.Y) return;
            int x, y, z;
            switch (sliceDimension)
            {
                case 0:
                    x = s; y = i; z = j;
                    break;
                case 1:
                    x = j; y = s; z = i;
                    break;
                default:
                    x = i; y = j; z = s;
                    break;
            }
            if (x < 0 || y < 0) return;

            float v;

            // Averages the two face speeds along the axis that i runs on; at i = 0 the offset is
            // 0, so the edge cell averages with itself instead of reading index -1.
            var offsetI = 0 < i ? 1 : 0;
            switch (sliceDimension)
            {
                case 0:
                    v = (vert[x, y, z] + vert[x, y - offsetI, z]) / 2.0f;
                    break;
                case 1:
                    v = (zData[x, y, z] + zData[x, y, z - offsetI]) / 2.0f;
                    break;
                default:
                    v = (horiz[x, y, z] + horiz[x - offsetI, y, z]) / 2.0f;
                    break;
            }

            float h;
            // Uses the same averaging along the axis that j runs on, giving the second in-plane
            // speed component.
            var offsetJ = 0 < j ? 1 : 0;
            switch (sliceDimension)
            {
                case 0:
                    h = (zData[x, y, z] + zData[x, y, z - offsetJ]) / 2.0f;
                    break;
                case 1:
                    h = (horiz[x, y, z] + horiz[x - offsetJ, y, z]) / 2.0f;
                    break;
                default:
                    h = (vert[x, y, z] + vert[x, y - offsetJ, z]) / 2.0f;
                    break;
            }

            // Speed is the magnitude of the two in-plane components times a fixed factor; both
            // speed and pressure then take the common scaleBoth factor.
            var spe = 413.00632f * GMath.Sqrt(v * v + h * h);
            var pr = p[x, y, z] * scalePressure;
            pr *= scaleBoth;
            spe *= scaleBoth;
            var saturation = 0.0f;
            var brightness = 0.0f;
            var hue = 0.0f;

            brightness = spe;
            // Zero pressure sits at 0.5 before clipping, so saturation ends in [0.2, 0.9] and
            // brightness in [0.4, 1.0]; for example, pr = 0 gives saturation 0.55.
            saturation = pr * 0.5f + 0.5f;
            Clip(ref brightness);
            brightness = brightness * 0.6f + 0.4f;
            Clip(ref saturation);
            saturation = saturation * 0.7f + 0.2f;
            // Hue starts at 0, so it becomes 0.1 * saturation, within [0.02, 0.09], and after the
            // 2/3 factor about [0.013, 0.06]; pr = 0 gives about 0.037.
            hue += 0.1f * saturation;
            Clip(ref hue);
            hue *= 2.0f / 3.0f;

            // A nonzero material byte draws white, since zero saturation sets all three channels
            // to the brightness of 1, clamped to 255.
            if (mat[x, y, z] != 0)
            {
                saturation = 0.0f;
                brightness = 1.0f;
            }

            byte red, green, blue;
            SetHSV(hue, saturation, brightness, out red, out green, out blue);
            // Stored in BGRA order, the byte order of a Format32bppArgb bitmap.
            dest[i, j, 0] = blue;
            dest[i, j, 1] = green;
            dest[i, j, 2] = red;
            dest[i, j, 3] = 255;
        }
    }
}
