using System;
using Cudafy;
using Cudafy.Host;
using EldaVan.FDTD;
using Point = EldaVan.Material.Point;
using Cudafy.Translator;

namespace EldaVan.FDTD
{
    /// <summary>
    /// This is the simple version of the FDTD computation module. Each GPU thread computes one (x, y) column
    /// of the grid over all z. Support for the following physical characteristics of the simulation:
    /// -Walls & Boundary conditions
    /// -Source modelling     
    /// 
    /// The following characteristics are NOT supported:
    /// -IIR's, like air absorption
    /// -Constant pressure in a point
    /// </summary>
    public class SimpleCalc : ICalc {

        /// <summary>
        /// Every struct the kernel touches must be listed here so the translator can emit a device
        /// equivalent of it.
        /// </summary>
        static readonly Type[] Types =
            new[] {
                typeof (KindExtent),
                typeof (Point),
                typeof (GridSettings),
                typeof (Source),
                typeof (MicrophoneStruct),
                typeof (SimpleCalc)
            };
        
        readonly CSimulationSpace _simulationSpace;
        readonly GPGPU _gpu;
        readonly CudafyModule _thisModule;
        private float _elapsedTimeInMilliseconds;

        internal SimpleCalc(CSimulationSpace simSpace, GPGPU gpu)
        {
            _gpu = gpu;
            _simulationSpace = simSpace;
            _thisModule = SuperCudafier.Cudafy(Types);
        }
        /// <summary>
        /// All array arguments are expected to be CUDA device variables.
        /// </summary>
        public void ManualLaunch(dim3 blocks, dim3 threads, float[,,]/*static*/ devP, 
                               float[,,] devHoriz, float[,,] devVert, float[,,] devZSpeeds,
                               KindExtent kindE, GridSettings[] devGridSettingsArray, 
                               Source[] devSources, MicrophoneStruct[] devMicrophones,
                               float[,] devRecordings,
                               byte[,,] devMaterialData, byte[,,] devAdjacentSurfaces,
                               float[] devAbsorption,
                               int generation) {

            #region Assertions
            // With no compiled module the launch is skipped silently, and the fields are left
            // unchanged.
            if (_thisModule == null) return;
            #endregion

            _gpu.LoadModule(_thisModule,true);
            
            // Part 1 updates the speeds and part 2 the pressures, in two launches, so that every
            // block's speeds are written before any block reads them.
            for (byte part = 1; part <= 2; part++)
                _gpu.Launch(blocks, threads).SimpleCalcKernel(
                                 devP, devHoriz, devVert, devZSpeeds,
                                 kindE, devGridSettingsArray, part, devSources, devMicrophones, devRecordings,
                                 devMaterialData, devAdjacentSurfaces, devAbsorption, generation);
        }
		public void Execute() {
            // Grid covers X by Y with square blocks. Each thread walks the whole Z column, so e.g.
            // X=100 and BlockDim=16 gives 7 blocks, and the extra threads return early.
            var blocks = new dim3(Toolbox.RoundUpDiv(_simulationSpace.KindE.X, CudaSettings.BlockDim),
                                  Toolbox.RoundUpDiv(_simulationSpace.KindE.Y, CudaSettings.BlockDim));
        	var threads = new dim3(CudaSettings.BlockDim,CudaSettings.BlockDim);

            ManualLaunch(blocks, threads, _simulationSpace.TheSoundField.DevP, 
                                          _simulationSpace.TheSoundField.DevHorizontalSpeeds,
                                          _simulationSpace.TheSoundField.DevVerticalSpeeds,
                                          _simulationSpace.TheSoundField.DevZSpeeds,
                                          _simulationSpace.KindE, 
                                          _simulationSpace.DevTheGridSettingsArray,
                                          _simulationSpace.DevTheSources,
                                          _simulationSpace.DevTheMicrophoneStructs,
                                          _simulationSpace.DevRecordings,
                                          _simulationSpace.TheWalls.DevMaterialData,
                                          _simulationSpace.TheWalls.DevAdjacentSurfaces,
                                          _simulationSpace.DevAbsorption,
                                          _simulationSpace.NextGeneration());
        }
        /// <summary>
        /// This kernel solves two problems for the pressure -based Finite Difference Time Domain
        /// calculation. First is stability. CFL number must not exceed 1/sqrt(d) for stability
        /// (d being dims - 1 = 2).
        /// 
        /// All parameters passed to kernel are into device memory.
        /// </summary>
        /// <param name="thread"></param>
        /// <param name="p">Current PNR pressure. The thing we want.</param>
        /// <param name="horiz">prev. Horizontal speed, the SIZELESS pressure derivative in direction x. </param>
        /// <param name="vert">prev. Vertical speed. </param>
        /// <param name="zSpeeds">prev. All dimensions</param>
        /// <param name="ex">tells sizes and etc. of cube simulation model</param>
        /// <param name="devGridAr">grid settings struct passed as pointer array because we can</param>
        /// <param name="emulatingPart">the "what to simulate" flag. 0 = both, 1 = part I (speeds), 2 = part II(pressures). WARNING: Not checked within function, I trust.</param>
        /// <param name="srcs">The sources that are emitting.</param>
        [Cudafy]
        public static void SimpleCalcKernel(GThread thread, float[,,] p, float[,,] horiz, float[,,] vert, float[,,] zSpeeds,
                                            KindExtent ex, GridSettings[] devGridAr, byte emulatingPart,
                                            Source[] srcs, MicrophoneStruct[] mics, float[,] recordings,
                                            byte[,,] mat, byte[,,] adj, float[] abs,
                                            int generation) {
            var gridSettings = devGridAr[0];
            int x = thread.threadIdx.x + thread.blockIdx.x * thread.blockDim.x;
            int y = thread.threadIdx.y + thread.blockIdx.y * thread.blockDim.y;
            // Threads from the rounded-up grid past the room edge return early.
            if (x >= ex.X || y >= ex.Y) return;
    	    // Boundary impedance f = R0*C0*(1+√0.9)/(1-√0.9), a reflection coefficient of √0.9.
    	    // RpRm and TpRm are the reflected and transmitted weights for a speed at a wall face.
    	    float f = gridSettings.R0*gridSettings.C0*(1.0F + Cudafy.GMath.Sqrt(0.9F)) / (1.0F - Cudafy.GMath.Sqrt(0.9F));
    	    float K = 1.0F / gridSettings.CU;
    	    float RpRm = (K - f) / (K + f);
    	    float TpRm = 2.0F / (K + f);

            int z;

            if (emulatingPart == 0 || emulatingPart == 1) {
                for (z = 0; z < ex.Z; z++) {
                    // The low three bits of the material byte mark solid cells. Cells on the x, y
                    // or z origin planes are updated as air even when solid.
                    if ((mat[x,y,z] & 7) == 0 || x == 0 || y == 0 || z == 0) {
                        if (x < ex.X - 1 && (mat[x + 1, y, z] & 7) == 0) { // FI: if not hitting a right-side wall -- i.e. x not maxed out -- make spatial difference
                            // At x=0 the own pressure is multiplied by 0, so only the neighbour's
                            // pressure drives the first-face speed.
                            horiz[x, y, z] += gridSettings.CU * ((x > 0 ? 1 : 0) * p[x, y, z] - p[x + 1, y, z]);
                        } else if (x == ex.X - 1) {  // FI: last x, make like it reflects (i.e. p becomes 2*p)
                            // At the far edge there is no neighbour pressure, so the cell's own
                            // pressure is used alone.
                            horiz[x, y, z] += gridSettings.CU * p[x, y, z];
                        } else if (x < ex.X - 1){
                            horiz[x, y, z] = RpRm * horiz[x,y,z] + TpRm * p[x,y,z];
                        }
                        
                        if (y < ex.Y - 1 && (mat[x, y + 1, z] & 7) == 0) {
                            vert[x, y, z] += gridSettings.CU * ((y > 0 ? 1 : 0) * p[x, y, z] - p[x, y + 1, z]);
                        } else if (y == ex.Y - 1) {
                            vert[x, y, z] += gridSettings.CU * p[x, y, z];
                        } else if (y < ex.Y - 1) {
                            vert[x, y, z] = RpRm * vert[x, y, z] + TpRm * p[x, y, z];
                        }
                        
                        if (z < ex.Z - 1 && (mat[x, y, z + 1] & 7) == 0) {
                            zSpeeds[x, y, z] += gridSettings.CU * ((z > 0 ? 1 : 0) * p[x, y, z] - p[x, y, z + 1]);
                        } else if (z == ex.Z - 1) {
                            zSpeeds[x, y, z] += gridSettings.CU * p[x, y, z];
                        } else if (z < ex.Z - 1) {
                            zSpeeds[x, y, z] = RpRm * zSpeeds[x, y, z] + TpRm * p[x, y, z];
                        }
                    } else if (x < ex.X - 1 && y < ex.Y - 1 && z < ex.Z -1) {
                        horiz[x,y,z] = RpRm * horiz[x,y,z] - TpRm * p[x+1, y, z];
                        vert[x,y,z] = RpRm * vert[x,y,z] - TpRm * p[x, y+1, z];
                        zSpeeds[x, y, z] = RpRm * zSpeeds[x, y, z] - TpRm * p[x, y, z + 1];
                    }
                    
                }
            }

            // syncthreads between the two parts when both are simulated in one launch
            if (emulatingPart == 0) {
                // Every thread must finish its speed writes before any pressure reads neighbouring
                // speeds. This only syncs within one block, and block borders are not covered.
                thread.SyncThreads();
            }

            if (emulatingPart == 0 || emulatingPart == 2) {
                for (z = 0; z < ex.Z; z++) {
                    if ((mat[x, y, z] & 7) == 0) {
                        // Pressure on the origin planes is never updated from the divergence,
                        // because the x-1, y-1 and z-1 speeds would be out of range.
                        if (x > 0 && y > 0 && z > 0) { // wall don't touch the boundary or origin
                            p[x, y, z] += gridSettings.CP * (horiz[x - 1, y, z] - horiz[x, y, z]); // FI: take negative divergence and multiply by CP to find new p...
                            p[x, y, z] += gridSettings.CP * (vert[x, y - 1, z] - vert[x, y, z]); // FI: that is, p = p + CP*((-horiz)-(-horiz-1)),x,y,z
                            p[x, y, z] += gridSettings.CP * (zSpeeds[x, y, z - 1] - zSpeeds[x, y, z]); // FI: that is, p = p + CP*((-horiz)-(-horiz-1)),x,y,z
                        }
                    } else  {
                        // Solid cells carry no pressure.
                        p[x, y, z] = 0;
                    }

                    foreach (var src in srcs) {
                        // a primitive. there's a flag since checking for float equality wouldn't be cool at all.
                        if (src.InvokeAtGeneration == generation && src.Type == 0) {
                            p[x,y,z] = src.PressureAmplitude*Cudafy.GMath.Exp(
                                -( 
                                   (x - src.X - 0.5F)*gridSettings.DX*(x - src.X - 0.5F)*gridSettings.DX +
                                   (y - src.Y - 0.5F)*gridSettings.DX*(y - src.Y - 0.5F)*gridSettings.DX +
                                   (z - src.Z - 0.5F) * gridSettings.DX * (z - src.Z - 0.5F) * gridSettings.DX
                                ) / 0.02F);
                        } else if (src.Type == 1 && x == src.X && y == src.Y && z == src.Z) {
                            // Type 1 is a sweep from 15 Hz that rises by GridMaxFreq per second,
                            // written into the source cell every generation. Its phase is
                            // 2*pi*(15*t + GridMaxFreq*t*t/2).
                            float t = generation*gridSettings.DT;
                            float freq = 15.0F + 0.5F*gridSettings.GridMaxFreq*t;
                            float phi = 2F*Cudafy.GMath.PI*freq;
                            p[x, y, z] = src.PressureAmplitude*Cudafy.GMath.Sin(phi*t);
                        }
                        
                    }

                    
                    for (int micIndex = 0; micIndex < mics.Length; micIndex++) {
                        var mic = mics[micIndex];
                        if (x != mic.X || y != mic.Y || z != mic.Z) continue;
                        // recordings must have at least as many columns as generations run, or
                        // this index goes out of range.
                        recordings[micIndex, generation] = p[x, y, z]; // record when generation x is being computed in mic xs array position
                    }
                        
                }
            }

        }
        public float ElapsedTimeInMilliseconds {
            get {
                return _elapsedTimeInMilliseconds;
            }
        }
    }
}
