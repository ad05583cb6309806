/*
 * Two working modes for PI bulk reads: one buffer or two.
 */
namespace SyreLio.EtherCATDiagnostics.Action
{
    public enum PIBulkReadWorkingMode
    {
        OneBuffer = 0,
        TwoBuffers = 1,
    }
}
