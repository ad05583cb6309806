/*
 * Shows a tabbed output panel with five lists (build, runtime, call stack, breakpoints and
 * cross-reference lines) and keeps them in step with the programming model. Model events arrive
 * through four weak event managers and through the current project's status event. They are
 * dispatched in OnProgrammingModelEvent and end in Show, Clear and Select methods that marshal to
 * the UI thread before touching a list. Double-clicks and shortcut keys parse the selected line
 * into a program, define or variable name, then raise OutputEvent or run a command. The weakly
 * held Project, each page's LastProjectName and the prefix setting are the state these paths
 * share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.Wrappers;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Wrappers.K5License;
using SyreLio.Target.Model;
using System.Drawing;
using System.Windows.Forms;
using ICommand = System.Windows.Input.ICommand;
using IWeakEventListener = System.Windows.IWeakEventListener;

namespace SyreLio.GmasIEC61131Programming.View.Output
{
    /// <summary>
    /// Implements IWeakEventListener so the model's weak event managers can deliver events to this
    /// control. IContextMenuOwner and IContextMenuPresenter route right-clicks to one shared
    /// command, and IHelpService picks a help key from the selected page.
    /// </summary>
    public class OutputControl :
        ProgrammingModelPresentationControl,
        IProjectModelContainer,
        IContextMenuOwner,
        IContextMenuPresenter,
        IWeakEventListener,
        IHelpService
    {
        #region Consts

        /// <summary>
        /// ProjectMessagePrefixTag and ErrorMessagePrefixTag are written into message prefixes.
        /// ErrorMessagePrefixTag and WarningMessagePrefixTag are searched for in selected build
        /// lines, so their text must match what build lines contain.
        /// </summary>
        private const string ProjectMessagePrefixTag = "Project:";
        private const string ErrorMessagePrefixTag = "Error:";
        private const string WarningMessagePrefixTag = "Warning:";
        /// <summary>
        /// Compared case-insensitively by ShowMessageInBuild and ShowMessageInRuntime. A message
        /// equal to it clears the list instead of being added.
        /// </summary>
        private const string ClearOutputMessageIn = "ClearOutputMessage";
        /// <summary>
        /// Callers send this public form. PrepareMessage drops a leading '#', which leaves exactly
        /// ClearOutputMessageIn, so the target list is cleared rather than written to. Example:
        /// "#ClearOutputMessage" becomes "ClearOutputMessage", and ShowMessageInBuild then calls
        /// ClearBuild.
        /// </summary>
        public const string ClearOutputMessage = "#ClearOutputMessage";
        /// <summary>
        /// Keys passed to ProgrammingModel.PrintHelpKeyForIEC by HelpKey: OutputTab for most pages,
        /// CrossRefTab for cross references, and RuntimeErrors when the selected runtime line
        /// parses as an error.
        /// </summary>
        public const string OutputTab = "OUTPUT_TAB";
        public const string CrossRefTab = "CROSSREF_TAB";
        public const string RuntimeErrors = "RUNTIME_ERROR_IDS";

        #endregion

        #region Members
        /// <summary>
        /// Holds the current project weakly so this panel does not keep it alive. It is read and
        /// written only through the Project property.
        /// </summary>
        private WeakReference weakRef;

        /// <summary>
        /// Declared with the base tab type, but InitializeTools assigns a TabControlWithProject.
        /// TabControlMouseDown tests for this type to tell a click on the tab strip from a click
        /// inside a list.
        /// </summary>
        private TabControlWithPanelSimple tabControl;
        private TabPageOutputBuildSimple tabPageBuild;
        private TabPageOutputRuntimeSimple tabPageRuntime;
        private TabPageOutputCallStackSimple tabPageCallStack;
        private TabPageOutputBreakpointsSimple tabPageBreakpoints;
        private TabPageOutputCrossReferencesSimple tabPageCrossReferences;
        /// <summary>
        /// One list per tab page, each added as that page's inner list. Their Handle values are
        /// what the ListBoxEx static helpers, the model and the middleware log subscription work
        /// with.
        /// </summary>
        private ListBoxEx listBoxBuild;
        private ListBoxEx listBoxRuntime;
        private ListBoxEx listBoxCallStack;
        private ListBoxEx listBoxBreakpoints;
        private ListBoxEx listBoxCrossReferences;

        #endregion

        #region Output Message Settings

        /// <summary>
        /// The MessagePrefixFormat event replaces this value. It is read each time a
        /// prefix is built.
        /// </summary>
        public OutputMessagePrefixType OutputMessagePrefixType = OutputMessagePrefixType.WithTime;

        #endregion

        /// <summary>
        /// InitializeComponent sets the control's own size and scaling before InitializeTools adds
        /// the tab control and lists. The context menu is prepared last.
        /// </summary>
        public OutputControl(ProgrammingModel pm)
            : base(pm)
        {
            InitializeComponent();
            InitializeTools();
            InitializeContextMenu();
        }

        /// <summary>
        /// Builds the panel with a null ProgrammingModel passed to the base constructor.
        /// </summary>
        public OutputControl()
            : this((ProgrammingModel)null)
        {
        }

        /// <summary>
        /// Each page title comes from ConvertOutputTypeToString. GetSelectedTabType later turns the
        /// selected page's Text back into an OutputType, so titles must stay exactly the strings
        /// that converter returns.
        /// </summary>
        private void InitializeTools()
        {
            tabPageBuild = new TabPageOutputBuildSimple(ConvertOutputTypeToString(OutputType.Build));
            tabPageRuntime = new TabPageOutputRuntimeSimple(ConvertOutputTypeToString(OutputType.Runtime));
            tabPageCallStack = new TabPageOutputCallStackSimple(ConvertOutputTypeToString(OutputType.CallStack));
            tabPageBreakpoints = new TabPageOutputBreakpointsSimple(ConvertOutputTypeToString(OutputType.Breakpoints));
            tabPageCrossReferences = new TabPageOutputCrossReferencesSimple(ConvertOutputTypeToString(OutputType.CrossReferences));

            // Pages are added in the order Build, Runtime, CallStack, Breakpoints,
            // CrossReferences.
            tabControl = new TabControlWithProject
            {
                Dock = DockStyle.Fill,
                Name = "tabControl"
            };
            // Right-clicks on the tab strip open the context menu. SelectedIndexChanged keeps the
            // runtime list's IsVisible flag in step with the selected page.
            tabControl.MouseDown += TabControlMouseDown;
            tabControl.SelectedIndexChanged += TabControlSelectTabEvent;

            tabControl.TabPages.Add(tabPageBuild);
            tabControl.TabPages.Add(tabPageRuntime);
            tabControl.TabPages.Add(tabPageCallStack);
            tabControl.TabPages.Add(tabPageBreakpoints);
            tabControl.TabPages.Add(tabPageCrossReferences);
            Controls.Add(tabControl);

            // IntegralHeight is off so a docked list fills its page exactly instead of shrinking
            // to whole rows. Every list also forwards MouseDown to TabControlMouseDown, so a
            // right-click inside a list shows the same context menu as one on the tab strip.
            listBoxBuild = new ListBoxEx(false)
            {
                Name = ConvertOutputTypeToString(OutputType.Build) + "List",
                IntegralHeight = false,
                Dock = DockStyle.Fill
            };
            tabPageBuild.AddInnerList(listBoxBuild);
            listBoxBuild.MouseDown += TabControlMouseDown;
            listBoxBuild.MouseDoubleClick += BuildDoubleClick;
            listBoxBuild.KeyDown += BuildKeyDown;

            // Only the runtime list passes true to the ListBoxEx constructor. Its double-click and
            // key handlers parse runtime error lines.
            listBoxRuntime = new ListBoxEx(true)
            {
                Name = ConvertOutputTypeToString(OutputType.Runtime) + "List",
                IntegralHeight = false,
                Dock = DockStyle.Fill
            };
            tabPageRuntime.AddInnerList(listBoxRuntime);
            listBoxRuntime.MouseDown += TabControlMouseDown;
            listBoxRuntime.MouseDoubleClick += RuntimeDoubleClick;
            listBoxRuntime.KeyDown += RuntimeKeyDown;
            
            listBoxCallStack = new ListBoxEx(false)
            {
                Name = ConvertOutputTypeToString(OutputType.CallStack) + "List",
                IntegralHeight = false,
                Dock = DockStyle.Fill
            };
            tabPageCallStack.AddInnerList(listBoxCallStack);
            listBoxCallStack.MouseDown += TabControlMouseDown;
            listBoxCallStack.MouseDoubleClick += CallStackDoubleClick;
            listBoxCallStack.KeyDown += CallStackKeyDown;
           
            listBoxBreakpoints = new ListBoxEx(false)
            {
                Name = ConvertOutputTypeToString(OutputType.Breakpoints) + "List",
                IntegralHeight = false,
                Dock = DockStyle.Fill
            };
            tabPageBreakpoints.AddInnerList(listBoxBreakpoints);
            listBoxBreakpoints.MouseDown += TabControlMouseDown;
            listBoxBreakpoints.MouseDoubleClick += BreakpointsDoubleClick;
            listBoxBreakpoints.KeyDown += BreakpointsKeyDown;

            listBoxCrossReferences = new ListBoxEx(false)
            {
                Name = ConvertOutputTypeToString(OutputType.CrossReferences) + "List",
                IntegralHeight = false,
                Dock = DockStyle.Fill
            };
            tabPageCrossReferences.AddInnerList(listBoxCrossReferences);
            listBoxCrossReferences.MouseDown += TabControlMouseDown;
            listBoxCrossReferences.MouseDoubleClick += CrossReferencesDoubleClick;
            listBoxCrossReferences.KeyDown += CrossReferencesKeyDown;
        }

        /// <summary>
        /// The strip starts empty. ShowContextMenuOutputIECCommand receives it as the first entry
        /// of every ShowContextMenu parameter array.
        /// </summary>
        private void InitializeContextMenu()
        {
            ContextMenuObject = new ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof(ShowContextMenuOutputIECCommand));
        }

        /// <summary>
        /// The getter returns null when none was set or once the target has been collected. The
        /// setter moves the ProjectStatusEvent subscription from the old project to the new one and
        /// refills the breakpoints list; setting null only unsubscribes.
        /// </summary>
        public ProjectModel Project
        {
            get
            {
                return weakRef == null || !weakRef.IsAlive ? null : (ProjectModel)weakRef.Target;
            }
            set
            {
                // Unsubscribe before replacing the reference. Once weakRef points elsewhere, the
                // old project can no longer be reached here to detach its handler.
                if (Project != null)
                {
                    Project.ProjectStatusEvent -= ProjectDebuggingEvent;
                }
                weakRef = new WeakReference(value);
                if (Project != null)
                {
                    Project.ProjectStatusEvent += ProjectDebuggingEvent;
                    FillBreakpointsList();
                }
            }
        }

        #region MyRegion

        /// <summary>
        /// Disposes the components container when present, then lets the base class dispose child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only this control's scaling, margin, name and default 640 by 80 size. Child
        /// controls are built in InitializeTools.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            //
            // OutputControl
            //

            AutoScaleDimensions = new SizeF(6F, 13F); //6, 13
            AutoScaleMode = AutoScaleMode.Font;
            Margin = new Padding(0);
            Name = "OutputControl";
            Size = new Size(640, 80);
            ResumeLayout(false);
        }

        private readonly IContainer components = null;

        #endregion

        #region Prefix for Messages

        /// <summary>
        /// Built fresh on every read, so the timestamp is the time of the call. WithTime and
        /// WithDateAndTime insert LogHelper's time or date-time text and the Project: tag into the
        /// resource format. Any other setting yields the bare tag.
        /// </summary>
        public string ProjectMessagePrefix
        {
            get
            {
                switch (OutputMessagePrefixType)
                {
                    case OutputMessagePrefixType.WithTime:
                        return string.Format(Properties.Resources.OutputControl_ProjectMessagePrefix_Format, LogHelper.GetTime(), ProjectMessagePrefixTag);
                    case OutputMessagePrefixType.WithDateAndTime:
                        return string.Format(Properties.Resources.OutputControl_ProjectMessagePrefix_Format, LogHelper.GetDateTime(), ProjectMessagePrefixTag);
                    default:
                        return ProjectMessagePrefixTag;
                }
            }
        }

        /// <summary>
        /// Uses the same scheme and resource format as ProjectMessagePrefix, but with the Error:
        /// tag that GetSelectedBuildErrorMessage later searches for.
        /// </summary>
        public string ErrorMessagePrefix
        {
            get
            {
                switch (OutputMessagePrefixType)
                {
                    case OutputMessagePrefixType.WithTime:
                        return string.Format(Properties.Resources.OutputControl_ProjectMessagePrefix_Format, LogHelper.GetTime(), ErrorMessagePrefixTag);
                    case OutputMessagePrefixType.WithDateAndTime:
                        return string.Format(Properties.Resources.OutputControl_ProjectMessagePrefix_Format, LogHelper.GetDateTime(), ErrorMessagePrefixTag);
                    default:
                        return ErrorMessagePrefixTag;
                }
            }
        }

        #endregion

        #region Output Event

        /// <summary>
        /// Raised with BuildEventArgs, RuntimeEventArgs, CallStackEventArgs, BreakpointEventArgs,
        /// CrossRefEventArgs or VariableEventArgs when a selected line names something to navigate
        /// to. Each raiser copies the delegate to a local before the null check, so a concurrent
        /// unsubscribe cannot null it between the check and the call.
        /// </summary>
        public event OutputEventHandler OutputEvent;

        /// <summary>
        /// Tries the error form first and the warning form only if that fails. The project is
        /// looked up by the name StartBuildMessage stored on the build page, with the current
        /// Project as the fallback. Nothing is raised when there is no subscriber or no project.
        /// </summary>
        private void BuildDoubleClick(object sender, MouseEventArgs e)
        {
            string message, program;
            if (!GetSelectedBuildErrorMessage(out message, out program) &&
                !GetSelectedBuildWarningMessage(out message, out program))
            {
                return;
            }

            OutputEventHandler outputEvent = OutputEvent;
            if (outputEvent == null)
            {
                return;
            }

            ProjectModel prj = ProgrammingModel.GetProjectByName(tabPageBuild.LastProjectName) ?? Project;
            if (prj == null)
            {
                return;
            }

            OutputEventArgs ev = new BuildEventArgs(prj) { Program = program, Message = message };
            outputEvent(ev);
        }

        /// <summary>
        /// Modifiers are compared for equality, so Ctrl+Z, Ctrl+C and Ctrl with the OemQuestion key
        /// fire only with no other modifier held. Shift with OemQuestion dumps the middleware log
        /// instead of the project log.
        /// </summary>
        private void BuildKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Z:
                    if (e.Modifiers == Keys.Control)
                    {
                        ClearBuild();
                        return;
                    }
                    break;
                case Keys.C:
                    if (e.Modifiers == Keys.Control)
                    {
                        ListBoxEx.CopyListBoxTextToClipboard(BuildHandle);
                    }
                    break;
                case Keys.OemQuestion:
                    if (e.Modifiers == Keys.Control)
                    {
                        PrintLog(listBoxBuild);
                        return;
                    }
                    if (e.Modifiers == Keys.Shift)
                    {
                        PrintK5Log(listBoxBuild);
                    }
                    break;
            }
        }

        /// <summary>
        /// Appends the __K5MW.LOG file from the active project's folder to the given list, under a
        /// title line. It does nothing unless the active project is in Debug configuration. A
        /// missing file adds two hint lines, and a null read adds the empty notice.
        /// </summary>
        private void PrintK5Log(ListBoxEx listBox)
        {
            if(ProgrammingModel == null || ProgrammingModel.ActiveProject == null ||
                ProgrammingModel.ActiveProject.ProjectConfiguration != ProjectConfiguration.Debug)
            {
                return;
            }

            listBox.AddTextItem(string.Format(Properties.Resources.OutputControl_PrintK5Log_Log_File_Title, 
                ProgrammingModel.ActiveProject.Name),true);

            var logName = FileHelper.CombinePath(ProgrammingModel.ActiveProject.Folder,
                "__K5MW.LOG");
            if (!File.Exists(logName))
            { 
                listBox.AddTextItem(Properties.Resources.OutputControl_PrintK5Log_Is_not_found, true);
                listBox.AddTextItem(Properties.Resources.OutputControl_PrintK5Log_Try_to_reset, true);
                return;
            }

            // LogHelper.Read returns the file's lines, and each one is appended in order.
            var log = new LogHelper(logName);
            var text = log.Read();
            if(text == null)
            {
                listBox.AddTextItem(Properties.Resources.OutputControl_PrintK5Log_Empty, true);
                return;
            }

            foreach (var line in text)
            {
                listBox.AddTextItem(line, true);
            }
        }

        /// <summary>
        /// Same layout as PrintK5Log, but it reads ActiveProject.GetLog() and works in any project
        /// configuration.
        /// </summary>
        private void PrintLog(ListBoxEx listBox)
        {
            if (ProgrammingModel == null || ProgrammingModel.ActiveProject == null)
            {
                return;
            }

            listBox.AddTextItem(string.Format(Properties.Resources.OutputControl_PrintLog_Format,ProgrammingModel.ActiveProject.Name), true);

            var text = ProgrammingModel.ActiveProject.GetLog();
            if (text == null)
            {
                listBox.AddTextItem(Properties.Resources.OutputControl_PrintK5Log_Empty, true);
                return;
            }

            foreach (var line in text)
            {
                listBox.AddTextItem(line, true);
            }
        }

        /// <summary>
        /// The message is the text after the Error: tag, trimmed; the program is the part of that
        /// message before its first colon. Example: "... Error: Main: undefined X" gives message
        /// "Main: undefined X" and program "Main". Any failed step sets both outputs to empty and
        /// returns false.
        /// </summary>
        private static bool GetSelectedBuildErrorMessage(ListBoxEx listBox, out string message, out string program)
        {
            if (listBox.SelectedIndex >= 0)
            {
                string text = ListBoxEx.GetListBoxSelectedItemText(listBox.Handle);
                if (!string.IsNullOrEmpty(text))
                {
                    int index = text.IndexOf(ErrorMessagePrefixTag, StringComparison.Ordinal);
                    if (index >= 0)
                    {
                        message = text.Substring(index + ErrorMessagePrefixTag.Length);
                        message = message.Trim();
                        if (!string.IsNullOrEmpty(message))
                        {
                            index = message.IndexOf(':');
                            // Requiring index >= 1 rejects a message that starts with a colon,
                            // which would otherwise yield an empty program name.
                            if (index >= 1)
                            {
                                program = message.Substring(0, index);
                                return !string.IsNullOrEmpty(program);
                            }
                        }
                    }
                }
            }
            message = program = string.Empty;
            return false;
        }

        private bool GetSelectedBuildErrorMessage(out string message, out string program)
        {
            return GetSelectedBuildErrorMessage(listBoxBuild, out message, out program);
        }

        /// <summary>
        /// Differs from the error form in two ways: the tag must appear after the first character,
        /// and the message is the whole trimmed line rather than the text after the tag. The
        /// program is the text before that line's first colon.
        /// </summary>
        private static bool GetSelectedBuildWarningMessage(ListBoxEx listBox, out string message, out string program)
        {
      
            if (listBox.SelectedIndex >= 0)
            {
                string text = ListBoxEx.GetListBoxSelectedItemText(listBox.Handle);
                if (!string.IsNullOrEmpty(text))
                {
                    int index = text.IndexOf(WarningMessagePrefixTag, StringComparison.Ordinal);
                    if (index > 0)
                    {
                        message = text.Trim();
                        if (!string.IsNullOrEmpty(message))
                        {
                            index = message.IndexOf(':');
                            if (index >= 1)
                            {
                                program = message.Substring(0, index);
                                return !string.IsNullOrEmpty(program);
                            }
                        }
                    }
                }
            }
            message = program = string.Empty;
            return false;
        }

        private bool GetSelectedBuildWarningMessage(out string message, out string program)
        {
            return GetSelectedBuildWarningMessage(listBoxBuild, out message, out program);
        }

        /// <summary>
        /// Same shortcuts as BuildKeyDown, applied to the runtime list and its clear method.
        /// </summary>
        private void RuntimeKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Z:
                    if (e.Modifiers == Keys.Control)
                    {
                        ClearRuntime();
                        return;
                    }
                    break;
                case Keys.C:
                    if (e.Modifiers == Keys.Control)
                    {
                        ListBoxEx.CopyListBoxTextToClipboard(RuntimeHandle);
                    }
                    break;
                case Keys.OemQuestion:
                    if (e.Modifiers == Keys.Control)
                    {
                        PrintLog(listBoxRuntime);
                        return;
                    }
                    if (e.Modifiers == Keys.Shift)
                    {
                        PrintK5Log(listBoxRuntime);
                    }
                    break;
            }
        }

        /// <summary>
        /// The project comes from the runtime page's LastProjectName, which PrepareRuntime sets, or
        /// else from the current Project.
        /// </summary>
        private void RuntimeDoubleClick(object sender, MouseEventArgs e)
        {
            string message, program;
            if (!GetSelectedRuntimeErrorMessage(out message, out program))
            {
                return;
            }

            OutputEventHandler outputEvent = OutputEvent;
            if (outputEvent == null)
            {
                return;
            }

            ProjectModel prj = ProgrammingModel.GetProjectByName(tabPageRuntime.LastProjectName) ?? Project;
            if (prj == null)
            {
                return;
            }

            OutputEventArgs ev = new RuntimeEventArgs(prj) { Program = program, Message = message };
            outputEvent(ev);
        }

        /// <summary>
        /// The message is the text after the first " - " separator, trimmed, and the program is the
        /// part of it before its first colon. Example: "Info - Prog1: division by zero" gives
        /// message "Prog1: division by zero" and program "Prog1". HelpKey uses the same test to
        /// decide whether a runtime error line is selected.
        /// </summary>
        private static bool GetSelectedRuntimeErrorMessage(ListBoxEx listBox, out string message, out string program)
        {
            if (listBox.SelectedIndex >= 0)
            {
                string text = ListBoxEx.GetListBoxSelectedItemText(listBox.Handle);
                if (!string.IsNullOrEmpty(text))
                {
                    int index = text.IndexOf(" - ", StringComparison.Ordinal);
                    if (index >= 0)
                    {
                        message = text.Substring(index + " - ".Length);
                        message = message.Trim();
                        if (!string.IsNullOrEmpty(message))
                        {
                            index = message.IndexOf(':');
                            if (index >= 1)
                            {
                                program = message.Substring(0, index);
                                return !string.IsNullOrEmpty(program);
                            }
                        }
                    }
                }
            }
            message = program = string.Empty;
            return false;
        }

        private bool GetSelectedRuntimeErrorMessage(out string message, out string program)
        {
            return GetSelectedRuntimeErrorMessage(listBoxRuntime, out message, out program);
        }

        /// <summary>
        /// Call stack lines carry no prefix, so the whole trimmed line becomes the message. The
        /// project is resolved from the call stack page's LastProjectName.
        /// </summary>
        private void CallStackDoubleClick(object sender, MouseEventArgs e)
        {
            string message, program;
            if (!GetSelectedCallStackMessage(out message, out program))
            {
                return;
            }

            OutputEventHandler outputEvent = OutputEvent;
            if (outputEvent == null)
            {
                return;
            }

            ProjectModel prj = ProgrammingModel.GetProjectByName(tabPageCallStack.LastProjectName) ?? Project;
            if (prj == null)
            {
                return;
            }

            OutputEventArgs ev = new CallStackEventArgs(prj) { Program = program, Message = message };
            outputEvent(ev);
        }

        /// <summary>
        /// Only clear and copy are handled here; the log-printing shortcuts exist only on the build
        /// and runtime lists.
        /// </summary>
        private void CallStackKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Z:
                    if (e.Modifiers == Keys.Control)
                    {
                        ClearCallStack();                        
                        return;
                    }
                    break;
                case Keys.C:
                    if (e.Modifiers == Keys.Control)
                    {
                        ListBoxEx.CopyListBoxTextToClipboard(CallStackHandle);
                    }
                    break;
            }
        }

        /// <summary>
        /// The program is the text before the first colon of the trimmed selected line. Example:
        /// "Main: 12" gives program "Main". No selection, or no colon after the first character,
        /// returns false with empty outputs.
        /// </summary>
        private bool GetSelectedCallStackMessage(out string message, out string program)
        {
            if (listBoxCallStack.SelectedIndex >= 0)
            {
                message = ListBoxEx.GetListBoxSelectedItemText(listBoxCallStack.Handle);
                message = message.Trim();
                if (!string.IsNullOrEmpty(message))
                {
                    int index = message.IndexOf(':');
                    if (index >= 1)
                    {
                        program = message.Substring(0, index);
                        
                        return !string.IsNullOrEmpty(program);
                    }
                }
            }
            message = program = string.Empty;
            return false;
        }

        /// <summary>
        /// TabControlMouseDown also calls this after a right-click selects a breakpoint line, so a
        /// right-click navigates as well as opening the menu. The project comes from the
        /// breakpoints page's LastProjectName, which PrepareRuntime sets.
        /// </summary>
        private void BreakpointsDoubleClick(object sender, MouseEventArgs e)
        {
            string message, program;
            if (!GetSelectedBreakpointMessage(out message, out program))
            {
                return;
            }

            OutputEventHandler outputEvent = OutputEvent;
            if (outputEvent == null)
            {
                return;
            }

            ProjectModel prj = ProgrammingModel.GetProjectByName(tabPageBreakpoints.LastProjectName) ?? Project;
            if (prj == null)
            {
                return;
            }

            OutputEventArgs ev = new BreakpointEventArgs(prj) { Program = program, Message = message };
            outputEvent(ev);
        }

        /// <summary>
        /// Ctrl+Z removes every breakpoint and Ctrl+Shift+Z removes the selected one. Both use
        /// commands created directly here, given the model and this tab page, and run only if
        /// CanExecute accepts those parameters.
        /// </summary>
        private void BreakpointsKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Z:
                    ICommand cmd = null;
                    switch (e.Modifiers)
                    {
                        case Keys.Control:
                            cmd = new RemoveAllBreakpointsOutputIECCommand();
                            break;
                        case Keys.Control | Keys.Shift:
                            cmd = new RemoveBreakpointOutputIECCommand();
                            break;
                    }
                    if (cmd != null)
                    {
                        object[] parameters = { ProgrammingModel, tabPageBreakpoints };
                        if (cmd.CanExecute(parameters))
                        {
                            cmd.Execute(parameters);
                            return;
                        }
                    }
                    break;
                case Keys.C:
                    if (e.Modifiers == Keys.Control)
                    {
                        ListBoxEx.CopyListBoxTextToClipboard(listBoxBreakpoints.Handle);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same parse as the call stack: the program is the text before the first colon of the
        /// selected line, as added by FillBreakpointsList or AddBreakpointInfo.
        /// </summary>
        private bool GetSelectedBreakpointMessage(out string message, out string program)
        {
            if (listBoxBreakpoints.SelectedIndex >= 0)
            {
                message = ListBoxEx.GetListBoxSelectedItemText(listBoxBreakpoints.Handle);
                message = message.Trim();
                if (!string.IsNullOrEmpty(message))
                {
                    int index = message.IndexOf(':');
                    if (index >= 1)
                    {
                        program = message.Substring(0, index);

                        return !string.IsNullOrEmpty(program);
                    }
                }
            }
            message = program = string.Empty;
            return false;
        }

        /// <summary>
        /// Routes through SendCrossReferencesMessage, the same path that next-line and
        /// previous-line navigation use.
        /// </summary>
        private void CrossReferencesDoubleClick(object sender, MouseEventArgs e)
        {
            SendCrossReferencesMessage();
        }

        #region CrossRef - Variables

        /// <summary>
        /// Tries four line forms in a fixed order: editor locations, #define lines, &lt;var&gt;:
        /// lines, then &lt;POU&gt;: lines. It stops at the first form that raises an event or opens
        /// an editor. Order matters because the editor form accepts any line with a colon; it is
        /// passed over when the name is neither a program nor a graphic of the project, or when no
        /// subscriber or project exists.
        /// </summary>
        public bool SendCrossReferencesMessage()
        {
            return SendCrossReferencesMessageForEditor() ||
                   SendCrossReferencesMessageForDefines() ||
                   SendCrossReferencesMessageForDictionary() ||
                   SendCrossReferencesMessageForPOU();
        }

        /// <summary>
        /// Raises CrossRefEventArgs with Define set. Returns false when the line is not a #define
        /// line, nobody handles OutputEvent, or no project resolves.
        /// </summary>
        private bool SendCrossReferencesMessageForDefines()
        {
            string message, define;
            if (!GetCrossReferencesMessageForDefines(out message, out define))
            {
                return false;
            }

            OutputEventHandler outputEvent = OutputEvent;
            if (outputEvent == null)
            {
                return false;
            }

            ProjectModel prj = ProgrammingModel.GetProjectByName(tabPageCrossReferences.LastProjectName) ?? Project;
            if (prj == null)
            {
                return false;
            }

            OutputEventArgs ev = new CrossRefEventArgs(prj) { Define = define, Message = message };
            outputEvent(ev);
            return true;
        }

        /// <summary>
        /// The line must start with "#define &lt;" (case-insensitive) and contain "&gt;:"; the
        /// define is the name between them. Example: in "#define &lt;MAXLEN&gt;: Main" the '&gt;'
        /// sits at 15, so Substring(9, 6) yields "MAXLEN".
        /// </summary>
        private bool GetCrossReferencesMessageForDefines(out string message, out string define)
        {
            if (listBoxCrossReferences.SelectedIndex >= 0)
            {
                message = ListBoxEx.GetListBoxSelectedItemText(listBoxCrossReferences.Handle);
                message = message.Trim();
                if (!string.IsNullOrEmpty(message))
                {
                    int index = message.IndexOf("#define <", StringComparison.InvariantCultureIgnoreCase);
                    if (index == 0)
                    {
                        int index2 = message.IndexOf(">:", StringComparison.InvariantCultureIgnoreCase);
                        if (index2 > 0)
                        {
                            // 9 is the length of "#define <". Index is always 0 at this point,
                            // because only that case reaches here.
                            define = message.Substring(index + 9, index2 - index - 9);

                            return !string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(define);
                        }
                    }
                }
            }
            message = define = string.Empty;
            return false;
        }

        /// <summary>
        /// The parsed name is checked as a program first. If it is not one, surrounding double
        /// quotes are trimmed and the name is checked as a graphic. So CrossRefEventArgs carries
        /// either Program or Graphic, never both, and neither match returns false.
        /// </summary>
        public bool SendCrossReferencesMessageForEditor()
        {
            string message, program;
            if (!GetCrossReferencesMessageForEditor(out message, out program))
            {
                return false;
            }

            OutputEventHandler outputEvent = OutputEvent;
            if (outputEvent == null)
            {
                return false;
            }

            ProjectModel prj = ProgrammingModel.GetProjectByName(tabPageCrossReferences.LastProjectName) ?? Project;
            if (prj == null)
            {
                return false;
            }

            var ev = new CrossRefEventArgs(prj) { Message = message };

            if (prj.ContainsProgram(program))
            {
                ev.Program = program;
                outputEvent(ev);
                return true;
            }
            
            // Example: the quoted name "Logo" becomes Logo before the graphic lookup.
            program = program.Trim('\"');  //for images   
            if (prj.ContainsGraphic(program))
            {
                ev.Graphic = program;
                outputEvent(ev);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The program is the text before the first colon. When a second colon follows, the message
        /// is cut just before it, and a ": GS" marker in the cut text is tagged after its digits:
        /// '(' gets "-Action" inserted, any other non-digit gets "-", and an existing '-' is left
        /// alone. Example: "Main: GS12(x): ..." gives "Main: GS12-Action(x)"; "Main: GS3 Init: ..."
        /// gives "Main: GS3- Init". Without a second colon, the message is the whole trimmed line.
        /// </summary>
        private bool GetCrossReferencesMessageForEditor(out string message, out string program)
        {
            if (listBoxCrossReferences.SelectedIndex >= 0)
            {
                message = ListBoxEx.GetListBoxSelectedItemText(listBoxCrossReferences.Handle);
                message = message.Trim();
                if (!string.IsNullOrEmpty(message))
                {
                    int index = message.IndexOf(':');
                    if (index >= 1)
                    {
                        program = message.Substring(0, index);

                        int index2 = message.IndexOf(':', index + 1);
                        if (index2 >= 1)
                        {
                            message = message.Substring(0, index2);
                            
                            int index3 = message.IndexOf(": GS", StringComparison.InvariantCultureIgnoreCase);
                            if(index3 > 0)
                            {
                                // Starts after the four characters of ": GS" and stops at the
                                // first non-digit. If the digits run to the end of the text,
                                // nothing is inserted.
                                for(int i= index3 + 4; i < message.Length; i++)
                                {
                                    if (!char.IsDigit(message[i]))
                                    {
                                        if (message[i] == '-')
                                        {
                                            break;
                                        }
                                        message = message.Insert(i, message[i] == '(' ?  "-Action" : "-");
                                        break;                                       
                                    }
                                }
                            }
                        }

                        return !string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(program);
                    }
                }
            }
            message = program = string.Empty;
            return false;
        }

        /// <summary>
        /// The project is resolved and the variable checked before OutputEvent is looked at.
        /// CheckCrossReferencesMessageForDictionary may fill in the group, which is then sent with
        /// the variable in VariableEventArgs.
        /// </summary>
        public bool SendCrossReferencesMessageForDictionary()
        {
            string var, grp;
            if (!GetCrossReferencesMessageForDictionary(out var, out grp))
            {
                return false;
            }

            ProjectModel prj = ProgrammingModel.GetProjectByName(tabPageCrossReferences.LastProjectName) ?? Project;
            if (!CheckCrossReferencesMessageForDictionary(prj, var, ref grp))
            {
                return false;
            }

            OutputEventHandler outputEvent = OutputEvent;
            if (outputEvent == null)
            {
                return false;
            }

            OutputEventArgs ev = new VariableEventArgs(prj) { Variable = var, Group = grp };
            outputEvent(ev);
            return true;
        }

        /// <summary>
        /// With a group taken from the line, success means FindVariable returns non-zero. Without
        /// one, the variable is tried as global and then as retain, and grp is set to "(Global)" or
        /// "(Retain)" for the event. Any other variable, or a null project, fails.
        /// </summary>
        private bool CheckCrossReferencesMessageForDictionary(ProjectModel prj, string var, ref string grp)
        {
            if (prj == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(grp))
            {
                return prj.FindVariable(var, grp) != 0;
            }

            if (prj.IsGlobalVariable(var))
            {
                grp = "(Global)";
                return true;
            }

            if (prj.IsRetainVariable(var))
            {
                grp = "(Retain)";
                return true;
            }

            return false;
        }

        /// <summary>
        /// Expects "&lt;var&gt;:" followed by a word, optionally followed by a word in parentheses.
        /// Example: "&lt;var&gt;: Speed (Motors)" gives var "Speed" and grp "Motors". "&lt;var&gt;:
        /// Speed" leaves grp empty, because an unmatched group substitutes as an empty string.
        /// </summary>
        private bool GetCrossReferencesMessageForDictionary(out string var, out string grp)
        {
            if (listBoxCrossReferences.SelectedIndex < 0)
            {
                grp = var = string.Empty;
                return false;
            }

            string message = ListBoxEx.GetListBoxSelectedItemText(listBoxCrossReferences.Handle);
            message = message.Trim();
            if (string.IsNullOrEmpty(message))
            {
                grp = var = string.Empty;
                return false;
            }

            // The pattern is not anchored, so the marker may appear anywhere in the selected line.
            // IsMatch and Match each run it on the same text.
            Regex regExp = new Regex("\\s*(<var>:)(\\s*)?(?<varName>\\w+)(\\s*)?(\\((?<grpName>\\w+)\\))?(\\s*)?");
            if (!regExp.IsMatch(message))
            {
                grp = var = string.Empty;
                return false;
            }

            Match findExprMatch = regExp.Match(message);
            var = findExprMatch.Result("${varName}");
            grp = findExprMatch.Result("${grpName}");

            return true;
        }

        /// <summary>
        /// Unlike the other cross-reference forms, this does not use OutputEvent; it asks the model
        /// to open the program's editor directly. It fails when no project resolves or when the
        /// name is not a program of that project.
        /// </summary>
        public bool SendCrossReferencesMessageForPOU()
        {
            string pou;
            if (!GetCrossReferencesMessageForPou(out pou))
            {
                return false;
            }

            ProjectModel prj = ProgrammingModel.GetProjectByName(tabPageCrossReferences.LastProjectName) ?? Project;
            if (prj == null || !prj.ContainsProgram(pou))
            {
                return false;
            }

            ProgrammingModel.FireOpenProgramEditor(prj.GetProgramEx(pou));

            return true;
        }

        /// <summary>
        /// Expects "&lt;POU&gt;:" followed by a word, anywhere in the line. Example: "&lt;POU&gt;:
        /// Conveyor" gives "Conveyor".
        /// </summary>
        private bool GetCrossReferencesMessageForPou(out string pou)
        {
            if (listBoxCrossReferences.SelectedIndex < 0)
            {
                pou = string.Empty;
                return false;
            }

            string message = ListBoxEx.GetListBoxSelectedItemText(listBoxCrossReferences.Handle);
            message = message.Trim();
            if (string.IsNullOrEmpty(message))
            {
                pou = string.Empty;
                return false;
            }

            Regex regExp = new Regex("\\s*(<POU>:)(\\s*)?(?<pouName>\\w+)(\\s*)?");
            if (!regExp.IsMatch(message))
            {
                pou = string.Empty;
                return false;
            }

            Match findExprMatch = regExp.Match(message);
            pou = findExprMatch.Result("${pouName}");           

            return true;
        }

        /// <summary>
        /// Ctrl+C copies and Ctrl+Z clears. Ctrl with R, F, A, U, L or V runs, in that order, the
        /// replace, find, multiple-assignment, unused-variable, library-element and
        /// project-variable cross-reference commands from CommandRepository.
        /// </summary>
        private void CrossReferencesKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.C:
                    if (e.Modifiers == Keys.Control)
                    {
                        ListBoxEx.CopyListBoxTextToClipboard(CrossReferencesHandle);
                    }
                    break;
                case Keys.Z:
                    if (e.Modifiers == Keys.Control)
                    {
                        ClearCrossReferencesInfo();
                        return;
                    }
                    break;
                case Keys.R:
                    if (e.Modifiers == Keys.Control)
                    {
                        ExecuteCrossRefCmd(typeof(CrossRefReplaceInFilesIECCommand));
                        return;
                    }
                    break;
                case Keys.F:
                    if (e.Modifiers == Keys.Control)
                    {
                        ExecuteCrossRefCmd(typeof(CrossRefFindInFilesIECCommand));
                        return;
                    }
                    break;
                case Keys.A:
                    if (e.Modifiers == Keys.Control)
                    {
                        ExecuteCrossRefCmd(typeof(CrossRefMultiVarAssignmentsIECCommand));
                        return;
                    }
                    break;
                case Keys.U:
                    if (e.Modifiers == Keys.Control)
                    {
                        ExecuteCrossRefCmd(typeof(CrossRefUnusedVariablesIECCommand));
                        return;
                    }
                    break;
                case Keys.L:
                    if (e.Modifiers == Keys.Control)
                    {
                        ExecuteCrossRefCmd(typeof(CrossRefLibraryElementsIECCommand));
                        return;
                    }
                    break;
                case Keys.V:
                    if (e.Modifiers == Keys.Control)
                    {
                        ExecuteCrossRefCmd(typeof(CrossRefProjectVariablesInfoIECCommand));
                        return;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs the repository's command for the given type, with the model and the cross-reference
        /// page as parameters. A null result from the repository does nothing.
        /// </summary>
        private void ExecuteCrossRefCmd(Type type)
        {
            ICommand cmd = CommandRepository.Instance.GetCommand(type);
            if (cmd == null)
            {
                return;
            }
            var parameters = new object[] { ProgrammingModel, tabPageCrossReferences };
            cmd.Execute(parameters);
        }

        public void SelectCrossRefNextLine()
        {
            int index = ListBoxEx.GetListBoxSelectedItem(CrossReferencesListBox.Handle) + 1;
            int count = ListBoxEx.GetListBoxItemsCount(CrossReferencesListBox.Handle);
            if (count == index)
            {
                index = 0;
            }
            string itemText = ListBoxEx.GetListBoxItemText(CrossReferencesListBox.Handle, index);
            if (!string.IsNullOrEmpty(itemText))
            {
                if (itemText.IndexOf("Find All", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                    itemText.IndexOf("Replace All", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    ++index;
                    if (count == index)
                    {
                        index = 0;
                    }
                }
            }
            ListBoxEx.SetListBoxSelectedItem(CrossReferencesListBox.Handle, index);
            this.SendCrossReferencesMessage();
        }

        public void SelectCrossRefPrevLine()
        {
            int index = ListBoxEx.GetListBoxSelectedItem(CrossReferencesListBox.Handle) - 1;
            if (index < 0)
            {
                index = ListBoxEx.GetListBoxItemsCount(CrossReferencesListBox.Handle) - 1;
            }
            string itemText = ListBoxEx.GetListBoxItemText(CrossReferencesListBox.Handle, index);
            if (!string.IsNullOrEmpty(itemText))
            {
                if (itemText.IndexOf("Find All", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                    itemText.IndexOf("Replace All", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    --index;
                    if (index < 0)
                    {
                        index = ListBoxEx.GetListBoxItemsCount(CrossReferencesListBox.Handle) - 1;
                    }
                }
            }
            ListBoxEx.SetListBoxSelectedItem(CrossReferencesListBox.Handle, index);
            this.SendCrossReferencesMessage();
        }

        #endregion
        #endregion

        #region Select Tab Event

        /// <summary>
        /// The runtime list's IsVisible is true only while the runtime page is selected. The null
        /// checks cover a call made before both fields are assigned.
        /// </summary>
        private void TabControlSelectTabEvent(object sender, EventArgs e)
        {
            if (listBoxRuntime == null || tabControl == null)
            {
                return;
            }
            listBoxRuntime.IsVisible = tabControl.SelectedTab == tabPageRuntime;            
        }

        #endregion

        #region Handling IWeakEventListener

        /// <summary>
        /// Only right-clicks count. A click on the tab strip shows the menu only when it lands on
        /// the selected tab's header, positioned from the click point. A click from a list shows
        /// the menu at the mouse position; on the breakpoints page it first selects the row under
        /// the pointer and raises the breakpoint navigation event, as a double-click would.
        /// </summary>
        private void TabControlMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            if (tabControl == null || tabControl.SelectedTab == null)
            {
                return;
            }

            if (sender is TabControlWithPanelSimple)
            {
                if (tabControl.GetTabRect(tabControl.SelectedIndex).Contains(e.X, e.Y))
                {
                    ShowContextMenu(this, PointToScreen(new Point(e.X, e.Y)), tabControl.SelectedTab);
                }
            }
            else
            {
                var breakpointTab = tabControl.SelectedTab as TabPageOutputBreakpointsSimple;
                if (breakpointTab != null && breakpointTab.InnerList != null)
                {
                    breakpointTab.InnerList.SelectedIndex = breakpointTab.InnerList.IndexFromPoint(e.X, e.Y);
                    BreakpointsDoubleClick(sender, e);                    
                }
                ShowContextMenu(this, MousePosition, tabControl.SelectedTab);
            }


        }

        /// <summary>
        /// Returns true for the four managers registered in InitializePresenter and false for any
        /// other. Programming events pass their Parameters array, or null when the args are not
        /// ProgrammingEventArgs; OnProgrammingModelEvent ignores a null array.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(ProgrammingWeakEventManager))
            {
                object[] parameters = null;
                var programmingEventArgs = e as ProgrammingEventArgs;
                if (programmingEventArgs != null)
                {
                    parameters = programmingEventArgs.Parameters;
                }
                OnProgrammingModelEvent(parameters);
                return true;
            }
            if (managerType == typeof(ActiveProjectWeakEventManager))
            {
                OnActiveProjectChanged(sender, e);
                return true;
            }
            if (managerType == typeof(LibrariesWeakEventManager))
            {
                OnLibrariesEvent(sender as ProgrammingModel);
                return true;
            }
            if (managerType == typeof(ProgramsWeakEventManager))
            {
                OnProgramsEvent(sender as ProgrammingModel);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parameter layout: index 0 holds the event type, index 2 an optional ProjectModel (the
        /// current Project is used when absent), and index 3 the payload, such as message text, a
        /// flag or an index. Index 2 is read for every event, so the array needs at least three
        /// entries even for events that ignore the project.
        /// </summary>
        public void OnProgrammingModelEvent(object[] parameters)
        {
            if (parameters == null)
            {
                return;
            }
            var prj = (parameters[2] as ProjectModel) ?? Project;

            switch ((ProgrammingModelEventType)(BaseCommandParameterConverter.GetParameter(parameters, 0)))
            {
                #region Build

                // ProjectBuilding clears the build list and records the project name. The three
                // result events that follow switch to the build page and add a prefixed status
                // line. Each is skipped when no project resolves.
                case ProgrammingModelEventType.ProjectBuilding:
                    if (prj != null)
                    {
                        StartBuildMessage(prj);
                    }
                    break;

                case ProgrammingModelEventType.ProjectUpToDate:
                    if (prj != null)
                    {
                        SelectBuild();
                        ShowMessageInBuild(string.Format(Properties.Resources.OutputControl_OnProgrammingModelEvent_Up_to_date, ProjectMessagePrefix, prj.Name));
                    }
                    break;

                case ProgrammingModelEventType.ProjectCompilationSucceeded:
                    if (prj != null)
                    {
                        SelectBuild();
                        ShowMessageInBuild(string.Format(Properties.Resources.OutputControl_OnProgrammingModelEvent_Compiling_succeeded, ProjectMessagePrefix, prj.Name));
                    }
                    break;

                case ProgrammingModelEventType.ProjectCompilationFailed:
                    if (prj != null)
                    {
                        SelectBuild();
                        ShowMessageInBuild(string.Format(Properties.Resources.OutputControl_OnProgrammingModelEvent_Compiling_failed, ProjectMessagePrefix, prj.Name));
                    }
                    break;

                // Empties all five lists.
                case ProgrammingModelEventType.ClearOutput:
                    ClearAll();
                    break;

                // The payload goes through PrepareMessage, so text starting with '#' is shown
                // without the project prefix.
                case ProgrammingModelEventType.BuildOutputMessage:
                    if (prj != null)
                    {
                        var buildInfo = parameters[3] as string;
                        ShowMessageInBuild(PrepareMessage(prj, buildInfo));
                    }
                    break;

                #endregion

                #region Run Time

                // The payload at index 3 is a bool that decides whether the runtime page is
                // brought to the front.
                case ProgrammingModelEventType.RuntimeOutputInitialize:
                    if (prj != null)
                    {
                        bool switchToRuntimeTab = (bool)parameters[3];
                        PrepareRuntime(prj, switchToRuntimeTab);
                    }
                    break;

                case ProgrammingModelEventType.RuntimeOutputUninitialize:
                    if (prj != null)
                    {
                        UninitializeRuntime(prj.MiddlewareClient);
                    }
                    break;

                case ProgrammingModelEventType.ProjectRunning:
                    if (prj != null)
                    {
                        SelectRuntime();
                        ShowMessageInRuntime(string.Format(Properties.Resources.OutputControl_OnProgrammingModelEvent_Application_started_without_debugging, ProjectMessagePrefix, prj.Name));
                    }
                    break;

                // Starting a debug session empties the breakpoints list before the start line is
                // written. The list can be filled again by SetBreakpoint status events or by
                // FillBreakpointsList.
                case ProgrammingModelEventType.ProjectDebugging:
                    if (prj != null)
                    {
                        ClearBreakpointsInfo();
                        SelectRuntime();
                        ShowMessageInRuntime(string.Format(Properties.Resources.OutputControl_OnProgrammingModelEvent_Application_started_with_debugging, ProjectMessagePrefix, prj.Name));
                    }
                    break;

                // Each step rebuilds the call stack: the list is cleared, then the project writes
                // its call stack into it through the list's handle.
                case ProgrammingModelEventType.ProjectStepping:
                    if (prj != null)
                    {
                        ClearCallStack();
                        prj.GetCallStack(CallStackHandle);
                    }
                    break;

                case ProgrammingModelEventType.RuntimeOutputMessage:
                    if (prj != null)
                    {
                        var rtInfo = parameters[3] as string;
                        ShowMessageInRuntime(PrepareMessage(prj, rtInfo));
                    }
                    break;

                #endregion

                #region Common

                // These messages go to whichever of the runtime or build list applies, via
                // ShowMessage.
                case ProgrammingModelEventType.OutputMessage:
                    if (prj != null)
                    {
                        var message = parameters[3] as string;
                        ShowMessage(PrepareMessage(prj, message));                        
                    }
                    break;

                // Connection lines name the target and its IP address; disconnection lines give
                // only the name. A null target model is ignored.
                case ProgrammingModelEventType.TargetConnected:
                    var targetModelConnect = BaseCommandParameterConverter.GetTargetModel(parameters);
                    if (targetModelConnect != null)
                    {
                        ShowMessage(string.Format(Properties.Resources.OutputControl_OnProgrammingModelEvent_Connected, targetModelConnect.Name, targetModelConnect.CommunicationInfo.IpInfo.Address));
                    }
                    break;

                case ProgrammingModelEventType.TargetDisconnected:
                    var targetModelDisconnect = BaseCommandParameterConverter.GetTargetModel(parameters);
                    if (targetModelDisconnect != null)
                    {
                        ShowMessage(string.Format(Properties.Resources.OutputControl_OnProgrammingModelEvent_Disconnected, targetModelDisconnect.Name));
                    }
                    break;

                #endregion

                #region Cross Reference

                case ProgrammingModelEventType.OutputCrossRefClear:
                    ClearCrossReferencesInfo();
                    break;

                // The payload picks a line: a negative value selects the last line, 0 or a non-int
                // payload the first, and any other value that line. The negative case returns
                // instead of breaking, which has the same effect because nothing follows the
                // switch.
                case ProgrammingModelEventType.OutputCrossRefSelect:
                    SelectCrossReferences();
                    int index = (parameters[3] is int) ? (int)parameters[3] : 0;
                    if (index < 0)
                    {
                        ListBoxEx.SelectLastListBoxItem(CrossReferencesHandle);
                        return;
                    }
                    if (index == 0)
                    {
                        ListBoxEx.SelectFirstListBoxItem(CrossReferencesHandle);
                    }
                    else
                    {
                        ListBoxEx.SetListBoxSelectedItem(CrossReferencesHandle, index);
                    }
                    break;

                // Each line passes through AddCrossReferencesInfo, where a leading '>' sets the
                // project name instead of adding a line.
                case ProgrammingModelEventType.OutputCrossRefMessage:
                    string crossRefInfo = parameters[3] as string;
                    AddCrossReferencesInfo(crossRefInfo);
                    break;

                case ProgrammingModelEventType.OutputCrossRefNextLine:
                    SelectCrossReferences();
                    SelectCrossRefNextLine();
                    break;

                case ProgrammingModelEventType.OutputCrossRefPrevLine:
                    SelectCrossReferences();
                    SelectCrossRefPrevLine();
                    break;

                #endregion
                #region Debugger

                // A breakpoint change clears all five lists, not only the breakpoints list.
                case ProgrammingModelEventType.BreakpointChanged:
                    ClearAll();
                    break;

                // Both events rebuild the list from the current Project, whatever the payload.
                case ProgrammingModelEventType.ShowAllProjectBreakpoints:
                case ProgrammingModelEventType.ShowAllProgramBreakpoints:
                    FillBreakpointsList();
                    break;

                // The payload is a ProgramModel or ProgramContainer whose breakpoint context is
                // selected in the list.
                case ProgrammingModelEventType.UpdateBreakpointContext:
                    SelectBreakpointByContext(parameters[3]);
                    break;

                    #endregion

                // The payload is cast to OutputMessagePrefixType. It affects prefixes built after
                // this point, not lines already shown.
                case ProgrammingModelEventType.MessagePrefixFormat:
                    OutputMessagePrefixType = (OutputMessagePrefixType)parameters[3];
                    break;
            }
        }

        /// <summary>
        /// Assigning Project moves the status-event subscription and refills the breakpoints list.
        /// </summary>
        private void OnActiveProjectChanged(object sender, EventArgs e)
        {
            Project = ProgrammingModel.ActiveProject;
        }

        private void OnLibrariesEvent(ProgrammingModel pm)
        { }

        private void OnProgramsEvent(ProgrammingModel pm)
        { }

        /// <summary>
        /// Subscribes to the model's VisibleChanged event directly and registers with four weak
        /// event managers. UninitializePresenter undoes each registration and must be given the
        /// same model. A null model is ignored by both.
        /// </summary>
        public override void InitializePresenter(ProgrammingModel pm)
        {
            if(pm == null) { return; }
            pm.VisibleChanged += OnModelVisibleChanged;
            ActiveProjectWeakEventManager.AddListener(pm, this);
            ProgrammingWeakEventManager.AddListener(pm, this);
            LibrariesWeakEventManager.AddListener(pm, this);
            ProgramsWeakEventManager.AddListener(pm, this);
        }

        public override void UninitializePresenter(ProgrammingModel pm)
        {
            if(pm == null) { return; }
            pm.VisibleChanged -= OnModelVisibleChanged;
            ActiveProjectWeakEventManager.RemoveListener(pm, this);
            ProgrammingWeakEventManager.RemoveListener(pm, this);
            LibrariesWeakEventManager.RemoveListener(pm, this);
            ProgramsWeakEventManager.RemoveListener(pm, this);
        }

        /// <summary>
        /// On show, the lists are cleared and then filled with startup lines in this order: license
        /// warning, project loading errors, loaded-project count. The saved output page is restored
        /// only when there were no loading errors; otherwise the selection is left unchanged.
        /// </summary>
        private void OnModelVisibleChanged(object sender, EventArgs e)
        {
            if (ProgrammingModel.Visible)
            {
                StartThreads();
                ClearAll();
                LicenseMessage();
                var existsError = ProjectsLoadingErrors();
                ProjectsLoadingMessage();
                if(!existsError && ProgrammingModel.LayoutModel != null)
                {
                    SetOutputTabIndex(ProgrammingModel.LayoutModel.GetSelectedOutputTabIndexData());
                }
                // Each show hands the model the build and runtime list handles.
                ProgrammingModel.OutputBuildHandle = BuildHandle;
                ProgrammingModel.OutputRuntimeHandle = RuntimeHandle;
            }
            else
            {
                // On hide, the modeless find window is closed, list threads are cancelled and the
                // lists cleared. The selected page is then saved; it is still read from the tab
                // control at that point.
                CrossRefFindInFilesIECCommand.CloseFindModeless();
                CancelThreads();
                ClearAll();
                SaveLayoutParameters();
            }
        }

        /// <summary>
        /// Stores the selected page as the integer value of its OutputType, which SetOutputTabIndex
        /// reads back on the next show. Does nothing without a model or a layout model.
        /// </summary>
        private void SaveLayoutParameters()
        { 
            if(ProgrammingModel == null || ProgrammingModel.LayoutModel == null)
            {
                return;
            }
            ProgrammingModel.LayoutModel.InsertSelectedOutputTabIndexData((int) GetSelectedTabType());
            ProgrammingModel.LayoutModel.SaveLayoutParameters();
        }

        /// <summary>
        /// Integers that are not defined OutputType values, such as -1, fall back to the Build
        /// page.
        /// </summary>
        public void SetOutputTabIndex(int index)
        {
            var type = Enum.IsDefined(typeof (OutputType), index) ? (OutputType) index : OutputType.Build; 
            SelectTabByType(type);                                                                        
        }

        /// <summary>
        /// Adds the license warning to the build list only when the license check fails and the
        /// process is not running as administrator.
        /// </summary>
        private void LicenseMessage()
        {
            var license = new K5License();
            if(!license.IsLicenseOk && !FileHelper.IsRunAsAdministrator())
            {
                ShowMessageInBuild(string.Format(Properties.Resources.OutputControl_LicenseMessage_Warning));
            }
        }


        /// <summary>
        /// Returns true when the error collection has at least one entry, even if every entry has
        /// empty text. It first writes a header line, then one line per error with non-empty text.
        /// </summary>
        private bool ProjectsLoadingErrors()
        {
            if (ProgrammingModel.ProjectsLoadingErrors == null || ProgrammingModel.ProjectsLoadingErrors.Count == 0)
            {
                return false;
            }

            ShowMessageInBuild(Properties.Resources.OutputControl_ProjectsLoadingErrors_Note_the_following);
            foreach (var error in ProgrammingModel.ProjectsLoadingErrors)
            {
                if(string.IsNullOrEmpty(error.ErrorText))
                {
                    continue;
                }
                //first character is not a space (this is an Error Reason, not a Start-up line of the error message)  - re-format
                var errorMessage = error.ErrorText[0] != ' ' ? string.Format("  - {0}", error) : string.Format("    {0}", error);
                ShowMessageInBuild(errorMessage);
            }

            return true;
        }

        /// <summary>
        /// Uses the singular resource word when exactly one project loaded and the plural
        /// otherwise. Writes nothing when no project loaded.
        /// </summary>
        private void ProjectsLoadingMessage()
        {
            int countOfProjects = ProgrammingModel.Projects.Count;
            if (countOfProjects > 0)
            {
                ShowMessageInBuild(string.Format(Properties.Resources.OutputControl_ProjectsLoadingMessage_Project_successfully_loaded, countOfProjects,
                                                 countOfProjects == 1
                                                     ? Properties.Resources.OutputControl_ProjectsLoadingMessage_was_for_Project_was
                                                     : Properties.Resources.OutputControl_ProjectsLoadingMessage_s_were_for_Projects_were));
            }
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// Taken from CommandRepository in InitializeContextMenu. The private ShowContextMenu does
        /// nothing while it is null or while CanExecute rejects the parameters.
        /// </summary>
        public ICommand ContextMenuCommand { get; set; }

        public ContextMenuStrip ContextMenuObject { get; set; }

        /// <summary>
        /// Every parameter array starts with the menu, the model and the context as a TabPage (null
        /// if the context is not one). This overload adds the owner control and a screen point, the
        /// next adds only the point and the last adds neither, so the command receives five, four
        /// or three entries.
        /// </summary>
        public void ShowContextMenu(Control owner, Point point, object context)
        {
            object[] parameter = { ContextMenuObject, ProgrammingModel, context as TabPage, owner, point};
            ShowContextMenu(parameter);

        }

        public void ShowContextMenu(Point point, object context)
        {
            object[] parameter = { ContextMenuObject, ProgrammingModel, context as TabPage, point};
            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(object context)
        {
            object[] parameter = { ContextMenuObject, ProgrammingModel, context as TabPage };
            ShowContextMenu(parameter);
        }

        private void ShowContextMenu(object[] parameter)
        {
            if (ContextMenuCommand == null || 
                (!ContextMenuCommand.CanExecute(parameter)))
            {
                return;
            }

            ContextMenuCommand.Execute(parameter);
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Returns the localized page title; ConvertStringToOutputType is its inverse. Any value
        /// outside the five types throws ArgumentOutOfRangeException.
        /// </summary>
        public static string ConvertOutputTypeToString(OutputType type)
        {
            switch (type)
            {
                case OutputType.Build:
                    return Properties.Resources.OutputControl_ConvertOutputTypeToString_Build;
                case OutputType.Runtime:
                    return Properties.Resources.OutputControl_ConvertOutputTypeToString_Runtime;
                case OutputType.CallStack:
                    return Properties.Resources.OutputControl_ConvertOutputTypeToString_Call_Stack;
                case OutputType.Breakpoints:
                    return Properties.Resources.OutputControl_ConvertOutputTypeToString_Breakpoints;
                case OutputType.CrossReferences:
                    return Properties.Resources.OutputControl_ConvertOutputTypeToString_Cross_References;
            }
            throw new ArgumentOutOfRangeException("type");
        }

        /// <summary>
        /// Compares with ordinal string equality against the same resources, so only exact titles
        /// map back. Anything else throws ArgumentOutOfRangeException, which GetSelectedTabType
        /// passes on to its caller.
        /// </summary>
        public static OutputType ConvertStringToOutputType(string type)
        {
            if (type == Properties.Resources.OutputControl_ConvertOutputTypeToString_Build)
            {
                return OutputType.Build;
            }
            if (type == Properties.Resources.OutputControl_ConvertOutputTypeToString_Runtime)
            {
                return OutputType.Runtime;
            }
            if (type == Properties.Resources.OutputControl_ConvertOutputTypeToString_Call_Stack)
            {
                return OutputType.CallStack;
            }
            if (type == Properties.Resources.OutputControl_ConvertOutputTypeToString_Breakpoints)
            {
                return OutputType.Breakpoints;
            }
            if (type == Properties.Resources.OutputControl_ConvertOutputTypeToString_Cross_References)
            {
                return OutputType.CrossReferences;
            }
            throw new ArgumentOutOfRangeException("type");
        }

        /// <summary>
        /// Null or empty text, or a null project, is returned unchanged. A leading '#' is removed
        /// and the rest shown as it is; other text is wrapped in the resource format with the
        /// project prefix and the project name. Example: "#Done" becomes "Done".
        /// </summary>
        private string PrepareMessage(ProjectModel project, string message)
        {
            if (string.IsNullOrEmpty(message) || project == null)
            {
                return message;
            }

            if(message[0] == '#')
            {
                return message.Substring(1);             //without Project prefix
            }

            return string.Format(Properties.Resources.OutputControl_PrepareMessage_Format, ProjectMessagePrefix, project.Name, message);
        }

        /// <summary>
        /// Each Clear method marshals itself to the UI thread, so ClearAll can be called from any
        /// thread.
        /// </summary>
        public void ClearAll()
        {
            ClearBuild();
            ClearRuntime();
            ClearCallStack();
            ClearBreakpointsInfo();
            ClearCrossReferencesInfo();
        }

        /// <summary>
        /// Asks each of the five lists to cancel its thread. OnModelVisibleChanged calls this when
        /// the model is hidden.
        /// </summary>
        public void CancelThreads()
        {
            listBoxBuild.CancelThread();
            listBoxRuntime.CancelThread();
           
            listBoxCallStack.CancelThread();
            listBoxBreakpoints.CancelThread();
            listBoxCrossReferences.CancelThread();
        }

        public void StartThreads()
        {
        }

        /// <summary>
        /// Derived from the selected page's title text. With no page selected, Build is reported.
        /// </summary>
        public OutputType GetSelectedTabType()
        {
            if (tabControl.SelectedTab != null)
            {
                return ConvertStringToOutputType(tabControl.SelectedTab.Text);
            }
            return OutputType.Build;
        }

        /// <summary>
        /// A value outside the five cases leaves the selection unchanged.
        /// </summary>
        public void SelectTabByType(OutputType type)
        {
            switch (type)
            {
                case OutputType.Build:
                    SelectBuild();
                    break;
                case OutputType.Runtime:
                    SelectRuntime();
                    break;
                case OutputType.CallStack:
                    SelectCallStack();
                    break;
                case OutputType.Breakpoints:
                    SelectBreakpoints();
                    break;
                case OutputType.CrossReferences:
                    SelectCrossReferences();
                    break;
            }
        }

        #endregion

        #region Show Message

        /// <summary>
        /// Routes to the runtime list while the runtime page is selected, and to the build list for
        /// every other page, including call stack, breakpoints and cross references.
        /// </summary>
        public void ShowMessage(string message)
        {
            if (GetSelectedTabType() == OutputType.Runtime)
            {
                ShowMessageInRuntime(message);
            }
            else
            {
                ShowMessageInBuild(message);
            }
        }

        #endregion

        #region Build

        /// <summary>
        /// Invoke runs the call synchronously on the UI thread and re-enters this method there. The
        /// build page is selected and then its last line.
        /// </summary>
        public void SelectBuild()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(SelectBuild);
                Invoke(d, new object[] { });
            }
            else
            {
                tabControl.SelectedTab = tabPageBuild;
                ListBoxEx.SelectLastListBoxItem(BuildHandle);
            }
        }

        public ListBox BuildListBox
        {
            get
            {
                return listBoxBuild;
            }
        }

        /// <summary>
        /// Reading Handle creates the list's window if it does not exist yet. These handles are
        /// what the ListBoxEx static helpers, the model and the middleware work on.
        /// </summary>
        public IntPtr BuildHandle
        {
            get
            {
                return listBoxBuild.Handle;
            }
        }

        /// <summary>
        /// Clears the list's pending message queue as well as its items, then repaints. Marshals to
        /// the UI thread first, like every other mutator here.
        /// </summary>
        public void ClearBuild()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(ClearBuild);
                Invoke(d, new object[] { });
            }
            else
            {
                listBoxBuild.ClearMessageQueue();
                listBoxBuild.Items.Clear();
                listBoxBuild.Update();
            }
        }

        /// <summary>
        /// Reads through the native handle rather than the Items collection, as GetBuildText does.
        /// </summary>
        public int GetBuildLinesNumber()
        {
            return ListBoxEx.GetListBoxItemsCount(BuildHandle);
        }

        public string GetBuildText()
        {
            return ListBoxEx.GetListBoxText(BuildHandle);
        }

        /// <summary>
        /// Marshals to the UI thread. The clear message, compared case-insensitively, empties the
        /// list instead of being added to it.
        /// </summary>
        public void ShowMessageInBuild(string message)
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackString(ShowMessageInBuild);
                Invoke(d, new object[] { message });
            }
            else
            {
                if (string.Compare(ClearOutputMessageIn, message, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    ClearBuild();
                }
                else
                {
                    listBoxBuild.AddTextItem(message, true);
                }
            }
        }

        /// <summary>
        /// Order matters: the project name is stored on the build page first, for BuildDoubleClick
        /// to resolve the project later. The page is then selected and cleared before the
        /// in-progress line is added.
        /// </summary>
        public void StartBuildMessage(ProjectModel project)
        {
            tabPageBuild.LastProjectName = project.Name;
            SelectBuild();
            ClearBuild();
            ShowMessageInBuild(string.Format(Properties.Resources.OutputControl_StartBuildMessage_Build_in_progress, ProjectMessagePrefix, project.Name));
        }

        #endregion

        #region Run Time

        /// <summary>
        /// Passes the project's middleware client and the runtime list's handle to the marshalling
        /// overload.
        /// </summary>
        public void PrepareRuntime(ProjectModel project, bool switchOutput)
        {
            PrepareRuntime(project.MiddlewareClient, RuntimeHandle, switchOutput);
        }

        /// <summary>
        /// Clears the runtime list, writes a start line, then subscribes the middleware client's
        /// log to hWndRuntime. The runtime, call stack and breakpoints pages take the current
        /// Project's name (empty when there is none), not the name of the project passed to the
        /// other overload.
        /// </summary>
        public void PrepareRuntime(uint mwClient, IntPtr hWndRuntime, bool switchOutput)
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackInitRuntime(PrepareRuntime);
                Invoke(d, new object[] { mwClient, hWndRuntime, switchOutput });
            }
            else
            {
                if (switchOutput)
                {
                    tabControl.SelectedTab = tabPageRuntime;
                }
                tabPageRuntime.LastProjectName = tabPageCallStack.LastProjectName = tabPageBreakpoints.LastProjectName = Project != null ? Project.Name : string.Empty;
                listBoxRuntime.ClearMessageQueue();
                listBoxRuntime.Items.Clear();
                listBoxRuntime.Update();
                listBoxRuntime.Items.Add(string.Format(Properties.Resources.OutputControl_PrepareRuntime_Application_started, ProjectMessagePrefix, tabPageRuntime.LastProjectName));
                // The last argument is IntPtr.Zero here. UninitializeRuntime also passes zero in
                // place of the window handle.
                Wrappers.K5.MW.SubscribeToLog(mwClient, hWndRuntime, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Marshals to the UI thread, then subscribes the client's log with a zero window handle in
        /// place of the runtime list.
        /// </summary>
        public void UninitializeRuntime(uint mwClient)
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackUnInitRuntime(UninitializeRuntime);
                Invoke(d, new object[] { mwClient });
            }
            else
            {
                Wrappers.K5.MW.SubscribeToLog(mwClient, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Same pattern as SelectBuild, applied to the runtime page.
        /// </summary>
        public void SelectRuntime()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(SelectRuntime);
                Invoke(d, new object[] { });
            }
            else
            {
                tabControl.SelectedTab = tabPageRuntime;
                ListBoxEx.SelectLastListBoxItem(RuntimeHandle);
            }
        }

        public ListBox RuntimeListBox
        {
            get
            {
                return listBoxRuntime;
            }
        }

        public IntPtr RuntimeHandle
        {
            get
            {
                return listBoxRuntime.Handle;
            }
        }

        /// <summary>
        /// Same clearing sequence as ClearBuild, applied to the runtime list.
        /// </summary>
        public void ClearRuntime()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(ClearRuntime);
                Invoke(d, new object[] { });
            }
            else
            {
                listBoxRuntime.ClearMessageQueue();
                listBoxRuntime.Items.Clear();
                listBoxRuntime.Update();
            }
        }

        public int GetRuntimeLinesNumber()
        {
            return ListBoxEx.GetListBoxItemsCount(RuntimeHandle);
        }

        public string GetRuntimeText()
        {
            return ListBoxEx.GetListBoxText(RuntimeHandle);
        }

        /// <summary>
        /// Same clear-message check as ShowMessageInBuild, applied to the runtime list.
        /// </summary>
        public void ShowMessageInRuntime(string message)
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackString(ShowMessageInRuntime);
                Invoke(d, new object[] { message });
            }
            else
            {
                if (string.Compare(ClearOutputMessageIn, message, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    ClearRuntime();
                }
                else
                {
                    listBoxRuntime.AddTextItem(message, true);
                }
            }
        }
        #endregion

        #region CallStack

        /// <summary>
        /// Same pattern as SelectBuild, applied to the call stack page.
        /// </summary>
        public void SelectCallStack()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(SelectCallStack);
                Invoke(d, new object[] { });
            }
            else
            {
                tabControl.SelectedTab = tabPageCallStack;
                ListBoxEx.SelectLastListBoxItem(CallStackHandle);
            }
        }

        public ListBox CallStackListBox
        {
            get
            {
                return listBoxCallStack;
            }
        }

        public IntPtr CallStackHandle
        {
            get
            {
                return listBoxCallStack.Handle;
            }
        }

        public void ClearCallStack()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(ClearCallStack);
                Invoke(d, new object[] { });
            }
            else
            {
                listBoxCallStack.ClearMessageQueue();
                listBoxCallStack.Items.Clear();
                listBoxCallStack.Update();
            }
        }

        public int GetCallStackLinesNumber()
        {
            return ListBoxEx.GetListBoxItemsCount(CallStackHandle);
        }

        public string GetCallStackText()
        {
            return ListBoxEx.GetListBoxText(CallStackHandle);
        }

        /// <summary>
        /// Unlike the build and runtime variants, no clear-message check is made; the text is
        /// always added.
        /// </summary>
        public void ShowMessageInCallStack(string message)
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackString(ShowMessageInCallStack);
                Invoke(d, new object[] { message });
            }
            else
            {
                listBoxCallStack.AddTextItem(message, true);
            }
        }
        #endregion

        #region Breakpoints

        /// <summary>
        /// Selects the page only and leaves the list selection as it is, unlike SelectBuild.
        /// </summary>
        public void SelectBreakpoints()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(SelectBreakpoints);
                Invoke(d, new object[] { });
            }
            else
            {
                tabControl.SelectedTab = tabPageBreakpoints;                
            }
        }

        public void ClearBreakpointsInfo()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(ClearBreakpointsInfo);
                Invoke(d, new object[] { });
            }
            else
            {
                listBoxBreakpoints.ClearMessageQueue();
                listBoxBreakpoints.Items.Clear();
                listBoxBreakpoints.Update();
            }
        }

        /// <summary>
        /// Ignores a string already in the list, so a repeated SetBreakpoint event adds no
        /// duplicate.
        /// </summary>
        public void AddBreakpointInfo(string data)
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackString(AddBreakpointInfo);
                Invoke(d, new object[] { data });
            }
            else
            {
                if(listBoxBreakpoints.Items.Contains(data))
                {
                    return;
                }
                listBoxBreakpoints.AddTextItem(data, true);
            }
        }

        /// <summary>
        /// Removes the matching string. A string not in the list is ignored.
        /// </summary>
        public void RemoveBreakpointInfo(string data)
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackString(RemoveBreakpointInfo);
                Invoke(d, new object[] { data });
            }
            else
            {
                if (!listBoxBreakpoints.Items.Contains(data))
                {
                    return;
                }
                listBoxBreakpoints.Items.Remove(data);
            }
        }

        /// <summary>
        /// Rebuilds the list from the current Project's Breakpoints key/value collection, using
        /// each breakpoint's GetBreakpointInfo(false) text, the same text
        /// SelectBreakpointByLocation looks up. It then selects the first line. With no project or
        /// no breakpoints, the list stays empty.
        /// </summary>
        public void FillBreakpointsList()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(FillBreakpointsList);
                Invoke(d, new object[] { });
            }
            else
            {
                listBoxBreakpoints.ClearMessageQueue();
                listBoxBreakpoints.Items.Clear();
                listBoxBreakpoints.Update();

                if(Project == null || Project.Breakpoints == null || Project.Breakpoints.Count == 0)
                {
                    return;
                }

                foreach (var bp in Project.Breakpoints)
                {
                    listBoxBreakpoints.AddTextItem(bp.Value.GetBreakpointInfo(false), false);
                }
                ListBoxEx.SelectFirstListBoxItem(listBoxBreakpoints.Handle);
            }
        }

        /// <summary>
        /// Accepts a ProgramModel, or the Program of a ProgramContainer. Any other context, or
        /// null, is ignored.
        /// </summary>
        private void SelectBreakpointByContext(object context)
        {
            ProgramModel program = null;
            if(context is ProgramModel)
            {
                program = context as ProgramModel;
            }
            else if(context is ProgramContainer)
            {
                program = (context as ProgramContainer).Program;
            }

            if (program == null)
            {
                return;
            }
            SelectBreakpointByLocation(program.BreakpointContext);
        }

        /// <summary>
        /// Takes the breakpoint at the program's breakpoint context and builds its info text. A
        /// missing location, a missing breakpoint or blank text stops here.
        /// </summary>
        private void SelectBreakpointByLocation(BreakpointLocation location)
        {
            if (location == null)
            {
                return;
            }
            var bp = location.Breakpoint;
            if (bp == null)
            {
                return;
            }

            string debuggingData = bp.GetBreakpointInfo(false);
            if (string.IsNullOrWhiteSpace(debuggingData))
            {
                return;
            }

            SelectBreakpointByDebuggingData(debuggingData);
        }

        /// <summary>
        /// Selects the line only when the exact string is present. Any exception from the selection
        /// is caught and ignored.
        /// </summary>
        public void SelectBreakpointByDebuggingData(string data)
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackString(SelectBreakpointByDebuggingData);
                Invoke(d, new object[] { data });
            }
            else
            {
                try
                {
                    if(listBoxBreakpoints.Items.Contains(data))
                    {
                        listBoxBreakpoints.SelectedItem = data;
                    }                   
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Keeps the breakpoints list in step with the project's debugging status. Delete-all
        /// clears it, delete removes one line, set adds a line only when the stepping location is
        /// not blank, and a step position selects the matching line. Other events and a null
        /// dbgParams are ignored.
        /// </summary>
        private void ProjectDebuggingEvent(ProjectModel sender, uint comStatus, uint appStatus, DebuggingParams dbgParams)
        {
            if (dbgParams == null)
            {
                return;
            }

            switch (dbgParams.DebuggingEvent)
            {
                case DebuggingEvent.DelAllBreakpoints:
                    ClearBreakpointsInfo();
                    break;
                case DebuggingEvent.DelBreakpoint:
                    RemoveBreakpointInfo(dbgParams.DebuggingData);
                    break;
                case DebuggingEvent.SetBreakpoint:
                    if (!string.IsNullOrWhiteSpace(dbgParams.GetSteppingLocation()))
                    {
                        AddBreakpointInfo(dbgParams.DebuggingData);
                    }
                    break;
                case DebuggingEvent.SetStepPos:
                    SelectBreakpointByDebuggingData(dbgParams.DebuggingData);
                    break;
            }
        }

        #endregion

        #region CrossReferences

        public ListBox CrossReferencesListBox
        {
            get
            {
                return listBoxCrossReferences;
            }
        }

        public IntPtr CrossReferencesHandle
        {
            get
            {
                return listBoxCrossReferences.Handle;
            }
        }

        /// <summary>
        /// Selects the page only; the cross-reference selection is set separately by the
        /// OutputCrossRefSelect event or line navigation.
        /// </summary>
        public void SelectCrossReferences()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(SelectCrossReferences);
                Invoke(d, new object[] { });
            }
            else
            {
                tabControl.SelectedTab = tabPageCrossReferences;
            }
        }

        /// <summary>
        /// Clearing does not reset LastProjectName; the next '&gt;' line replaces it.
        /// </summary>
        public void ClearCrossReferencesInfo()
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackVoid(ClearCrossReferencesInfo);
                Invoke(d, new object[] { });
            }
            else
            {
                listBoxCrossReferences.ClearMessageQueue();
                listBoxCrossReferences.Items.Clear();
                listBoxCrossReferences.Update();
            }
        }

        /// <summary>
        /// A line that starts with '&gt;' and is longer than one character is a project marker: the
        /// rest becomes the page's LastProjectName, which the navigation methods use to resolve the
        /// project, and the line is not shown. Example: "&gt;Plant1" sets "Plant1". A lone "&gt;"
        /// is shown as text, and null or empty input is ignored.
        /// </summary>
        public void AddCrossReferencesInfo(string data)
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackString(AddCrossReferencesInfo);
                Invoke(d, new object[] { data });
            }
            else
            {
                if (string.IsNullOrEmpty(data))
                {
                    return;
                }

                if (data[0] == '>' && data.Length > 1)
                {
                    tabPageCrossReferences.LastProjectName = data.Substring(1);
                }
                else
                {
                    listBoxCrossReferences.AddTextItem(data, true);
                }
            }

        }

        /// <summary>
        /// Removes the matching string. A string not in the list is ignored.
        /// </summary>
        public void RemoveCrossReferencesInfo(string data)
        {
            if (this.InvokeRequired)
            {
                var d = new CrossThreadCallbackString(RemoveCrossReferencesInfo);
                Invoke(d, new object[] { data });
            }
            else
            {
                if (!listBoxCrossReferences.Items.Contains(data))
                {
                    return;
                }
                listBoxCrossReferences.Items.Remove(data);
            }
        }

        /// <summary>
        /// Clears the list, then runs the command with the project and an empty List&lt;string&gt;
        /// for the command to fill. Each result line goes through AddCrossReferencesInfo, so '&gt;'
        /// markers set the project. If CanExecute refuses, the list stays cleared.
        /// </summary>
        public void ExecuteCrossReferences(ProjectModel project, ICommand command)
        {
            if (project == null || command == null)
            {
                return;
            }

            ClearCrossReferencesInfo();

            var result = new List<string>();
            object[] parameters = { project, result };
            if (command.CanExecute(parameters))
            {
                command.Execute(parameters);

                foreach (var line in result)
                {
                    AddCrossReferencesInfo(line);
                }
            }
        }

        #endregion

        #region Delegates
        /// <summary>
        /// Signatures for the Invoke calls that re-enter public methods on the UI thread; each
        /// matches the parameters of the method it wraps.
        /// </summary>
        private delegate void CrossThreadCallbackVoid();
        private delegate void CrossThreadCallbackString(string msg);
        private delegate void CrossThreadCallbackInitRuntime(uint mwClient, IntPtr hWndRuntime, bool switchOutput);
        private delegate void CrossThreadCallbackUnInitRuntime(uint mwClient);
        #endregion

        #region IHelpService implementation

        /// <summary>
        /// The runtime page with a selected line that parses as a runtime error gives the
        /// runtime-errors key, and the cross-reference page gives its own key. Every other case,
        /// including the runtime page with no parseable selection, gives the output tab key.
        /// </summary>
        public string HelpKey
        {
           get
            {
                OutputType outputType = GetSelectedTabType();
                switch(outputType)
                {
                    case OutputType.Runtime:
                        {
                            string message;
                            string program;
                            if (GetSelectedRuntimeErrorMessage(out message, out program))  //means some text selected in list
                            {
                                return ProgrammingModel.PrintHelpKeyForIEC(RuntimeErrors);
                            }
                            else
                            {
                                return ProgrammingModel.PrintHelpKeyForIEC(OutputTab);
                            }
                        }
                    case OutputType.CrossReferences:
                        return ProgrammingModel.PrintHelpKeyForIEC(CrossRefTab);
                    default:
                        return ProgrammingModel.PrintHelpKeyForIEC(OutputTab);
                }
            }
        }

        #endregion
    }
}
