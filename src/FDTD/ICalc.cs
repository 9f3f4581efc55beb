/*
 * Declares a generation-change callback and a contract for timed executable calculations.
 */
namespace EldaVan.FDTD
{
    public delegate void GenerationChangedEventHandler(object sender, int generation);

    interface ICalc
    {
        void Execute();

        float ElapsedTimeInMilliseconds { get; }
    }
}
