/*
 * Bundles a file path, an output folder, a target model and a silent-mode flag, all settable.
 */
using SyreLio.Target.Model;

namespace SyreLio.Common.Interfaces
{
    public interface IEcamData
    {
        string FilePath { get; set; }
        string OutputFolder { get; set; }
        TargetModel Target { get; set; }
        bool SilentMode { get; set; }
    }
}
