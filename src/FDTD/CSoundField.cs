/*
 * Holds four three-dimensional float arrays on a Cudafy GPU, all sized X by Y by Z from the given
 * KindExtent and allocated together in the constructor. Callers reach the device arrays through
 * the properties, zero them with Clear, and load DevP from a host array with CopyToDevP. Dispose
 * and the finalizer both go through FreeGPUMemory, which frees only arrays the GPU still reports
 * as its own.
 */
using System;
using Cudafy.Host;
using Cudafy.Translator;

namespace EldaVan.FDTD
{
    internal class CSoundField : IDisposable
    {
        private readonly KindExtent _kindExtent;

        /// <summary>
        /// The GPU that owns all four arrays; every later check, set, copy and free goes through
        /// this same instance.
        /// </summary>
        private readonly GPGPU _gpu;
        private float[,,] _devP;

        private float[,,] _devHorizontalSpeeds;

        private float[,,] _devVerticalSpeeds;

        private float[,,] _devZSpeeds;

        #region Properties

        public KindExtent KindExtent
        {
            get { return _kindExtent; }
        }

        public float[,,] DevP
        {
            get { return _devP; }
        }

        public float[,,] DevHorizontalSpeeds
        {
            get { return _devHorizontalSpeeds; }
        }

        public float[,,] DevVerticalSpeeds
        {
            get { return _devVerticalSpeeds; }
        }

        public float[,,] DevZSpeeds
        {
            get { return _devZSpeeds; }
        }

        #endregion

        public CSoundField(KindExtent kindExtent, GPGPU gpu)
        {
            _kindExtent = kindExtent;
            _gpu = gpu;

            try
            {
                _devP = gpu.Allocate<float>(kindExtent.X, kindExtent.Y, kindExtent.Z);
                _devHorizontalSpeeds = gpu.Allocate<float>(kindExtent.X, kindExtent.Y, kindExtent.Z);
                _devVerticalSpeeds = gpu.Allocate<float>(kindExtent.X, kindExtent.Y, kindExtent.Z);
                _devZSpeeds = gpu.Allocate<float>(kindExtent.X, kindExtent.Y, kindExtent.Z);
            }
            catch (CudafyHostException cudafyHostException)
            {
                // Only this exact message becomes an OutOfMemoryException; any other
                // CudafyHostException, or other wording, is rethrown unchanged by the bare throw,
                // which keeps its stack trace.
                if (cudafyHostException.Message ==
                    "CUDA.NET exception: ErrorOutOfMemory (Ensure that memory on GPU is being explicitly released with Free()).")
                    throw new OutOfMemoryException("Out of GPU memory");
                throw;
            }
        }

        public void Clear()
        {
            // Each array is zeroed only if the GPU still holds it, so arrays it no longer reports
            // are skipped rather than passed to Set.
            if (_gpu.IsOnGPU(DevP))
                _gpu.Set(DevP);

            if (_gpu.IsOnGPU(_devHorizontalSpeeds))
                _gpu.Set(_devHorizontalSpeeds);

            if (_gpu.IsOnGPU(_devVerticalSpeeds))
                _gpu.Set(_devVerticalSpeeds);

            if (_gpu.IsOnGPU(_devZSpeeds))
                _gpu.Set(_devZSpeeds);
        }

        #region Internal methods

        internal void CopyToDevP(float[,,] p)
        {
            if (_gpu.IsOnGPU(DevP))
            {
                // Only the total element count is compared, so a host array whose dimensions
                // differ but whose element count equals _kindExtent.Length still passes.
                if (p.Length == _kindExtent.Length)
                {
                    _gpu.CopyToDevice(p, DevP);
                }
                else
                {
                    throw new HostAndDeviceArrayDimensionsAreIncompatibleException();
                }
            }
            else
            {
                throw new MemoryNotOnGPUOrNotInitializedException();
            }
        }

        #endregion

        #region Destructor and IDisposable implementation

        /// <summary>
        /// Runs Dispose so the GPU memory is released even when the caller never disposes.
        /// </summary>
        ~CSoundField()
        {
            Dispose();
        }

        public void Dispose()
        {
            FreeGPUMemory();
        }

        private void FreeGPUMemory()
        {
            // The fields are gathered as objects so one loop can check and free each; the IsOnGPU
            // test skips arrays the GPU no longer reports as its own.
            object[] objects = {_devP, _devHorizontalSpeeds, _devVerticalSpeeds, _devZSpeeds};

            foreach (var obj in objects)
            {
                if (_gpu.IsOnGPU(obj))
                    _gpu.Free(obj);
            }
        }

        #endregion
    }
}
