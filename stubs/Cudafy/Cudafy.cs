// CPU stand-in for the GPU library (Cudafy.NET): no GPU and no CUDA C; the [Cudafy] kernels run
// as .NET methods on the CPU, one .NET thread per GPU thread (see Host.cs).
using System;
using System.IO;
using System.Reflection;

namespace Cudafy
{
    /// <summary>Marks a type or method as device code.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CudafyAttribute : Attribute
    {
    }

    /// <summary>Marks a member as host only.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CudafyIgnoreAttribute : Attribute
    {
    }

    public enum eGPUType
    {
        Emulator
    }

    public enum ePlatform
    {
        x64
    }

    public enum eArchitecture
    {
        sm_11
    }

    public enum eGPUCompiler
    {
        CudaNvcc
    }

    public static class CudafyModes
    {
        public static eGPUType Target = eGPUType.Emulator;
    }

    public struct dim3
    {
        public int x;
        public int y;
        public int z;

        public dim3(int x, int y)
        {
            this.x = x;
            this.y = y;
            z = 1;
        }
    }

    /// <summary>
    /// What one GPU thread knows of itself. SyncThreads waits for every thread of the block that
    /// is still running.
    /// </summary>
    public sealed class GThread
    {
        public readonly dim3 threadIdx;
        public readonly dim3 blockIdx;
        public readonly dim3 blockDim;
        private readonly System.Threading.Barrier _block;

        internal GThread(dim3 threadIdx, dim3 blockIdx, dim3 blockDim, System.Threading.Barrier block)
        {
            this.threadIdx = threadIdx;
            this.blockIdx = blockIdx;
            this.blockDim = blockDim;
            _block = block;
        }

        public void SyncThreads()
        {
            _block.SignalAndWait();
        }
    }

    /// <summary>Single-precision maths as on the device.</summary>
    public static class GMath
    {
        public const float PI = (float)Math.PI;

        public static float Floor(float x) { return (float)Math.Floor(x); }

        public static float Ceiling(float x) { return (float)Math.Ceiling(x); }

        public static float Sqrt(float x) { return (float)Math.Sqrt(x); }

        public static float Sin(float x) { return (float)Math.Sin(x); }

        public static float Exp(float x) { return (float)Math.Exp(x); }

        public static float Pow(float x, float y) { return (float)Math.Pow(x, y); }

        public static float Log10(float x) { return (float)Math.Log10(x); }
    }

    /// <summary>
    /// Holds the type whose [Cudafy] static methods a launch can run. Nothing is compiled, and the
    /// file that Serialize writes names the type and its assembly's module version id, so a cached
    /// module is only trusted while that same build is loaded.
    /// </summary>
    public class CudafyModule
    {
        private string _typeName;
        private Guid _moduleVersionId;
        private Type _type;

        public CudafyModule()
        {
        }

        internal CudafyModule(Type type)
        {
            _type = type;
            _typeName = type.AssemblyQualifiedName;
            _moduleVersionId = type.Module.ModuleVersionId;
        }

        public string CudaSourceCode { get; set; }

        internal Type Type
        {
            get { return _type ?? (_type = _typeName == null ? null : Type.GetType(_typeName, false)); }
        }

        /// <summary>There is nothing to compile for the CPU.</summary>
        public void Compile(eGPUCompiler mode, bool deleteGeneratedCode)
        {
        }

        public void Serialize(string filename)
        {
            File.WriteAllLines(filename, new[] { _typeName, _moduleVersionId.ToString() });
        }

        /// <summary>Null when the file is missing or unreadable.</summary>
        public static CudafyModule TryDeserialize(string filename)
        {
            try
            {
                var lines = File.ReadAllLines(filename);
                return new CudafyModule { _typeName = lines[0], _moduleVersionId = Guid.Parse(lines[1]) };
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException
                                      || e is FormatException || e is IndexOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>True only when the type still loads from an assembly of the same version id.</summary>
        public bool TryVerifyChecksums()
        {
            return Type != null && Type.Module.ModuleVersionId == _moduleVersionId;
        }

        internal MethodInfo Kernel(string name)
        {
            var method = Type == null ? null : Type.GetMethod(name, BindingFlags.Public | BindingFlags.Static);
            return method != null && method.IsDefined(typeof(CudafyAttribute), false) ? method : null;
        }
    }
}

namespace Cudafy.Translator
{
    public static class CudafyTranslator
    {
        /// <summary>A module whose kernels are the [Cudafy] static methods of the type.</summary>
        public static CudafyModule Cudafy(ePlatform platform, eArchitecture arch, Version cudaVersion, bool compile, Type type)
        {
            return new CudafyModule(type);
        }
    }
}
