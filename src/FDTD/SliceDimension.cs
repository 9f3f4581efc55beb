/*
 * Integer-backed choice of X, Y or Z as 0 to 2, plus Undefined as 3.
 */
namespace EldaVan.FDTD
{
    enum SliceDimension : int
    {
        X = 0,
        Y,
        Z,
        Undefined
    }
}
