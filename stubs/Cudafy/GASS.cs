// CPU stand-in for the GPU library's CUDA driver types: only the members EldaVan names.
using System;

namespace GASS.CUDA
{
    public enum CUResult
    {
        ErrorOutOfMemory = 2
    }

    public class CUDAException : Exception
    {
        public CUResult CUDAError { get; private set; }
    }

    public struct cudaExtent
    {
        public GASS.Types.SizeT width;
        public GASS.Types.SizeT height;
        public GASS.Types.SizeT depth;
    }
}

namespace GASS.Types
{
    public struct SizeT
    {
        private readonly long _value;

        private SizeT(long value)
        {
            _value = value;
        }

        public static explicit operator SizeT(int value)
        {
            return new SizeT(value);
        }
    }
}
