namespace EldaVan.FDTD
{
    using Cudafy;
    using Cudafy.Translator;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    ///   This class is a workaround for a memory leak I have observed using Cudafy.NET 
    ///   and I figured it could be good to deserialize already cudafied library code because
    ///   it only has to be processed/translated once and depending on the amount of FDTD Methods,
    ///   translation might take a while.
    /// </summary>
    internal class SuperCudafier {
        /// <summary>
        /// Caches the compiled module in a file named after the calling method, for example
        /// EldaVan.FDTD.FDTDCalcGpu.Execute.cdfy. It retranslates only when that file is missing
        /// or its checksums fail.
        /// </summary>
        public static CudafyModule Cudafy(Type[] types, Dictionary<string, string> replaceList = null) {
            // One frame is skipped, so frame 0 is the caller; calling this from another method
            // changes the cache file name.
            var stackTrace = new StackTrace(1 /* Skip 1 frames (the last one that called Cudafy)*/);
            var frame = stackTrace.GetFrame(0);
            string cacheFileName = string.Format("{0}.{1}.cdfy", frame.GetMethod().DeclaringType.FullName,
                                        frame.GetMethod().Name);
            var module = CudafyModule.TryDeserialize(cacheFileName);
            var forceAtAnyCost = false;
            if (forceAtAnyCost
                || module == null
                || module.TryVerifyChecksums() == false
                ) {
                CudafyModule km = new CudafyModule();
                CudafyModule k = new CudafyModule();
                Version v = null;

                // Each type is translated on its own and the sources are concatenated; the last
                // module receives the combined code before compiling.
                foreach (var t in types) {
                    var arch = eArchitecture.sm_11;
                    k = CudafyTranslator.Cudafy(ePlatform.x64, arch, v, false, t);
                    km.CudaSourceCode += k.CudaSourceCode;
                }
                k.CudaSourceCode = km.CudaSourceCode;
                if (replaceList != null)
                    k.CudaSourceCode = Replace(k.CudaSourceCode, replaceList);
                module = k;
                module.Compile(eGPUCompiler.CudaNvcc, false);
                module.Serialize(cacheFileName);
            }
            return module;
        }

        private static string Replace(string sourceCode, Dictionary<string, string> replaceList) {
            return replaceList.Aggregate(sourceCode, (current, pair) => current.Replace(pair.Key, pair.Value));
        }
    }
}
