/*
 * Wraps a SimpleIQDebugger for one drive project and target. It turns the debugger's callbacks
 * into this model's events, and it sends debug commands for sessions, breakpoints, variables and
 * run-to-cursor. Raw machine status codes are mapped into a DebugStatusModel. That model's change
 * event clears the current line, is re-raised, and removes any pending run-to-cursor breakpoint.
 * StartDebugging sets Target, the project and the debugger's image and start label, which
 * CurrentLine and RemoveAllBreakpoints rely on. StopDebugSession clears Target again. Target
 * property changes and messenger disconnect events can end the session or ask subscribers to
 * detach.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SyreLio.Core.Base.Prism;
using SyreLio.Communication.Base;
using SyreLio.Core.Base;
using SyreLio.Core.Messages;
using SyreLio.DriveProgramming.Debugger;
using SyreLio.DriveProgramming.Debugger.SimpleIQDebugger;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;
using SyreLio.Core.Programs;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.DriveProgramming.Model
{
  public class DebugModel
  {
    private static readonly ILog log = LogManager.GetLogger(typeof(DebugModel));

    public delegate void CurrentLineChanged(string filePath, int line);
    public delegate void ViewVariableReceived(DebuggerVariableWatch dvv);
    public delegate void DebuggerMessageReceived(string message);
    public delegate void AbortRuntimeErrorReceived(DebuggerMachineStatusMessage msg);

    public event CurrentLineChanged OnCurrentFileChanged;
    public event CurrentLineChanged OnCurrentLineChanged;
    public event DebugStatusModel.DebuggerStatusChanged OnDebuggerStatusChanged;
    public event ViewVariableReceived OnViewVariableReceived;
    public event DebuggerMessageReceived OnDebuggerMessageReceived;
    public event AbortRuntimeErrorReceived OnAbortRuntimeErrorReceived;
    public event EventHandler OnDetachRequired;

    private SyreLio.DriveProgramming.Debugger.SimpleIQDebugger.SimpleIQDebugger _debugger;
    private int _currentLine;
    private string _currentFilePath;
    private DebugStatusModel _debugStatus;
    private DriveProjectModel _projectModel;
    private TargetModel _target;

    /// <summary>
    /// Line of the temporary breakpoint set by RunToCursor, or -1 when none is pending.
    /// RemoveAllBreakpoints resets it, and so does the status handler once execution stops or
    /// errors.
    /// </summary>
    private int _runToCursorLine = -1;

    public DebugModel()
    {
      _currentLine = -1;
      _currentFilePath = string.Empty;
      _debugStatus = new DebugStatusModel();
      // The status handler is attached before the debugger is created, so status changes caused by
      // the debugger's callbacks are always seen.
      _debugStatus.OnDebuggerStatusChanged += _debugStatus_OnDebuggerStatusChanged;
      Debugger = new SyreLio.DriveProgramming.Debugger.SimpleIQDebugger.SimpleIQDebugger();

      // ThreadOption.UIThread delivers disconnect events on the UI thread, so OnDetachRequired
      // subscribers can touch UI state directly.
      Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(target_CommunicationEvent, ThreadOption.UIThread);
    }

    public SyreLio.DriveProgramming.Debugger.SimpleIQDebugger.SimpleIQDebugger Debugger
    {
      get { return _debugger; }
      // Handlers are removed from the old instance first, so a replaced debugger no longer raises
      // into this model. After a null assignment, only IsRunning, DebuggerStatus and
      // StartDebugging check for it, and the other command methods need a debugger set.
      set
      {
        if (_debugger != null)
        {
          _debugger.OnVariableViewAccepted -= _debugger_OnVariableViewAccepted;
          _debugger.OnMashineStatusChanged -= _debugger_OnMashineStatusChanged;
          _debugger.OnLastMessageChange -= _debugger_OnLastMessageChange;
          _debugger.OnBreakLineChanged -= _debugger_OnBreakLineChanged;
          _debugger.OnAbortRuntimeErrorReceived -= _debugger_OnAbortRuntimeErrorReceived;
        }
        _debugger = value;
        if (_debugger == null)
          return;
        _debugger.OnVariableViewAccepted += _debugger_OnVariableViewAccepted;
        _debugger.OnMashineStatusChanged += _debugger_OnMashineStatusChanged;
        _debugger.OnLastMessageChange += _debugger_OnLastMessageChange;
        _debugger.OnBreakLineChanged += _debugger_OnBreakLineChanged;
        _debugger.OnAbortRuntimeErrorReceived += _debugger_OnAbortRuntimeErrorReceived;
      }
    }

    public DriveProjectModel ProjectModel
    {
      get { return _projectModel; }
    }

    public bool IsRunning()
    {
      if (Debugger == null)
        return false;
      return Debugger.IsRunning;
    }

    public int CurrentLine
    {
      get { return _currentLine; }
      // Raises OnCurrentLineChanged on every assignment, even with an unchanged value, and reads
      // _projectModel.ActiveProgramPath. That field is only assigned by StartDebugging.
      set
      {
        _currentLine = value;
        if (OnCurrentLineChanged != null)
          OnCurrentLineChanged(_projectModel.ActiveProgramPath, _currentLine);
      }
    }

    public DebuggerStatuses DebuggerStatus
    {
      // Reports NotRunning when there is no status model. Assignments go through DebugStatusModel,
      // which raises only on a real change.
      get
      {
        if (_debugStatus != null)
          return _debugStatus.DebuggerStatus;
        return DebuggerStatuses.NotRunning;
      }
      set
      {
        if (_debugStatus != null)
          _debugStatus.DebuggerStatus = value;
      }
    }

    /// <summary>
    /// Stamps the active program path onto the message before re-raising it, so subscribers can
    /// tell which file the runtime error belongs to.
    /// </summary>
    void _debugger_OnAbortRuntimeErrorReceived(DebuggerMachineStatusMessage msg)
    {
      if (ProjectModel != null)
        msg.Path = ProjectModel.ActiveProgramPath;
      if (OnAbortRuntimeErrorReceived != null)
        OnAbortRuntimeErrorReceived(msg);
    }

    void _debugger_OnBreakLineChanged(int line)
    {
      if (line == Debugger.RunToCursor && line > 0 && Debugger.Communication != null)
      {
        Debugger.SendDebugCommand(
          DebugCommandID.REM_BREAKPOINT_COMMAND,
          new ICallArg[] {
        new CallArg() { ArgValue = line - 1, TypeofArg = typeof(int) }
      });
        Debugger.RunToCursor = -1;
      }
      CurrentLine = line;
    }

    void _debugger_OnLastMessageChange(object sender, string message)
    {
      if (OnDebuggerMessageReceived != null)
        OnDebuggerMessageReceived(message);
    }

    void _debugger_OnMashineStatusChanged(ushort mashineStatus)
    {
      // Busy, DownStopped, Unsupported and any unlisted code leave the status unchanged.
      switch (mashineStatus)
      {
        case (ushort)MachineStatus.Error:
          DebuggerStatus = DebuggerStatuses.Error;
          break;
        case (ushort)MachineStatus.Occupied:
          DebuggerStatus = DebuggerStatuses.Running;
          break;
        case (ushort)MachineStatus.Free:
          DebuggerStatus = DebuggerStatuses.OutOfProgram;
          break;
        case (ushort)MachineStatus.SE:
          DebuggerStatus = DebuggerStatuses.Stepover;
          break;
        case (ushort)MachineStatus.ErrorInFile:
          DebuggerStatus = DebuggerStatuses.StoppedInError;
          break;
        case (ushort)MachineStatus.Undefined:
          DebuggerStatus = DebuggerStatuses.NotRunning;
          break;
        case (ushort)MachineStatus.Busy:
        case (ushort)MachineStatus.DownStopped:
        case (ushort)MachineStatus.Unsupported:
          break;
      }
    }

    void _debugger_OnVariableViewAccepted(DebuggerVariableWatch dvv)
    {
      if (OnViewVariableReceived != null)
        OnViewVariableReceived(dvv);
    }

    void _debugStatus_OnDebuggerStatusChanged(DebuggerStatuses status)
    {
      // The line marker is cleared before subscribers hear the new status, so their handlers
      // already see CurrentLine at -1.
      if (status == DebuggerStatuses.NotRunning || status == DebuggerStatuses.OutOfProgram)
      {
        CurrentLine = -1;
      }
          
      if (OnDebuggerStatusChanged != null && _debugStatus != null)
        OnDebuggerStatusChanged(_debugStatus.DebuggerStatus);

      // A pending run-to-cursor breakpoint is removed once execution halts in Stopped or Error. It
      // is removed with the same value RunToCursor added, so no offset is applied here.
      if (_runToCursorLine != -1)
      {
        if (status == DebuggerStatuses.Stopped || status == DebuggerStatuses.Error)
        {
          RemoveBreakpoint(_runToCursorLine);
          _runToCursorLine = -1;
        }
      }
    }

    public TargetModel Target
    {
      get { return _target; }
      // Moves the PropertyChanged subscription to the new target. The debugger only receives a
      // SingleAxisTargetModel; any other target type, or null, reaches it as null.
      private set
      {
        if (_target != null)
          _target.PropertyChanged -= _target_PropertyChanged;
        _target = value;
        if (Debugger != null)
          Debugger.TargetModel = _target as SingleAxisTargetModel;
        if (_target != null)
          _target.PropertyChanged += _target_PropertyChanged;
      }
    }

    public SingleAxisTargetModel SingleAxisTarget
    {
      get { return Target as SingleAxisTargetModel; }
    }

    void _target_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      SingleAxisTargetModel task = sender as SingleAxisTargetModel;
      if (task == null)
        return;
      switch (e.PropertyName)
      {
        case "ProgramStatus":
          // If the drive reports it stopped on error or went idle while the debugger still
          // believes it is inside a program, the whole session is stopped. StopDebugSession sends
          // the remove-all and stop commands and clears Target.
          ProgramStatus programStatus = (ProgramStatus)task.ProgramStatus;
          if (programStatus == ProgramStatus.ProgramStoppedOnError || programStatus == ProgramStatus.ProgramIdle)
          {
            if (DebuggerStatus != DebuggerStatuses.OutOfProgram && DebuggerStatus != DebuggerStatuses.NotRunning)
              StopDebugSession();
          }
          break;
      }
    }


    private void target_CommunicationEvent(CommunicationEventData data)
    {
      // Only a disconnect of this model's own target while the debugger runs raises
      // OnDetachRequired. Other targets and event types are ignored.
      if (data.TargetModel != null && data.TargetModel == Target)
        if (data.CommunicationEventType == CommunicationEventType.Disconnect &&
            IsRunning())
          if (OnDetachRequired != null)
            OnDetachRequired(this, EventArgs.Empty);
    }

    #region Session-Logic

    public bool StartDebugging(TargetModel target, DriveProjectModel projectModel)
    {
      bool res = true;
      // Target and project are assigned even if the entry-point check below fails.
      Target = target;
      _projectModel = projectModel;

      if (Debugger != null)
      {
        // The image path is recomputed only when none is set or the debugger is stopped, so a
        // running image is not swapped. With no debugger the method returns true.
        if (String.IsNullOrEmpty(Debugger.Image) || !Debugger.IsRunning)
          Debugger.Image = DriveProgrammingUtils.GetImagePath(projectModel, Target);
        var possibleEntryPoints = DriveProgrammingUtils.GetPossibleEntrtPoints(projectModel);
        // The project's entry point must be one of the possible entry points; otherwise an error
        // message is shown and false is returned.
        if (possibleEntryPoints.Contains(_projectModel.EntryPoint))
          Debugger.StartLabel = _projectModel.EntryPoint;
        else
        {
          ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "notValidEntryPoint");
          res = false;
        }
      }
      return res;
    }

    public bool StartDebugSession(TargetModel target, DriveProjectModel dpm)
    {
      if (StartDebugging(target, dpm))
      {
        // Device breakpoints are cleared before the project's own breakpoints are re-sent, so
        // nothing left over from an earlier session survives.
        RemoveAllBreakpoints();

        // Set any file breakpoints currently defined.
        if (dpm != null && dpm.Breakpoints != null)
        {
          foreach (Breakpoint bp in dpm.Breakpoints)
            AddBreakpoint(bp.Line - 1);
        }

        return Debugger.SendDebugCommand(DebugCommandID.START_DEBUG_SESSION, new[] 
        { 
          new CallArg() 
          { 
            TypeofArg = typeof(string), 
            ArgValue = dpm.EntryPoint 
          } 
        });
      }
      return false;
    }

    /// <summary>
    /// With send set to false, only Target is detached and nothing is sent to the debugger.
    /// </summary>
    public bool StopDebugSession(bool send = true)
    {
      bool res = true;
      if (send)
      {
        RemoveAllBreakpoints();

        res = Debugger.SendDebugCommand(DebugCommandID.STOP_DEBUG_SESSION, null);
      }
      // Clearing Target unsubscribes from its PropertyChanged and gives the debugger a null target
      // model.
      Target = null;
      return res;
    }

    #endregion

    #region _debugger-interface

    public bool AddBreakpoint(int line)
    {
      var args = new ICallArg[] {
        new CallArg() { ArgValue = line, TypeofArg = typeof(int) } };
      return Debugger.SendDebugCommand(DebugCommandID.ADD_BREAKPOINT_COMMAND, args);
    }

    public bool RemoveBreakpoint(int line)
    {
      var args = new ICallArg[] {
        new CallArg() { ArgValue = line, TypeofArg = typeof(int) } };
      return Debugger.SendDebugCommand(DebugCommandID.REM_BREAKPOINT_COMMAND, args);
    }

    /// <summary>
    /// Sends a raw command straight to the target, built by DebugHelper, rather than through the
    /// debugger, with 500 as the timeout argument. An explicit target wins over the current
    /// SingleAxisTarget. The pending run-to-cursor line is forgotten first, even when there is no
    /// target and false is returned.
    /// </summary>
    public bool RemoveAllBreakpoints(SingleAxisTargetModel target = null)
    {
      _runToCursorLine = -1;
      SingleAxisTargetModel task = null;
      if (target != null)
        task = target;
      else
        task = SingleAxisTarget;

      if (task != null)
      {
        string resStr = "";
        string chStr = "";
        string cmd = "";
        cmd = DebugHelper.BuildCommand(DebugCommandID.REM_ALL_BREAKPOINTS, null);
        bool resSendingCommend = task.SendCommandCheckErr(cmd, out resStr, out chStr, 500);
        return resSendingCommend;
      }
      return false;
    }

    public bool ViewVariable(string variableName, bool showHex)
    {
      // The name and the hex-display flag go as two typed arguments; WatchVariable and
      // RemoveWatchVariable build the same pair.
      var args = new ICallArg[]
			{
				new CallArg() { ArgValue = variableName, TypeofArg = typeof(string) },
				new CallArg() { ArgValue = showHex, TypeofArg = typeof(bool) }
			};

      return Debugger.SendDebugCommand(DebugCommandID.VIEW_VARIABLE, args);
    }

    public bool WatchVariable(string variableName, bool showHex)
    {
      var args = new ICallArg[]
			{
				new CallArg() { ArgValue = variableName, TypeofArg = typeof(string) },
				new CallArg() { ArgValue = showHex, TypeofArg = typeof(bool) }
			};

      return _debugger.SendDebugCommand(DebugCommandID.WATCH_VARIABLE, args);
    }

    public bool RemoveWatchVariable(string variableName, bool showHex)
    {
      var args = new ICallArg[] {
        new CallArg() { ArgValue = variableName, TypeofArg = typeof(string) },
        new CallArg() { ArgValue = showHex, TypeofArg = typeof(bool) } };
      return Debugger.SendDebugCommand(DebugCommandID.REM_WATCH_VARIABLE, args);
    }

    public bool GetStack()
    {
      // GetStack and GetErrorStatus pass straight through to the debugger and return its result.
      return Debugger.AcceptStack();
    }

    public bool GetErrorStatus()
    {
      return Debugger.AcceptErrorStatus();
    }

    /// <summary>
    /// The cursor line is shifted by one and resolved to the next valid breakpoint position in the
    /// image; if none exists, false is returned. When halted, a temporary breakpoint is set and GO
    /// is sent. When no program is active, a session is started and the temporary breakpoint is
    /// set. While Running, true is returned with nothing sent, and any other status returns false.
    /// </summary>
    public bool RunToCursor(int line, TargetModel target, DriveProjectModel project)
    {
      int validLine = -1;
      uint translation = 0;

      switch (DebuggerStatus)
      {
        case DebuggerStatuses.Error:
        case DebuggerStatuses.Stopped:
        case DebuggerStatuses.Paused:
          if (!Debugger.ImgGetNextValidBP(line - 1, ref validLine, ref translation))
            return false;
          _runToCursorLine = validLine;
          AddBreakpoint(validLine);
          Debugger.SendDebugCommand(DebugCommandID.GO_COMMAND, null);
          break;
        case DebuggerStatuses.NotRunning:
        case DebuggerStatuses.OutOfProgram:
          if (!Debugger.ImgGetNextValidBP(line - 1, ref validLine, ref translation))
            return false;
          StartDebugSession(target, project);
          // This must come after StartDebugSession, because that calls RemoveAllBreakpoints, which
          // resets _runToCursorLine and clears the device breakpoints.
          _runToCursorLine = validLine;
          AddBreakpoint(validLine);
          break;
        case DebuggerStatuses.Running:
          break;
        default:
          return false;
      }
      return true;
    }

    #endregion
  }
}
