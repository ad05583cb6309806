/*
 * Names ten diagnostic counters, ports A and B paired per kind; implicit values 0 to 9 follow
 * declaration order.
 */
namespace SyreLio.EtherCATConfig.Model
{
    public enum DiagnosticsBuffData
    {
        PortA_RxErrors,
        PortB_RxErrors,
        PortA_ForwardedRXError,
        PortB_ForwardedRXError,
        PortA_LostLinks,
        PortB_LostLinks,
        PortA_InvalidFrames,
        PortB_InvalidFrames,
        ECATProcessingUnitError,
        PDIErrorCounter
    }
}
