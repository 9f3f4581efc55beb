/*
 * Simulation settings value holding a single DoMur switch.
 */
namespace EldaVan.FDTD
{
    public struct SimConfig
    {
        public bool DoMur;
    }
}
