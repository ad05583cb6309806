using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Common.Logging;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Messages;
using SyreLio.Core.Programs;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    /// <summary>
    /// Debugs the user program of one SimplIQ drive through its target's link. While a session
    /// is open the drive's machine status is polled; a halt reads the program status and stack,
    /// maps the program counter to a source line through the image's debug tables and refreshes
    /// the watch list. Events are raised on the thread that created the debugger.
    /// Lines: commands take zero-based lines, the break line and RunToCursor are one-based.
    /// </summary>
    public class SimpleIQDebugger : BaseDebugger
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SimpleIQDebugger));

        /// <summary>
        /// The command instances are shared by all debuggers, so each use is serialised.
        /// </summary>
        private static readonly object _sync = new object();

        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly System.Timers.Timer _pollTimer = new System.Timers.Timer(500) { AutoReset = false };
        private SimpleIQImageParser _parser;
        private volatile bool _running;
        /// <summary>
        /// Last machine status seen; null makes the next poll report whatever it reads.
        /// </summary>
        private ushort? _lastStatus;
        private PROGRAM_STATUS _programStatus;
        private List<STACK_ENTRY> _stack;
        private List<WatchPair> _watchList = new List<WatchPair>();

        public event Action<DebuggerVariableWatch> OnVariableViewAccepted;
        public event Action<ushort> OnMashineStatusChanged;
        public event Action<object, string> OnLastMessageChange;
        public event Action<int> OnBreakLineChanged;
        public event Action<DebuggerMachineStatusMessage> OnAbortRuntimeErrorReceived;

        static SimpleIQDebugger()
        {
            _cmdArray = new Dictionary<DebugCommandID, IDebugCommand>();
            foreach (IDebugCommand cmd in new IDebugCommand[] {
                new StartDebugSessionCommand(), new StopDebugSessionCommand(), new StepOverCommand(),
                new StepInCommand(), new StepOutCommand(), new GoCommand(), new BreakDebugCommand(),
                new AddBreakPointCommand(), new RemBreakPointCommand(), new RemAllBreakPointsCommand(),
                new ViewVariableCommand(), new AddWathVariableCommand(), new RemWathVariableCommand(),
                new RunToCursorCommand(), new AttachToProccessCommand(), new DettachFromProccessCommand(),
                new ExecuteCommand(), new SetWatchVarValCommand() })
            {
                _cmdArray.Add(cmd.ID, cmd);
            }
        }

        public SimpleIQDebugger()
        {
            _internalcmdArray = new Dictionary<InternalDebugCommandID, IDebugCommand>();
            _internalcmdArray.Add(InternalDebugCommandID.MASHINE_STATUS, new MachineStatusCommand());
            _internalcmdArray.Add(InternalDebugCommandID.PROG_STATUS, new ProgramStatusCommand());
            _internalcmdArray.Add(InternalDebugCommandID.GET_STACK_COMMAND, new GetStackCommand());
            _internalcmdArray.Add(InternalDebugCommandID.ERROR_STATUS, new ErrorStatusCommand());
            _pollTimer.Elapsed += (s, e) => Poll();
            BreakLine = -1;
            RunToCursor = -1;
        }

        #region Properties

        public override bool IsRunning
        {
            get { return _running; }
        }

        /// <summary>
        /// One-based line where the program is halted, or -1.
        /// </summary>
        public int BreakLine { get; private set; }

        /// <summary>
        /// One-based line of the pending run-to-cursor breakpoint, or -1; its owner clears it.
        /// </summary>
        public int RunToCursor { get; set; }

        public bool CanGetVariableValue
        {
            get { return _running && Communication != null; }
        }

        #endregion

        protected override bool InitParser(string image)
        {
            SimpleIQImageParser parser = new SimpleIQImageParser() { ImageFile = image };
            _parser = (!string.IsNullOrEmpty(image) && parser.Init()) ? parser : null;
            return _parser != null;
        }

        public bool ImgGetNextValidBP(int line, ref int validLine, ref uint address)
        {
            return _parser != null && _parser.ImgGetNextValidBP(line, ref validLine, ref address);
        }

        #region Commands

        /// <summary>
        /// Besides the drive command: breakpoint and run-to-cursor commands given only a line get
        /// the line's code address from the image; the session commands open or close the
        /// session; the watch commands keep the watch list, which the drive knows nothing of.
        /// </summary>
        public override bool SendDebugCommand(DebugCommandID id, ICallArg[] args)
        {
            switch (id)
            {
                case DebugCommandID.ADD_BREAKPOINT_COMMAND:
                case DebugCommandID.REM_BREAKPOINT_COMMAND:
                case DebugCommandID.RUN_TO_CURSOR_COMMAND:
                    if (args != null && args.Length == 1)
                    {
                        int line = -1;
                        uint address = 0;
                        if (!ImgGetNextValidBP(args[0].IntValue, ref line, ref address))
                        {
                            Notify(id == DebugCommandID.RUN_TO_CURSOR_COMMAND ? Properties.Resources.Unable_to_run_to_the_line : Properties.Resources.Breakpoint_could_not_be_set_to_the_line);
                            return false;
                        }
                        args = new ICallArg[] { new CallArg() { TypeofArg = typeof(int), ArgValue = line }, new CallArg() { TypeofArg = typeof(uint), ArgValue = address } };
                    }
                    if (id == DebugCommandID.RUN_TO_CURSOR_COMMAND && args != null && args.Length > 0)
                    {
                        RunToCursor = args[0].IntValue + 1;
                        _lastStatus = null;
                    }
                    break;
                case DebugCommandID.START_DEBUG_SESSION:
                    if (args == null || args.Length == 0)
                        args = new ICallArg[] { new CallArg() { TypeofArg = typeof(string), ArgValue = StartLabel } };
                    if (_parser == null || !_parser.HasDebugInformation)
                        Notify(Properties.Resources.Debug_Information_no_presented_in_current_image__If);
                    if (!Send(id, args))
                        return false;
                    BeginSession(Properties.Resources.Program_Start, DebugerStep.DebuggerStarted);
                    return true;
                case DebugCommandID.ATTACH_TO_PROCCESS:
                    if (!Send(id, args))
                        return false;
                    BeginSession(Properties.Resources.Attach_Succession, DebugerStep.AttachToProcess);
                    return true;
                case DebugCommandID.STOP_DEBUG_SESSION:
                case DebugCommandID.DETACH_FROM_PROCCESS:
                    // The session ends even when the drive refuses, so the caller can start anew.
                    bool res = Send(id, args);
                    EndSession(id == DebugCommandID.STOP_DEBUG_SESSION ? DebugerStep.DebuggerStoped : DebugerStep.DetachFromProcess);
                    if (id == DebugCommandID.DETACH_FROM_PROCCESS)
                        Notify(Properties.Resources.Detach_Succession);
                    return res;
                case DebugCommandID.GO_COMMAND:
                case DebugCommandID.STEP_IN_COMMAND:
                case DebugCommandID.STEP_OUT_COMMAND:
                case DebugCommandID.STEP_OVER_COMMAND:
                case DebugCommandID.BREAK_COMMAND:
                    // A quick step halts again before the next poll, so that poll reports the
                    // status as new and the new line is read.
                    _lastStatus = null;
                    break;
                case DebugCommandID.VIEW_VARIABLE:
                    return ViewVariable(args);
                case DebugCommandID.WATCH_VARIABLE:
                case DebugCommandID.REM_WATCH_VARIABLE:
                    if (args == null || args.Length == 0)
                        return false;
                    string name = args[0].StringValue;
                    List<WatchPair> list = _watchList.Where(w => w.VariableName != name).ToList();
                    if (id == DebugCommandID.WATCH_VARIABLE)
                        list.Add(new WatchPair() { VariableName = name, ShowHex = args.Length > 1 && args[1].ArgValue is bool && (bool)args[1].ArgValue });
                    _watchList = list;
                    RefreshWatchList();
                    return true;
                case DebugCommandID.UPDATE_WATCH_LIST:
                    IEnumerable<WatchPair> pairs = args != null && args.Length > 0 ? args[0].ArgValue as IEnumerable<WatchPair> : null;
                    _watchList = pairs == null ? new List<WatchPair>() : pairs.Where(w => w != null).ToList();
                    RefreshWatchList();
                    return true;
                case DebugCommandID.SET_WATCH_VARIABLE_VALUE:
                    if (!Send(id, args))
                        return false;
                    RefreshWatchList();
                    return true;
            }
            return Send(id, args);
        }

        private bool Send(DebugCommandID id, ICallArg[] args)
        {
            lock (_sync)
            {
                return base.SendDebugCommand(id, args);
            }
        }

        private IReturnValue SendInternal(InternalDebugCommandID id, params ICallArg[] args)
        {
            lock (_sync)
            {
                if (!SendDebugCommand(id, args))
                    return null;
                return GetDebugCommand(id).Result;
            }
        }

        #endregion

        #region Session

        private void BeginSession(string message, DebugerStep step)
        {
            _lastStatus = null;
            _running = true;
            Notify(message);
            Publish(step);
            _pollTimer.Start();
        }

        private void EndSession(DebugerStep step)
        {
            _running = false;
            _pollTimer.Stop();
            _lastStatus = null;
            _programStatus = null;
            _stack = null;
            RunToCursor = -1;
            SetBreakLine(-1);
            Raise(() => { if (OnMashineStatusChanged != null) OnMashineStatusChanged((ushort)MachineStatus.Undefined); });
            Publish(step);
        }

        private void Poll()
        {
            try
            {
                if (!_running || Communication == null)
                    return;
                IReturnValue res = SendInternal(InternalDebugCommandID.MASHINE_STATUS);
                if (res == null || !_running)
                    return;
                ushort status = (ushort)res.RetValue;
                if (_lastStatus == status)
                    return;
                _lastStatus = status;
                Raise(() => { if (OnMashineStatusChanged != null) OnMashineStatusChanged(status); });
                OnStatusChanged((MachineStatus)status);
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
            finally
            {
                if (_running)
                    _pollTimer.Start();
            }
        }

        private void OnStatusChanged(MachineStatus status)
        {
            switch (status)
            {
                case MachineStatus.Occupied:
                    SetBreakLine(-1);
                    Publish(DebugerStep.Running);
                    break;
                case MachineStatus.SE:
                    AcceptStack();
                    int line = _programStatus == null ? -1 : ToBreakLine(_programStatus.ProgramCounter);
                    SetBreakLine(line);
                    Notify(line > 0 ? Properties.Resources.Break_on_line_ + line : Properties.Resources.Program_Halted);
                    RefreshWatchList();
                    Publish(DebugerStep.ProgramHalted);
                    break;
                case MachineStatus.Error:
                case MachineStatus.ErrorInFile:
                    AcceptStack();
                    AcceptErrorStatus();
                    Notify(Properties.Resources.Program_Aborted);
                    RefreshWatchList();
                    Publish(DebugerStep.AbortedOrFault);
                    break;
                case MachineStatus.Free:
                    SetBreakLine(-1);
                    Notify(Properties.Resources.Program_Exited);
                    Publish(DebugerStep.DebuggingProgramStoped);
                    break;
                case MachineStatus.Undefined:
                    Notify(Properties.Resources.Virtual_Machine_do_not_exist);
                    Publish(DebugerStep.NotExist);
                    break;
            }
        }

        /// <summary>
        /// One-based source line of a code address, or -1 without debug information.
        /// </summary>
        private int ToBreakLine(uint address)
        {
            int line = _parser == null ? -1 : _parser.ImgGetActualLine(address);
            return line < 0 ? -1 : line + 1;
        }

        private void SetBreakLine(int line)
        {
            BreakLine = line;
            Raise(() => { if (OnBreakLineChanged != null) OnBreakLineChanged(line); });
        }

        /// <summary>
        /// Reads the status of the program (thread 0) and its stack up to the stack pointer.
        /// </summary>
        public bool AcceptStack()
        {
            IReturnValue res = SendInternal(InternalDebugCommandID.PROG_STATUS, new CallArg() { TypeofArg = typeof(int), ArgValue = 0 });
            PROGRAM_STATUS ps = new PROGRAM_STATUS();
            if (res == null || !ps.LoadFromString((string)res.RetValue))
            {
                Notify(Properties.Resources.Invalid_program_status.Replace("%s", res == null ? string.Empty : (string)res.RetValue));
                return false;
            }
            _programStatus = ps;
            _stack = new List<STACK_ENTRY>();
            if (ps.StackPointer == 0)
                return true;
            res = SendInternal(InternalDebugCommandID.GET_STACK_COMMAND, new CallArg() { TypeofArg = typeof(PROGRAM_STATUS), ArgValue = ps });
            if (res == null)
            {
                Notify(Properties.Resources.Stack_may_be_corrupted);
                return false;
            }
            _stack = (List<STACK_ENTRY>)res.RetValue;
            return true;
        }

        /// <summary>
        /// Reads the drive's last program error and, when there is one, reports it with the line
        /// where it happened.
        /// </summary>
        public bool AcceptErrorStatus()
        {
            IReturnValue res = SendInternal(InternalDebugCommandID.ERROR_STATUS);
            ERROR_STATUS es = new ERROR_STATUS();
            if (res == null || !es.LoadFromString((string)res.RetValue))
                return false;
            if (es.LastError != 0)
            {
                SetBreakLine(ToBreakLine(es.ProgramCounter));
                DebuggerMachineStatusMessage msg = new DebuggerMachineStatusMessage(3, es.LastError);
                Raise(() => { if (OnAbortRuntimeErrorReceived != null) OnAbortRuntimeErrorReceived(msg); });
            }
            return true;
        }

        #endregion

        #region Variables

        /// <summary>
        /// Reads "name" or "name[index]". A local of the function the halted program is in comes
        /// from the stack (base pointer + its offset + index); anything else, a global or a drive
        /// command, is asked of the drive by name. On failure error holds the reason.
        /// </summary>
        public bool GetVariableValue(string name, out string value, out string fullName, out STACK_ENTRY_TYPE type, out string error, bool hex)
        {
            value = null;
            fullName = name;
            type = STACK_ENTRY_TYPE.UNDEFINED;
            error = string.Empty;
            Match m = Regex.Match(name ?? string.Empty, @"^\s*([A-Za-z_]\w*)\s*(?:\[\s*(\d+)\s*\])?\s*$");
            if (!m.Success)
            {
                error = Properties.Resources.Invalid_variable_name;
                return false;
            }
            string baseName = m.Groups[1].Value;
            int index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
            fullName = m.Groups[2].Success ? string.Format("{0}[{1}]", baseName, index) : baseName;

            PROGRAM_STATUS ps = _programStatus;
            SimpleIQImageParser parser = _parser;
            SimpleIQImageParser.Variable v = parser == null ? null
                : parser.FindVariable(baseName, ps == null ? 0 : parser.GetFunctionIndex(ps.ProgramCounter));
            if (v != null && v.Context != 0)
            {
                List<STACK_ENTRY> stack = _stack;
                int slot = ps.BasePointer + v.DataAdr + index;
                if (stack == null || slot < 0 || slot >= stack.Count)
                {
                    error = Properties.Resources.Stack_may_be_corrupted;
                    return false;
                }
                type = stack[slot].EntryDataType;
                value = type == STACK_ENTRY_TYPE.FLOAT ? stack[slot].FloatEntryValue.ToString(CultureInfo.InvariantCulture)
                    : hex ? "0x" + stack[slot].IntegerEntryValue.ToString("X", CultureInfo.InvariantCulture)
                    : stack[slot].IntegerEntryValue.ToString(CultureInfo.InvariantCulture);
                return true;
            }

            string ans, err;
            bool sent = false;
            lock (_sync)
            {
                if (Communication != null)
                    sent = Communication.SendCommandCheckErr(fullName, out ans, out err, 500);
                else
                {
                    ans = null;
                    err = null;
                }
            }
            if (!sent)
            {
                error = string.IsNullOrEmpty(err) ? Properties.Resources.Unable_to_accept_value_for_variable + " " + fullName : err;
                return false;
            }
            value = (ans ?? string.Empty).Trim();
            type = v != null ? (STACK_ENTRY_TYPE)v.Type : value.Contains(".") ? STACK_ENTRY_TYPE.FLOAT : STACK_ENTRY_TYPE.INTEGER;
            int number;
            if (hex && type == STACK_ENTRY_TYPE.INTEGER && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                value = "0x" + number.ToString("X", CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Arguments: the name, then optionally whether to show it in hex.
        /// </summary>
        private bool ViewVariable(ICallArg[] args)
        {
            if (args == null || args.Length == 0)
                return false;
            string name = args[0].StringValue;
            bool hex = args.Length > 1 && args[1].ArgValue is bool && (bool)args[1].ArgValue;
            string value, fullName, error;
            STACK_ENTRY_TYPE type;
            if (!GetVariableValue(name, out value, out fullName, out type, out error, hex))
            {
                Notify(error);
                return false;
            }
            DebuggerVariableWatch dvw = new DebuggerVariableWatch() { VarName = fullName, Value = value, ShowHex = hex };
            Raise(() => { if (OnVariableViewAccepted != null) OnVariableViewAccepted(dvw); });
            return true;
        }

        /// <summary>
        /// Reads every watched variable while the program is halted or stopped on an error.
        /// </summary>
        private void RefreshWatchList()
        {
            ushort? status = _lastStatus;
            if (!CanGetVariableValue || !(status == (ushort)MachineStatus.SE || status == (ushort)MachineStatus.Error || status == (ushort)MachineStatus.ErrorInFile))
                return;
            foreach (WatchPair wp in _watchList)
            {
                string value, fullName, error;
                STACK_ENTRY_TYPE type;
                bool ok = GetVariableValue(wp.VariableName, out value, out fullName, out type, out error, wp.ShowHex);
                WatchPair pair = wp;
                Raise(() =>
                {
                    pair.IsValid = ok;
                    pair.Error = ok ? null : error;
                    if (ok)
                    {
                        pair.StringValue = value;
                        if (type != STACK_ENTRY_TYPE.UNDEFINED)
                            pair.VariableType = (int)type;
                    }
                });
            }
        }

        #endregion

        #region Notification

        private void Raise(Action action)
        {
            if (_context != null && SynchronizationContext.Current != _context)
                _context.Post(state => action(), null);
            else
                action();
        }

        private void Notify(string message)
        {
            log.Info(message);
            Raise(() => { if (OnLastMessageChange != null) OnLastMessageChange(this, message); });
        }

        private void Publish(DebugerStep step)
        {
            Raise(() => Messenger.Instance.GetEvent<DebugNotification>().Publish(step));
        }

        #endregion
    }
}
