/*
 * Keeps a host grid of per-cell material values and a byte grid of adjacent-surface flags, each
 * paired with a GPU buffer that the constructor allocates. Writing a cell through the indexer
 * stores the material, sets or clears one flag bit on each in-range neighbour, and marks both
 * device copies stale. The DevMaterialData and DevAdjacentSurfaces getters copy a host array to
 * the device only when it is stale. Kernels therefore see edits only if the device arrays are
 * fetched through those getters after editing. Dispose and the finalizer release the device
 * buffers.
 */
using System;
using Cudafy;
using Cudafy.Host;
using EldaVan.FDTD;
using EldaVan.Material;
using Point = EldaVan.Material.Point;

namespace EldaVan.FDTD
{
    /// <summary>
    /// The 1-bit least significant bit of the adjacent-surface byte is used for surface interrogation.
    /// </summary>
    class Wall<T> : IDisposable {

        #region Member variables

        private readonly GPGPU _gpu;
        /// <summary>
        /// Host-side material per cell, indexed [x, y, z] over the extent; it starts zero-filled,
        /// which is air.
        /// </summary>
        private readonly T[,,] _materialData;
        /// <summary>
        /// Cells whose value Equals this are air; the constructor accepts only zero.
        /// </summary>
        private T _airValue;

        private readonly T[,,] _devMaterialData; // CUDA data

        /// <summary>
        /// One bitmask per cell; each bit is written by exactly one neighbour, e.g. Right on cell
        /// x+1 only by cell x.
        /// </summary>
        private byte[,,] _adjacentSurfaces;
        private byte[,,] _devAdjacentSurfaces;

        // inner status variables. note: these are for our own purposes
        private bool _isInvalidatedDevMaterialData = false;
        /// <summary>
        /// True after a host edit that has not yet been copied to the device.
        /// </summary>
        private bool _isInvalidatedDevAdjacentSurfaces = false;
        
        #endregion

        #region Deal with materials

        /// <summary>
        /// Sets the new value for a point in the matrix, without affecting the corresponding CUDA kernel array. To update the CUDA array, use UpdateDevMaterial(). Recalculates the
        /// adjacent surface flags.
        /// </summary>
        internal T this[int x, int y, int z] {
            // Stores the value, then updates the neighbours' flags; the cell's own flag byte is
            // left unchanged, since it depends only on its neighbours.
            set {
                _materialData[x, y, z] = value;


            InvalidateDevMaterialData();

            RecalculateAndSetAdjacentSurfacesForNewMaterialAtPoint(x,y,z,value);
            InvalidateDevAdjacentSurfaces();
            }
        }
        internal int Length {
            get { return _materialData.Length; }
        }

        /// <summary>
        /// Uses Equals, so it works for any T without needing an equality operator.
        /// </summary>
        private bool IsAir(T value) {
            return value.Equals(_airValue);
        }
        /// <summary>
        /// Because each flag bit has a single source neighbour, clearing it when that neighbour
        /// becomes air cannot erase a flag set by another cell. Example on a 4x4x4 grid: making
        /// (0,0,0) solid sets Right on (1,0,0), Top on (0,1,0) and PlusZ on (0,0,1). The three
        /// lower-side updates are skipped because their coordinates would be negative.
        /// </summary>
        private void RecalculateAndSetAdjacentSurfacesForNewMaterialAtPoint(int x, int y, int z, T value) {
            if (IsAir(value)) { // is air
                if (x < _kindExtent.X -1 ) {
                    _adjacentSurfaces[x + 1, y, z] &= unchecked((byte) (~(byte) AdjacentSurfaceMasks.Right));
                }
                if (y < _kindExtent.Y - 1) {
                    _adjacentSurfaces[x, y + 1, z] &= unchecked((byte)(~(byte)AdjacentSurfaceMasks.Top));
                }
                if (z < _kindExtent.Z - 1) {
                    _adjacentSurfaces[x, y, z + 1] &= unchecked((byte)(~(byte)AdjacentSurfaceMasks.PlusZ));
                }
                if (x > 0) {
                    _adjacentSurfaces[x - 1, y, z] &= unchecked((byte)(~(byte)AdjacentSurfaceMasks.Left));
                }
                if (y > 0) {
                    _adjacentSurfaces[x, y - 1, z] &= unchecked((byte)(~(byte)AdjacentSurfaceMasks.Bottom));
                }
                if (z > 0) {
                    _adjacentSurfaces[x, y, z - 1] &= unchecked((byte)(~(byte)AdjacentSurfaceMasks.MinusZ));
                }
            } else { // not air
                if (x < _kindExtent.X - 1) {
                    _adjacentSurfaces[x + 1, y, z] |= (byte)AdjacentSurfaceMasks.Right;
                }
                if (y < _kindExtent.Y - 1) {
                    _adjacentSurfaces[x, y + 1, z] |= (byte)AdjacentSurfaceMasks.Top;
                }
                if (z < _kindExtent.Z - 1) {
                    _adjacentSurfaces[x, y, z + 1] |= (byte)AdjacentSurfaceMasks.PlusZ;
                }
                if (x > 0) {
                    _adjacentSurfaces[x - 1, y, z] |= (byte)AdjacentSurfaceMasks.Left;
                }
                if (y > 0) {
                    _adjacentSurfaces[x, y - 1, z] |= (byte)AdjacentSurfaceMasks.Bottom;
                }
                if (z > 0) {
                    _adjacentSurfaces[x, y, z - 1] |= (byte)AdjacentSurfaceMasks.MinusZ;
                }
            }
        }
        #endregion

