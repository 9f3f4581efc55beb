/*
 * Declares an empty class whose only constructor takes no arguments and does nothing.
 */
using Cudafy;
using Cudafy.Host;
using EldaVan.FDTD;
using EldaVan.Material;
using Extent = EldaVan.Material.Extent;
using Point = EldaVan.Material.Point;

namespace EldaVan.FDTD
{
    class ADelegate {
        public ADelegate() {
            
        }
    }
}
