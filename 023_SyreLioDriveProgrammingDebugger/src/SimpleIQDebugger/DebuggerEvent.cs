/*
 * Declares Prism events for publishing a debugger step, or a changed program's lines and path,
 * through the event aggregator.
 */
using Microsoft.Practices.Prism.Events;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public class ProgramChangedData
    {
        public string[] Lines { get; set; }
        public string path { get; set; }
    }

    public class DebugNotification : CompositePresentationEvent<DebugerStep>
    {
    }

    public class ProgramChangedNotification : CompositePresentationEvent<ProgramChangedData>
    {
    }
}
