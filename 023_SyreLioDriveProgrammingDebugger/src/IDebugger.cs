/*
 * Holds the source, image and start-label settings and dispatches commands by DebugCommandID with
 * an argument array.
 */
namespace SyreLio.DriveProgramming.Debugger
{
    public interface IDebugger
    {
        string Source { get; set; }
        string Image { get; set; }
        string StartLabel { get; set; }
        bool IsRunning { get; }
        bool SendDebugCommand(DebugCommandID id, ICallArg[] args);
    }
}
