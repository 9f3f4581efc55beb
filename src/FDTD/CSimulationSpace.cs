/*
 * Holds the host and device state of one FDTD run on a GPU: the sound field, the wall materials,
 * the uploaded sources, microphones and grid settings, an absorption table, a per-microphone
 * recording buffer and the generation counter. The constructor checks its inputs, then fills the
 * device buffers through the property setters, each of which goes through UpdateToGPU. It also
 * works out the launch grid that FDTDCalcGpu reads through _blocks, _threads and the Dev*
 * accessors. DevRecordings doubles the recording length whenever Generation has reached it,
 * GetRecordings copies the device buffer back, and Dispose or the finalizer frees the device
 * buffers.
 */
namespace EldaVan.FDTD
{
    using System;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Cudafy;
    using Cudafy.Host;
    using EldaVan.Material;

    internal class CSimulationSpace : IDisposable {
        /// <summary>
        /// Starting number of samples per microphone; DevRecordings doubles it as generations pass
        /// it, so 64 becomes 128 once Generation reaches 64.
        /// </summary>
        private const int RecordingsInitialLength = 64;
        /// <summary>
        /// Grid of blocks covering X and Y only; each kernel thread then walks every Z in its
        /// column.
        /// </summary>
        internal readonly dim3 _blocks;
        private readonly GPGPU _gpu;
        internal readonly dim3 _threads;
        internal KindExtent KindE;

        internal CSoundField TheSoundField;
        /// <summary>
        /// One material byte per cell, written by SetMaterialFrom and handed to the kernel as
        /// DevMaterialData.
        /// </summary>
        internal Wall<byte> TheWalls;

        #region Upload-Buffers
        private GridSettings[] _theGridSettingsArray;
        private GridSettings[] _devTheGridSettingsArray;
        
        private Source[] _theSources;
        private Source[] _devTheSources;

        private Microphone[] _theMicrophones;
        private MicrophoneStruct[] _devTheMicrophoneStructs;

        private float[] _devAbsorption;
        #endregion
       
        /// <summary>
        /// Current sample count per microphone, the second dimension of both _recordings and
        /// _devRecordings.
        /// </summary>
        private int _recordingsLength;
        private float[,] _devRecordings;
        /// <summary>
        /// Host mirror of the recordings, laid out [microphone, sample]; it is replaced by a larger
        /// zero-filled array whenever the buffer grows, so its contents match the device only right
        /// after GetRecordings.
        /// </summary>
        private float[,] _recordings;
        private int _generation;

        public GridSettings GridSettings {
            get {
                // The constructor always stores a one-element array, so this throws only if the
                // public setter later replaced it with null or an empty array.
                if (_theGridSettingsArray == null || _theGridSettingsArray.Length < 1)
                    throw new Exception("GridSettings was not set, for some reason. Review constructor!");
                return _theGridSettingsArray[0];
            }
        }

        /// <param name="theSources">Sources to be explicitly added to a simulation to be aware of.</param>
        /// <param name="microphones">Microphones to be explicitly added to a simulation to be aware of.</param>
        public CSimulationSpace(KindExtent kindExtent, GPGPU gpu, Source[] theSources, Microphone[] microphones, GridSettings gridSettings)
        {
            // Only an extent that is zero on all three axes is rejected here; one with a single
            // zero axis passes.
            if (kindExtent.X == 0 && kindExtent.Y == 0 && kindExtent.Z == 0)
                throw new ConstraintException("Extent on which to base simulation space cannot be 0 length in all dimensions.");
            if (gpu == null) throw new ArgumentNullException("gpu");
            if (theSources == null) throw new ArgumentNullException("theSources");
            if (microphones == null) throw new ArgumentNullException("microphones");
            if (theSources.Length == 0)
                throw new ConstraintException("Sources cannot have length 0 but must have at least one element.");
            if (microphones.Length == 0)
                throw new ConstraintException("Microphones cannot have length 0 but must have at least one element.");

            this._gpu = gpu;
            this.KindE = kindExtent;
            this.TheSoundField = new CSoundField(kindExtent, gpu);
            this.TheWalls = new Wall<byte>(kindExtent, gpu, 0); 
            this.TheSources = theSources;
            this.TheMicrophones = microphones;
            // Relies on the TheMicrophones setter above having run: one row per microphone, each
            // RecordingsInitialLength samples long.
            this._recordings = new float[this._theMicrophones.Length, RecordingsInitialLength];
            this._recordingsLength = RecordingsInitialLength;
            this._devRecordings = this._gpu.Allocate(this._recordings);

            // Wrapped in a one-element array because the kernel takes the settings as a device
            // array and reads element 0.
            this.TheGridSettingsArray = new[] { gridSettings };

            //Calculation must be made in possibly spanned blocks:
            this._blocks = new dim3(
                Toolbox.RoundUpDiv(this.KindE.X, CudaSettings.BlockDim),
                Toolbox.RoundUpDiv(this.KindE.Y, CudaSettings.BlockDim)
                );
            // With BlockDim 16 and X = 100, the block count above is 7, giving 112 threads along
            // x; the kernel returns early for the 12 with x >= 100.
            this._threads = new dim3(CudaSettings.BlockDim, CudaSettings.BlockDim);
        }

