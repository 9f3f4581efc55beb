namespace EldaVan.FDTD {
    using System;
    using Cudafy;
    using Cudafy.Host;
    using EldaVan.Material;

    public class FDTDCalcGpu : ICalc {
        private readonly CSimulationSpace _simulationSpace;
        private readonly GPGPU _gpu;
        private readonly SimConfig _simConfig;
        private int _generation;
        private float _elapsedTimeInMilliseconds;

        /// <summary>
        /// Every type the kernel uses must be listed so that its declaration is translated; this
        /// class is listed so that CalcKernel itself is translated.
        /// </summary>
        private static readonly Type[] Types = {
            typeof (KindExtent),
            typeof (Point),
            typeof (MicrophoneStruct),
            typeof (Source), typeof (GridSettings)
            ,
            typeof(FDTDCalcGpu) //hack: will put LOTS OF STUFF INTO the cuda file!!!!
        };

        internal FDTDCalcGpu (CSimulationSpace simSpace, GPGPU gpu, SimConfig simConfig) {
            this._gpu = gpu;
            this._simConfig = simConfig;
            this._simulationSpace = simSpace;
        }

        public float ElapsedTimeInMilliseconds {
            get {
                return this._elapsedTimeInMilliseconds;
            }
        }

        public event GenerationChangedEventHandler GenerationChanged;

        public virtual void OnGenerationChanged(int generation)
        {
            if (this.GenerationChanged != null)
                this.GenerationChanged(this, generation);
        }

        public int Generation
        {
            get
            {
                return this._generation;
            }

            set
            {
                this._generation = value;
                this.OnGenerationChanged(this._generation);
            }
        }

        /// <summary>
        /// Runs one time step. It loads the module, launches one thread per (x, y) column, times
        /// the launch, then advances Generation, which raises GenerationChanged.
        /// </summary>
        public void Execute () {
            // create a CudafyModule with the types for all GPU code (saves for next run)
            this._gpu.LoadModule(SuperCudafier.Cudafy(Types));

            this._gpu.StartTimer();

            // The generation passed is the value before the increment, so the first step drives
            // the sources at t = 0. Part 1 updates the velocities and part 2 the pressures, in two
            // launches, so that every block's velocities are written before any block reads them.
            for (var part = 1; part <= 2; part++)
            this._gpu.Launch(this._simulationSpace._blocks, this._simulationSpace._threads, -1)
                .CalcKernel(
                             this._simulationSpace.DevTheGridSettingsArray, this._simConfig.DoMur ? 1 : 0,
                             this._simulationSpace.TheSoundField.DevP,
                             this._simulationSpace.TheSoundField.DevHorizontalSpeeds,
                             this._simulationSpace.TheSoundField.DevVerticalSpeeds,
                             this._simulationSpace.TheSoundField.DevZSpeeds,
                             this._simulationSpace.TheWalls.DevMaterialData,
                             this._simulationSpace.KindE,
                             this._simulationSpace.DevTheSources,
                             this._simulationSpace.DevTheMicrophoneStructs,
                             this.Generation, part
                );

            this._elapsedTimeInMilliseconds = this._gpu.StopTimer();
            this.Generation++;
        }

        /// <summary>
        /// Each thread walks every z in its column. It first updates the velocities from pressure
        /// differences to the +1 neighbours, then updates pressure from those velocities. Part 1
        /// runs only the velocities, part 2 only the pressures, and 0 both.
        /// </summary>
        [Cudafy]
        public static void CalcKernel
            (GThread thread, GridSettings[] devGridAr, int doMur,
            float[,,] p, 
            float[,,] horiz, 
            float[,,] vert, 
            float[,,] zData,
            byte[,,] mat,
            KindExtent ex, Source[] srcs, MicrophoneStruct[] mics, int generation, int part)
        {
            // Only element 0 is read; the array form exists only to hand the settings to the
            // device.
            GridSettings gridSettings = devGridAr[0];

            // Via rounding, blocks might lead to too many threads, so: exclude some
            int x = thread.threadIdx.x + thread.blockIdx.x * thread.blockDim.x;
            int y = thread.threadIdx.y + thread.blockIdx.y * thread.blockDim.y;
            // With X = 100 and blocks of 16, seven blocks give 112 columns, so the last 12 threads
            // return here.
            if (x >= ex.X || y >= ex.Y) return;

            if (part != 2)
            for (var z = 0; z < ex.Z; z++) {
                // The material is in the low three bits, and 0 means air; the other bits of the
                // byte never affect propagation.
                var material = (byte)(mat[x, y, z] & 7);
                // Velocities are updated for air cells and for every cell on a low face, which
                // acts as the outer boundary.
                if (material == 0 || x == 0 || y == 0 || z == 0) {
                    // A face velocity changes only when the +x neighbour is air. The (x > 0)
                    // factor drops the cell's own pressure at x = 0, so that face sees only its
                    // neighbour.
                    if (x < ex.X - 1 && (mat[x + 1, y, z] & 7) == 0) {
                        horiz[x, y, z] = horiz[x, y, z] +
                            gridSettings.CU *
                            ((x > 0 ? 1 : 0) * p[x, y, z] - p[x + 1, y, z]);
                    } else if (x == ex.X - 1) {
                        // The last plane has no neighbour, so the outside pressure counts as zero.
                        horiz[x, y, z] = horiz[x, y, z] + gridSettings.CU * p[x, y, z];
                    }

                    if (y < ex.Y - 1 && (mat[x, y + 1, z] & 7) == 0) {
                        vert[x, y, z] = vert[x, y, z] +
                            gridSettings.CU *
                            ((y > 0 ? 1 : 0) * p[x, y, z] - p[x, y + 1, z]);
                    } else if (y == ex.Y - 1) {
                        vert[x, y, z] = vert[x, y, z] + gridSettings.CU * p[x, y, z];
                    }

                    if (z < ex.Z - 1 && (mat[x, y, z + 1] & 7) == 0) {
                        zData[x, y, z] = zData[x, y, z] +
                            gridSettings.CU *
                            ((z > 0 ? 1 : 0) * p[x, y, z] - p[x, y, z + 1]);
                    } else if (z == ex.Z - 1) {
                        zData[x, y, z] = zData[x, y, z] + gridSettings.CU * p[x, y, z];
                    }
                }
            }

            // BEGIN 1st bloc: 
            if (doMur != 0 && part != 2)
            {

                // The Mur boundary nudges each outer face velocity by its inward neighbour, scaled
                // by MurCoefficient3, so outgoing waves are absorbed rather than reflected.
                for (var z = 0; z < ex.Z; z++)
                {
                    //Mur
                    if (x == 0)
                        horiz[x, y, z] = horiz[x, y, z] + gridSettings.MurCoefficient3 * horiz[x + 1, y, z];

                    if (y == 0)
                        vert[x, y, z] = vert[x, y, z] + gridSettings.MurCoefficient3 * vert[x, y + 1, z];

                    if (z == 0)
                        zData[x, y, z] = zData[x, y, z] + gridSettings.MurCoefficient3 * zData[x, y, z + 1];

                    if (x == ex.X - 1)
                        horiz[x, y, z] = horiz[x, y, z] + gridSettings.MurCoefficient3 * horiz[x - 1, y, z];

                    if (y == ex.Y - 1)
                        vert[x, y, z] = vert[x, y, z] + gridSettings.MurCoefficient3 * vert[x, y - 1, z];

                    if (z == ex.Z - 1)
                        zData[x, y, z] = zData[x, y, z] + gridSettings.MurCoefficient3 * zData[x, y, z - 1];
                }
            }
            // All threads of the block must finish the velocity pass before any pressure reads its
            // neighbouring velocities; this covers one block only.
            if (part == 0)
                thread.SyncThreads();

            // BEGIN 2nd bloc:
            // Calculate pressure as limit of:
            // (Conservation of energy + Elasticity)
            // Note:
            // Excludes x, y = 0 because then 
            // there can be no motion towards x, y < 0
            if (part != 1)
            for (var z = 0; z < ex.Z; z++) {
                // Non-air cells are forced to zero pressure on every step.
                if ((mat[x, y, z] & 7) == 0)
                {
                    if (x > 0 && y > 0 && z > 0)
                    {
                        //СОХРАНЕНИЕ ЭНЕРГИИ
                        p[x, y, z] = p[x, y, z] + gridSettings.CP * (horiz[x - 1, y, z] - horiz[x, y, z]);
                        //Эластичность
                        p[x, y, z] = p[x, y, z] + gridSettings.CP * (vert[x, y - 1, z] - vert[x, y, z]);
                        //Эластичность
                        p[x, y, z] = p[x, y, z] + gridSettings.CP * (zData[x, y, z - 1] - zData[x, y, z]);
                    }
                }
                else
                {
                    p[x, y, z] = 0;
                }

                // Every thread scans every source. A source cell is overwritten with the sine,
                // ignoring the pressure computed above.
                foreach (var s in srcs)
                {
                    if (x == s.X && y == s.Y && z == s.Z)
                    {
                        //HARD SOURCE
                        var t = generation * gridSettings.DT;
                        // t is generation times DT: at generation 100 with DT = 1e-5 s, t = 1 ms.
                        p[x, y, z] = s.PressureAmplitude * GMath.Sin(s.Frequency * 2.0f * GMath.PI * t);
                    }
                    // At a source's InvokeAtGeneration every cell is set to the first source's
                    // amplitude; with the default of 0, this happens on the first step.
                    if (generation == s.InvokeAtGeneration)
                    {
                        var freq = 12.0f * GMath.PI / gridSettings.DX / ex.X;
                        
                        var freqY = 12.0f * GMath.PI / gridSettings.DX / ex.Y;

                        p[x, y, z] = srcs[0].PressureAmplitude * GMath.Sin(freq * x * gridSettings.DX) * GMath.Sin(freqY * y * gridSettings.DX);
                        p[x, y, z] = srcs[0].PressureAmplitude;
                    }
                }

            } // END 2nd bloc
        }
    }
}
