/*
 * Holds the current debugger status and raises OnDebuggerStatusChanged only when the new value
 * differs, so assigning the same status again is silent.
 */
using SyreLio.Core.Programs;

namespace SyreLio.DriveProgramming.Model
{
  public class DebugStatusModel
  {
    public event DebuggerStatusChanged OnDebuggerStatusChanged;

    SyreLio.Core.Programs.DebuggerStatuses _status;
    public SyreLio.Core.Programs.DebuggerStatuses DebuggerStatus
    {
      get { return _status; }
      set
      {
        if (_status == value)
          return;
        _status = value;
        if (OnDebuggerStatusChanged != null)
          OnDebuggerStatusChanged(_status);
      }
    }

    public delegate void DebuggerStatusChanged(DebuggerStatuses status);
  }
}