        public Source[] TheSources
        {
            set
            {
                this._theSources = value;
                UpdateToGPU(this._theSources, ref this._devTheSources);
            }
        }

        public Microphone[] TheMicrophones
        {
            set
            {
                this._theMicrophones = value;
                // The device receives MicrophoneStruct values produced from the microphones, not
                // the Microphone objects themselves.
                var arr = Microphone.ProduceInnerMicrophonesArray(this._theMicrophones);
                UpdateToGPU(arr, ref this._devTheMicrophoneStructs);
            }
        }

        public GridSettings[] TheGridSettingsArray
        {
            set
            {
                this._theGridSettingsArray = value;
                this.UpdateToGPU(this._theGridSettingsArray, ref this._devTheGridSettingsArray);
            }
        }

        public float DT
        {
            get {
                if (this._theGridSettingsArray.Length >= 1)
                    return this._theGridSettingsArray[0].DT;
                throw new InvalidOperationException();
            }
        }

        public GridSettings[] DevTheGridSettingsArray
        {
            get
            {
                return this._devTheGridSettingsArray;
            }
        }

        public void Dispose() {
            FreeGPUMemory();
        }

    /// <summary>
    /// Allocates <paramref name="hostData"/> on the device if not allocated already, 
    /// then copies hostdata to device in any case.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals", Justification = "Using ref pointers")]
    private void UpdateToGPU<T>(T[] hostData, ref T[] devData)
        {
            // Allocation happens only while no device buffer is present; later calls copy into the
            // existing buffer, so repeated setter calls reuse one allocation.
            if (!this._gpu.IsOnGPU(devData)) {
                devData = this._gpu.Allocate<T>(hostData);
            }
            this._gpu.CopyToDevice(hostData, devData);
        }

        private void UpdateToGPU(GridSettings[] gridSettingsArray, ref GridSettings[] devGridSettingsArray) {
            if (!this._gpu.IsOnGPU(devGridSettingsArray))
            {
                devGridSettingsArray = this._gpu.Allocate(gridSettingsArray);
            }
            this._gpu.CopyToDevice(gridSettingsArray, devGridSettingsArray);
        }

        /// <summary>
        /// The finalizer calls Dispose too, so the device buffers are freed on collection when
        /// Dispose was not called.
        /// </summary>
        ~CSimulationSpace() {
            Dispose();
        }

        public Source GetSource(int index)
        {
            return this._theSources[index];
        }

        public Microphone GetMicrophone(int index)
        {
            return this._theMicrophones[index];
        }

        internal void SetMaterialFrom(MaterialModel materialModel)
        {
            // A null model or a null cell list leaves the walls unchanged instead of throwing.
            if (materialModel == null) return;
            if (materialModel.Cells == null) return;
            foreach (var cell in materialModel.Cells)
            {
                //Containment:
                if (cell.Position.X < 0 || cell.Position.X >= this.KindE.X) continue;
                if (cell.Position.Y < 0 || cell.Position.Y >= this.KindE.Y) continue;
                if (cell.Position.Z < 0 || cell.Position.Z >= this.KindE.Z) continue;

                // The kernel keeps only the low three bits of this byte: cells where they are zero
                // are updated as open air, others have their pressure set to 0.
                this.TheWalls[cell.Position.X, cell.Position.Y, cell.Position.Z] =
                    cell.MaterialByte;
            }
        }

        private void FreeGPUMemory()
        {
            // Only buffers the GPU reports as allocated are freed, so entries that are still null
            // or were never uploaded are skipped.
            foreach (var gpuBuffer in new object[] {

                    this._devTheSources, this._devTheMicrophoneStructs,
                    this._devTheGridSettingsArray,
                    this._devAbsorption, this._devRecordings
                }.Where(gpuBuffer => this._gpu.IsOnGPU(gpuBuffer)))
            {
                this._gpu.Free(gpuBuffer);
            }
        }

