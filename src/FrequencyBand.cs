/*
 * Four bands numbered 0 to 3, used to index BandCoefficients.
 */
namespace EldaVan
{
    enum FrequencyBand : int
    {
        Band125Hz = 0,
        Band250Hz,
        Band500Hz,
        Band1000Hz
    }
}
