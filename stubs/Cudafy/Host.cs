// CPU stand-in for the GPU library's host side (Cudafy.NET): device memory is arrays that the
// device holds, and a launch runs a kernel once per GPU thread on .NET threads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace Cudafy.Host
{
    public static class CudafyHost
    {
        private static readonly Dictionary<int, GPGPU> Devices = new Dictionary<int, GPGPU>();

        /// <summary>One device per id, whatever the type.</summary>
        public static GPGPU GetDevice(eGPUType type, int deviceId)
        {
            lock (Devices)
            {
                GPGPU gpu;
                if (!Devices.TryGetValue(deviceId, out gpu))
                    Devices[deviceId] = gpu = new GPGPU();
                return gpu;
            }
        }
    }

    public class CudafyHostException : Exception
    {
        public CudafyHostException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A device with a fixed memory capacity. Finalizers free on their own thread, so the record of
    /// held arrays is locked.
    /// </summary>
    public class GPGPU
    {
        /// <summary>
        /// The capacity is fixed at 1 GiB here, whereas a Cudafy device reports the memory of its
        /// actual GPU.
        /// </summary>
        private const ulong Capacity = 1UL << 30;
        private readonly Dictionary<Array, ulong> _held = new Dictionary<Array, ulong>();
        private readonly Stopwatch _timer = new Stopwatch();
        private ulong _bytesHeld;
        private CudafyModule _module;

        internal GPGPU()
        {
        }

        public ulong FreeMemory
        {
            get { lock (_held) return Capacity - _bytesHeld; }
        }

        public T[] Allocate<T>(T[] hostArray)
        {
            return (T[])Hold(typeof(T), hostArray.Length);
        }

        public T[,] Allocate<T>(T[,] hostArray)
        {
            return (T[,])Hold(typeof(T), hostArray.GetLength(0), hostArray.GetLength(1));
        }

        public T[,,] Allocate<T>(T[,,] hostArray)
        {
            return (T[,,])Hold(typeof(T), hostArray.GetLength(0), hostArray.GetLength(1), hostArray.GetLength(2));
        }

        public T[,,] Allocate<T>(int x, int y, int z)
        {
            return (T[,,])Hold(typeof(T), x, y, z);
        }

        private Array Hold(Type elementType, params int[] lengths)
        {
            var bytes = (ulong)lengths.Aggregate(1L, (n, length) => n * length) * (ulong)Marshal.SizeOf(elementType);
            lock (_held)
            {
                if (bytes > Capacity - _bytesHeld)
                    throw new CudafyHostException("CUDA.NET exception: ErrorOutOfMemory (Ensure that memory on GPU is being explicitly released with Free()).");
                var devArray = Array.CreateInstance(elementType, lengths);
                _held.Add(devArray, bytes);
                _bytesHeld += bytes;
                return devArray;
            }
        }

        public bool IsOnGPU(object devArray)
        {
            var array = devArray as Array;
            lock (_held) return array != null && _held.ContainsKey(array);
        }

        public void Free(object devArray)
        {
            var array = devArray as Array;
            ulong bytes;
            lock (_held)
            {
                if (array == null || !_held.TryGetValue(array, out bytes)) return;
                _held.Remove(array);
                _bytesHeld -= bytes;
            }
        }

        public void CopyToDevice(Array hostArray, Array devArray)
        {
            Refuse(devArray);
            Array.Copy(hostArray, devArray, hostArray.Length);
        }

        public void CopyFromDevice(Array devArray, Array hostArray)
        {
            Refuse(devArray);
            Array.Copy(devArray, hostArray, devArray.Length);
        }

        /// <summary>Copies count elements between flat offsets of two device arrays.</summary>
        public void CopyOnDevice(Array srcDevArray, int srcOffset, Array dstDevArray, int dstOffset, int count)
        {
            Refuse(srcDevArray);
            Refuse(dstDevArray);
            Array.Copy(srcDevArray, srcOffset, dstDevArray, dstOffset, count);
        }

        /// <summary>Zeroes a device array.</summary>
        public void Set(Array devArray)
        {
            Refuse(devArray);
            Array.Clear(devArray, 0, devArray.Length);
        }

        private void Refuse(Array devArray)
        {
            if (!IsOnGPU(devArray))
                throw new CudafyHostException("The array is not held by the device.");
        }

        public void StartTimer()
        {
            _timer.Restart();
        }

        /// <summary>Milliseconds since StartTimer.</summary>
        public float StopTimer()
        {
            _timer.Stop();
            return (float)_timer.Elapsed.TotalMilliseconds;
        }

        public void LoadModule(CudafyModule module, bool unload = true)
        {
            _module = module;
        }

        /// <summary>Calling .KernelName(args) on the result runs that kernel of the loaded module.</summary>
        public dynamic Launch(dim3 gridSize, dim3 blockSize)
        {
            return new Launcher(_module, gridSize, blockSize);
        }

        public dynamic Launch(dim3 gridSize, dim3 blockSize, int streamId)
        {
            // The stream id is ignored and the kernel finishes before the call returns, whereas
            // Cudafy queues the launch on that stream and returns at once.
            return Launch(gridSize, blockSize);
        }

        private sealed class Launcher : DynamicObject
        {
            private readonly CudafyModule _module;
            private readonly dim3 _grid;
            private readonly dim3 _block;

            internal Launcher(CudafyModule module, dim3 grid, dim3 block)
            {
                _module = module;
                _grid = grid;
                _block = block;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                result = null;
                var kernel = _module == null ? null : _module.Kernel(binder.Name);
                if (kernel == null) return false;

                // Parameter 0 is the GThread; positional arguments fill the next ones and named
                // arguments, which come last, go to the parameter of that name.
                var parameters = kernel.GetParameters();
                var values = new object[parameters.Length];
                var names = binder.CallInfo.ArgumentNames;
                var positional = args.Length - names.Count;
                for (var i = 0; i < args.Length; i++)
                {
                    var index = i < positional ? i + 1 : Array.FindIndex(parameters, p => p.Name == names[i - positional]);
                    var type = parameters[index].ParameterType;
                    values[index] = args[i] == null || type.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], type);
                }

                // Blocks run one after another here, each ending before the next begins, whereas
                // on a GPU blocks may run at the same time and in any order.
                for (var bz = 0; bz < _grid.z; bz++)
                    for (var by = 0; by < _grid.y; by++)
                        for (var bx = 0; bx < _grid.x; bx++)
                            RunBlock(kernel, values, new dim3(bx, by) { z = bz });
                return true;
            }

            /// <summary>
            /// All threads of a block run at the same time. A thread leaves the block's barrier when
            /// its call ends, so SyncThreads does not wait for threads that returned early.
            /// </summary>
            private void RunBlock(MethodInfo kernel, object[] values, dim3 blockIdx)
            {
                var count = _block.x * _block.y * _block.z;
                var barrier = new Barrier(count);
                var threads = new List<Thread>(count);
                Exception failure = null;
                for (var tz = 0; tz < _block.z; tz++)
                    for (var ty = 0; ty < _block.y; ty++)
                        for (var tx = 0; tx < _block.x; tx++)
                        {
                            var arguments = (object[])values.Clone();
                            arguments[0] = new GThread(new dim3(tx, ty) { z = tz }, blockIdx, _block, barrier);
                            threads.Add(new Thread(() =>
                            {
                                try
                                {
                                    kernel.Invoke(null, arguments);
                                }
                                catch (TargetInvocationException e)
                                {
                                    Interlocked.CompareExchange(ref failure, e.InnerException, null);
                                }
                                finally
                                {
                                    barrier.RemoveParticipant();
                                }
                            }, 256 * 1024));
                        }

                threads.ForEach(t => t.Start());
                threads.ForEach(t => t.Join());
                barrier.Dispose();
                if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }
    }
}