        #region Public interface

        /// <summary>
        /// Grid size, used for allocation and for the neighbour bounds checks.
        /// </summary>
        private KindExtent _kindExtent;

        /// <summary>
        /// Returns the CUDAFy device equivalent data. After materials are
        /// set in code, it will automatically update the device data.
        /// </summary>
        internal T[,,] DevMaterialData {
            // Copies the whole host array to the device if any cell was set since the last copy,
            // then returns the device buffer.
            get {
                if (DevMaterialDataNeedsUpdate) {
                    UpdateDevMaterial();
                }
                return _devMaterialData;
            }
        }

        /// <summary>
        /// Returns the host array itself; writing into it directly does not mark the device copy
        /// stale.
        /// </summary>
        internal byte[,,] AdjacentSurfaces {
            get { return _adjacentSurfaces; }
        }
        
        /// <summary>
        /// Returns the CUDAFy device equivalent data. After adjacent surfaces change in code,
        /// it will automatically update the device data.
        /// </summary>
        internal byte[,,] DevAdjacentSurfaces {
            get {
                if (DevAdjacentSurfacesNeedsUpdate) {
                    UpdateDevAdjacentSurfaces();
                }
                return _devAdjacentSurfaces;
            }
        }

        #endregion

        #region Constructor & Destructor

        public Wall(KindExtent kindExtent, GPGPU gpu, T airValue ) {
            // Boxed Equals also compares types, so this passes only when T is byte and the value
            // is 0. Zero-filled arrays then start as all air with no adjacency flags set.
            if (!(airValue.Equals( (byte)0 ))) throw new NotImplementedException(
                "The current implementation does not support the air value being anything else than 0, as it uses default array initialization."
                );
            
            _gpu = gpu;
            _airValue = airValue;
            _kindExtent = kindExtent;
            // for assigning materials to cells:
            Allocate(_gpu, out _materialData, out _devMaterialData, _kindExtent);
            
            // these two for quickly getting adjacency:
            Allocate(_gpu, out _adjacentSurfaces, out _devAdjacentSurfaces, _kindExtent); 

            DevMaterialDataUpdated();
        }
        private void FreeGPUMemory(){
            if (_gpu.IsOnGPU(_devMaterialData)) _gpu.Free(_devMaterialData);
            if (_gpu.IsOnGPU(_devAdjacentSurfaces)) _gpu.Free(_devAdjacentSurfaces);
        }
        /// <summary>
        /// Runs the same release as Dispose when the object is collected.
        /// </summary>
        ~Wall() {
            Dispose();
        }
        #endregion

        #region IDisposable implementation

        #region IDisposable Members

        public void Dispose() {
            FreeGPUMemory();
        }

        #endregion

        #endregion

        #region Helper methods

        /// <summary>
        /// Creates a zero-filled host array sized by the extent, and a device array of the same
        /// shape from it.
        /// </summary>
        private static void Allocate<TU>(GPGPU gpu, out TU[,,] data, out TU[,,] devData, KindExtent kindExtent){
            data = new TU[kindExtent.X, kindExtent.Y, kindExtent.Z];
            devData = gpu.Allocate( data );
        }
        private void UpdateDevMaterial() {
            // Throws if the GPU does not report the device buffer as allocated.
            if (!_gpu.IsOnGPU(_devMaterialData)) throw new Exception("Data was not on GPU O__O.");
            _gpu.CopyToDevice( _materialData, _devMaterialData);
            // The flag is cleared only after the copy returns, so a failed copy leaves the data
            // marked stale.
            DevMaterialDataUpdated();
        }
        private void UpdateDevAdjacentSurfaces() {
            if (!_gpu.IsOnGPU(_devAdjacentSurfaces)) throw new Exception("Data was not on GPU O__O.");
            _gpu.CopyToDevice(_adjacentSurfaces, _devAdjacentSurfaces);
            DevAdjacentSurfacesUpdated();
        }
        #endregion

        #region Setters and getters
        
        private void DevMaterialDataUpdated() {
            _isInvalidatedDevMaterialData = false;
        }
        private void InvalidateDevMaterialData() {
            _isInvalidatedDevMaterialData = true;
        }
        private bool DevMaterialDataNeedsUpdate{
            get { return _isInvalidatedDevMaterialData;}
        }
        
        
        private void DevAdjacentSurfacesUpdated() {
            _isInvalidatedDevAdjacentSurfaces = false;
        }
        private void InvalidateDevAdjacentSurfaces() {
            _isInvalidatedDevAdjacentSurfaces = true;
        }
        private bool DevAdjacentSurfacesNeedsUpdate{
            get { return _isInvalidatedDevAdjacentSurfaces;}
        }
        
        #endregion
    }
}