        public WallAbsorberAssociations WallAbsorberAssociations { get; set; }

        public float[] DevAbsorption
        {
            get
            {
                // One slot per association, or a single zero slot when no associations are set.
                var absorption = new float[this.WallAbsorberAssociations == null ? 1 : this.WallAbsorberAssociations.Count];

                if (this.WallAbsorberAssociations != null) {
                var i = 0;
                while (i < this.WallAbsorberAssociations.Count) {
                    // Material bytes start at 1, so association i feeds slot i; with mappings [A,
                    // null, C] the table becomes [A's 125 Hz alpha, 0, C's 125 Hz alpha].
                    var materialByte = i + 1;
                    var db = this.WallAbsorberAssociations.AbsorberMappings[i];
                    if (db == null)
                    {
                        i++;
                        continue;
                    }
                    // Only the 125 Hz band coefficient is taken from each absorber.
                    float value = db.AbsorberCoefficients.ToBandCoefficients().Alpha125HzBand;
                    SetAbsorptionValueAt(absorption, materialByte, value);

                        i++;
                    } // endWhile
                }
                // Every read of this property rebuilds the table and copies it to the device
                // again.
                this.UpdateToGPU(absorption, ref this._devAbsorption);

                return this._devAbsorption;
            }
        }

        public float[,] DevRecordings
        {
            get {
                // Reallocates from the current host array if the device buffer has been freed.
                if (!this._gpu.IsOnGPU(this._devRecordings))
                {
                    this._devRecordings = this._gpu.Allocate(this._recordings);
                }

                // Grows until the current generation has a column: with length 64 and Generation
                // 130 the loop runs twice, from 64 to 128 to 256.
                while (this.Generation >= this._recordingsLength) {
                    var oldRecordingsLength = this._recordingsLength;
                    this._recordingsLength *= 2;
                    // The new host array is all zeros; the recorded samples survive only in the
                    // device copy made below.
                    this._recordings = new float[this._theMicrophones.Length, this._recordingsLength];

                    // "duplicate duplicate" required: load into buffer, load buffer into new structure:
                    var oldRecordings = this._devRecordings;
                    this._devRecordings = this._gpu.Allocate(this._recordings);
                    // Each microphone's row goes to the start of its row in the wider buffer.
                    for (var mic = 0; mic < this._theMicrophones.Length; mic++)
                        this._gpu.CopyOnDevice(oldRecordings, mic * oldRecordingsLength, this._devRecordings, mic * this._recordingsLength, oldRecordingsLength);
                    // The old buffer is freed only after every row has been copied out of it.
                    this._gpu.Free(oldRecordings);
                }

                return this._devRecordings;
            }
        }

        public float[,] GetRecordings()
        {
            // Copies into the current host array and returns that array itself, so a later call
            // writes into the same object a caller may still hold.
            this._gpu.CopyFromDevice(this._devRecordings, this._recordings);

            return this._recordings;
        }

        public int RecordingsLength {
            get
            {
                return this._recordingsLength;
            }
        }

        internal MicrophoneStruct[] DevTheMicrophoneStructs {
            get
            {
                return this._devTheMicrophoneStructs;
            }
        }

        internal Source[] DevTheSources {
            get
            {
                return this._devTheSources;
            }
        }

        private void SetAbsorptionValueAt(float[] absorption, int materialByte, float value)
        {
            // Bytes outside 1..Length are ignored, including 0; byte 1 maps to index 0.
            if (materialByte < 1 || materialByte > absorption.Length) return;

            absorption[materialByte - 1] = value;
        }

        internal int NextGeneration() {
            // Post-increment through the property: it returns the old value while the setter
            // raises GenerationChanged with the new one, so starting at 0 it returns 0 and the
            // event reports 1.
            return this.Generation++;
        }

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
                // The event is raised on every assignment, including the reset to 0, even when the
                // value does not change.
                this._generation = value;
                this.OnGenerationChanged(this._generation);
            }
        }

        public event GenerationChangedEventHandler GenerationChanged;

        /// <summary>
        /// Wipe all calculated values, making the Model fresh, but still configured as before.
        /// </summary>
        internal void Reset()
        {
            // Only the generation and the sound field are cleared; sources, microphones, walls,
            // absorption and recordings keep their contents.
            this.Generation = 0;
            this.TheSoundField.Clear();
        }
    }
}
