/*
 * Hosts the program editor tabs and watch panel of a WPF control, and routes edit commands,
 * tab-model changes, debugger notifications and Messenger events to the matching editor. Setting
 * ViewModel binds the control and hooks copy, cut, paste, undo, redo and print. Setting ToolModel
 * hooks project, download, breakpoint and debugger events, then hands the tool model to the view
 * model and hooks the program tabs model; those last steps run only if ViewModel is already set,
 * so ViewModel must be assigned first. Every file reaches the screen through the two OpenDocument
 * overloads. These create or select an editor page on the UI dispatcher, load the file and hook
 * the editor's events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.Model;
using SyreLio.Core.Programs;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.Tree;
using SyreLio.DriveProgramming.Command;
using SyreLio.DriveProgramming.Debugger;
using SyreLio.DriveProgramming.Debugger.SimpleIQDebugger;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.DriveProgramming.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Core.UI;
using SyreLio.Core.Messages;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using Avelon = SyreLio.DriveProgramming.Editing.Avelon;
using DraleLix.Drive.EASComponents.DriveCompiler;
using Common.Logging;
using SyreLio.DriveProgramming.View.Properties;
using SyreLio.View.Tools;
using SyreLio.Tools.Model;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using Microsoft.Practices.Prism.Events;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using UserControl = System.Windows.Controls.UserControl;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// Interaction logic for DriveProgrammingView1.xaml
    /// </summary>
    public partial class DriveProgrammingView1 : UserControl, IToolView, IHelpService, IToolViewWithTreeModels
    {
        /// <summary>
        /// Shared logger for errors caught while opening documents.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DriveProgrammingView1));

        /// <summary>
        /// The current view model, also used as DataContext and handed to the editor tab control.
        /// </summary>
        private DriveProgrammingViewModel _viewModel;
        /// <summary>
        /// Stored already cast, so an IToolModel of any other type is kept as null.
        /// </summary>
        private DriveUPtoolModel _toolModel;
        /// <summary>
        /// Tree models that receive the tool model, in whatever order TreeModels and ToolModel are
        /// set.
        /// </summary>
        private IList<ITreeModel> _treeModels;

        #region Ctor

        /// <summary>
        /// The two Messenger subscriptions are made once per instance and do not depend on either
        /// model. Their handlers check _toolModel before they act.
        /// </summary>
        public DriveProgrammingView1()
        {
            InitializeComponent();
            // GoToLineNotification payloads are either ILocationInFile or CompileResponse;
            // OnGoToLine handles both.
            Messenger.Instance.GetEvent<GoToLineNotification>().Subscribe(OnGoToLine);
            // Ctrl+S in an editor publishes SaveFileNotification with that editor.
            Messenger.Instance.GetEvent<SaveFileNotification>().Subscribe(OnSaveFile);
        }

        #endregion

        #region Properties
        
        public DriveProgrammingViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // Handlers are removed from the old view model before replacing it, so a swap does
                // not leave them firing twice; this also unhooks the program tabs model.
                if (_viewModel != null)
                {
                    UnregisterViewModelEvents();
                }

                _viewModel = value;
                DataContext = _viewModel;
                editorViewControl1.ViewModel = _viewModel;

                if (_viewModel != null)
                {
                    RegisterViewModelEvents();
                    // Each non-null view model gets a fresh WatchViewModel, set both on the view
                    // model and as the watch panel's DataContext.
                    watchView1.DataContext = ViewModel.WatchViewModel = new WatchViewModel(ViewModel);
                }

            }
        }

        /// <summary>
        /// The page selected in the view model, or null when there is no view model.
        /// </summary>
        private IProgramEditorModel ActivePage
        {
            get
            {
                if (ViewModel != null)
                    return ViewModel.SelectedEditorModel;
                return null;
            }
        }
        
        /// <summary>
        /// Looked up again from editorViewControl1 on every read, so it follows whichever page is
        /// selected at that moment; null when no page is selected.
        /// </summary>
        private IEditor ActiveEditor
        {
            get
            {
                if (ActivePage == null)
                    return null;
                return editorViewControl1.GetEditor(ActivePage);
            }
        }

        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                // Assigning the same instance again returns early, so its events are not added a
                // second time.
                if (_toolModel != null && _toolModel == value)
                {
                    return;
                }

                if (_toolModel != null && _toolModel != value)
                {
                    UnregisterToolModelEvents();
                }

                // The tree models are updated even when the result is null, so they never keep an
                // earlier tool model.
                _toolModel = value as DriveUPtoolModel;
                SetToolModelInTreeModels();

                if (_toolModel != null)
                {
                    RegisterToolModelEvents();
                    // Without a view model, the view model's ToolModel, the tab-model handlers and
                    // NewMessage are not wired here, and the ViewModel setter does not wire them
                    // later.
                    if (ViewModel != null)
                    {
                        ViewModel.ToolModel = _toolModel;
                        RegisterProgramTabModelEvents();
                        // Relays the watch panel's add and remove requests to the debugger through
                        // watchControl1_NewMessage.
                        ViewModel.NewMessage += new MessageHandler(watchControl1_NewMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a DebuggerVariableManage message into WATCH_VARIABLE when AddVariable is set, or
        /// REM_WATCH_VARIABLE otherwise. Other message types are ignored. Nothing is sent when the
        /// tool model, debug model or debugger is missing.
        /// </summary>
        private void watchControl1_NewMessage(BaseMessage message)
        {
            switch (message.MessageType)
            {
                case MessageType.DebuggerVariableManage:
                    DebuggerVariableManage dtmv = message as DebuggerVariableManage;

                    if (dtmv != null)
                    {
                        // Arguments go in a fixed order: the variable name as a String, then the
                        // hex-display flag as a bool.
                        ICallArg[] args = new ICallArg[] { new CallArg() { ArgValue = dtmv.VarName, TypeofArg = typeof(String) }, new CallArg() { ArgValue = dtmv.HexView, TypeofArg = typeof(bool) } };

                        if (_toolModel != null && _toolModel.DebugModel != null && _toolModel.DebugModel.Debugger != null)
                        {
                            if (dtmv.AddVariable)
                            {
                                _toolModel.DebugModel.Debugger.SendDebugCommand(DebugCommandID.WATCH_VARIABLE, args);
                            }
                            else
                            {
                                _toolModel.DebugModel.Debugger.SendDebugCommand(DebugCommandID.REM_WATCH_VARIABLE, args);
                            }
                        }
                    }

                    break;
            }
        }
        #endregion

        #region Tool model events

        /// <summary>
        /// The three plain += subscriptions rely on the ToolModel setter's same-instance check to
        /// avoid doubles. The debugger events are removed before being added, so they are never
        /// hooked twice.
        /// </summary>
        private void RegisterToolModelEvents()
        {
            _toolModel.OnActiveProjectChanged += _toolModel_OnActiveProjectChanged;
            _toolModel.OnDownloadFinished += _toolModel_OnDownloadFinished;
            _toolModel.OnBreakpointAdded += editor_OnBreakpointAdded;
            
            _toolModel.OnDebugModel_CurrentFileOrLineChanged -= OnCurrentFileOrLineChanged;
            _toolModel.OnDebugModel_CurrentFileOrLineChanged += OnCurrentFileOrLineChanged;
            
            _toolModel.OnDebugModel_DebuggerStatusChanged -= OnDebuggerStatusChanged;
            _toolModel.OnDebugModel_DebuggerStatusChanged += OnDebuggerStatusChanged;
        }

        /// <summary>
        /// Runs on the UI dispatcher. It targets the editor of the project being debugged and falls
        /// back to the active editor. Status Paused, for example, clears the break line and leaves
        /// the text editable. Running keeps the break line and makes the editor read-only.
        /// </summary>
        private void OnDebuggerStatusChanged(DebuggerStatuses status)
        {
            DispatchService.Invoke(() =>
                {
                    IEditor editor = _toolModel.GetEditor(_toolModel.DebugModel.ProjectModel);
                    if (editor == null)
                    {
                        editor = ActiveEditor;
                    }
                    if (editor != null)
                    {
                        // These three states clear the highlighted break line. A hit line is then
                        // shown again through editor_OnBreakpointAdded.
                        if (status == DebuggerStatuses.Paused ||
                            status == DebuggerStatuses.Initializing || 
                            status == DebuggerStatuses.Ready)
                        {
                            editor.BreakLine = -1;
                        }

                        // Editing is blocked while the target is Ready, Running, Stepping or
                        // Stopping. Paused, Initializing and any other status leave the editor
                        // writable.
                        switch (status)
                        {
                            case DebuggerStatuses.Ready:
                            case DebuggerStatuses.Running:
                            case DebuggerStatuses.Stepping:
                            case DebuggerStatuses.Stopping:
                                editor.ReadOnly = true;
                                break;
                            default:
                                editor.ReadOnly = false;
                                break;
                        }

                    }
                });
        }

        private void _toolModel_OnDownloadFinished(IUploadDownloadModel data)
        {
        }

        /// <summary>
        /// Mirrors RegisterToolModelEvents so an old tool model stops driving this view.
        /// </summary>
        private void UnregisterToolModelEvents()
        {
            _toolModel.OnActiveProjectChanged -= _toolModel_OnActiveProjectChanged;
            _toolModel.OnDownloadFinished -= _toolModel_OnDownloadFinished;
            _toolModel.OnBreakpointAdded -= editor_OnBreakpointAdded;

            _toolModel.OnDebugModel_CurrentFileOrLineChanged -= OnCurrentFileOrLineChanged;
            _toolModel.OnDebugModel_DebuggerStatusChanged -= OnDebuggerStatusChanged;
        }

        #endregion

        #region View model events

        /// <summary>
        /// Forwards the view model's top-bar commands to the active editor.
        /// </summary>
        private void RegisterViewModelEvents()
        {
            if (ViewModel != null)
            {
                ViewModel.CopyCommandEvent += _viewModel_CopyCommandEvent;
                ViewModel.CutCommandEvent += _viewModel_CutCommandEvent;
                ViewModel.PasteCommandEvent += _viewModel_PasteCommandEvent;
                ViewModel.UndoCommandEvent += _viewModel_UndoCommandEvent;
                ViewModel.RedoCommandEvent += _viewModel_RedoCommandEvent;
                ViewModel.PrintCommandEvent += _viewModel_PrintCommandEvent;
            }
        }

        /// <summary>
        /// Also unhooks the program tabs model, whose handlers were added by the ToolModel setter.
        /// </summary>
        private void UnregisterViewModelEvents()
        {
            if (ViewModel != null)
            {
                ViewModel.CopyCommandEvent -= _viewModel_CopyCommandEvent;
                ViewModel.CutCommandEvent -= _viewModel_CutCommandEvent;
                ViewModel.PasteCommandEvent -= _viewModel_PasteCommandEvent;
                ViewModel.UndoCommandEvent -= _viewModel_UndoCommandEvent;
                ViewModel.RedoCommandEvent -= _viewModel_RedoCommandEvent;
                ViewModel.PrintCommandEvent -= _viewModel_PrintCommandEvent;

                UnregisterProgramTabModelEvents();
            }
        }

        /// <summary>
        /// After hooking, the load handler runs at once so files already in the tabs model open
        /// without waiting for OnProgramTabsModelLoaded.
        /// </summary>
        private void RegisterProgramTabModelEvents()
        {
            if (ProgrammingToolModel != null)
            {
                ProgramTabsModel programTabsModel = ProgrammingToolModel.ProgramTabsModel;
                programTabsModel.OnFileAdded += _viewModel_OnProgrammingTabsModelEditorAdded;
                programTabsModel.OnTopFileChanging += programTabsModel_OnTopFileChanging;
                programTabsModel.OnTopFileChanged += programTabsModel_OnTopFileChanged;
                programTabsModel.OnProgramTabsModelLoaded += _viewModel_OnProgrammingTabsModelLoaded;
                programTabsModel.OnFileRemoved += _viewModel_OnProgrammingTabsModelEditorRemoved;
                
                _viewModel_OnProgrammingTabsModelLoaded(programTabsModel);
            }
        }

        /// <summary>
        /// Removes the handlers added by RegisterProgramTabModelEvents and the per-model line
        /// handlers added when files opened.
        /// </summary>
        private void UnregisterProgramTabModelEvents()
        {
            if (ProgrammingToolModel != null)
            {
                ProgramTabsModel programTabsModel = ProgrammingToolModel.ProgramTabsModel;
                programTabsModel.OnFileAdded -= _viewModel_OnProgrammingTabsModelEditorAdded;
                programTabsModel.OnTopFileChanging -= programTabsModel_OnTopFileChanging;
                programTabsModel.OnTopFileChanged -= programTabsModel_OnTopFileChanged;
                programTabsModel.OnProgramTabsModelLoaded -= _viewModel_OnProgrammingTabsModelLoaded;
                programTabsModel.OnFileRemoved -= _viewModel_OnProgrammingTabsModelEditorRemoved;

                // Unhooks CurrentLineChangeEvent and clears IsRegistered, so it is hooked again
                // the next time the model is registered.
                foreach (IProgramEditorModel programEditorModel in programTabsModel.EditorModelMap.Keys)
                {
                    programEditorModel.CurrentLineChangeEvent -= programEditorModel_CurrentLineChangeEvent;
                    programEditorModel.IsRegistered = false;
                }
            }
        }

        #endregion

        #region Top command

        #region Copy, Cut, Paste, Undo, Redo, Print, Save, SaveAll

        /// <summary>
        /// Prints the active editor's document; without an active editor nothing happens.
        /// </summary>
        void _viewModel_PrintCommandEvent(object sender, EventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }

            ActiveEditor.Print();
        }

        /// <summary>
        /// Copies only when the editor reports it can, so an empty selection is left alone.
        /// </summary>
        private void _viewModel_CopyCommandEvent(object sender, EventArgs args)
        {
            if (ActiveEditor == null)
            {
                return;
            }

            if (ActiveEditor.CanCopy)
            {
                ActiveEditor.Copy();
            }
        }

        private void _viewModel_CutCommandEvent(object sender, EventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }

            if (ActiveEditor.CanCut)
            {
                ActiveEditor.Cut();
            }
        }

        /// <summary>
        /// Pastes through the editor's own insert rather than a native paste. A clipboard that
        /// cannot be read ends the paste silently, and empty clipboard text inserts nothing.
        /// </summary>
        private void _viewModel_PasteCommandEvent(object sender, EventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }

            if (ActiveEditor.CanPaste)
            {
                string textFromClipboard = string.Empty; 

                try
                {
                    // WPF clipboard access can throw when another process holds the clipboard;
                    // that case returns without changing the text.
                    textFromClipboard = System.Windows.Clipboard.GetText();
                }
                catch
                {
                    return;
                }
                
                if (!string.IsNullOrEmpty(textFromClipboard))
                {
                    // A selection is cut before the insert, so the pasted text replaces it. The
                    // clipboard text is put back afterwards.
                    if (!string.IsNullOrEmpty(ActiveEditor.SelectedText))
                    {
                        ActiveEditor.Cut();
                        try
                        {
                            System.Windows.Clipboard.SetText(textFromClipboard);
                        }
                        catch
                        {
                        }
                    }

                    ActiveEditor.InsertText(textFromClipboard);
                }
            }
        }

        /// <summary>
        /// After undoing, the top file's model gets fresh CanUndo and CanRedo values so the command
        /// buttons update.
        /// </summary>
        private void _viewModel_UndoCommandEvent(object sender, EventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }

            if (ActiveEditor.CanUndo)
            {
                ActiveEditor.Undo();

                UpdateUndoRedoUI(ActiveEditor);
            }
        }

        private void _viewModel_RedoCommandEvent(object sender, EventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }

            if (ActiveEditor.CanRedo)
            {
                ActiveEditor.Redo();

                UpdateUndoRedoUI(ActiveEditor);
            }
        }

        /// <summary>
        /// Writes the editor's undo and redo state into the model of the tabs model's TopFile,
        /// which is taken to be the file in the given editor. With no top-file model or a null
        /// editor, the flags stay as they were.
        /// </summary>
        private void UpdateUndoRedoUI(IEditor editor)
        {
            IProgramEditorModel programEditorModel = ProgrammingToolModel.ProgramTabsModel.GetEditorModel(ProgrammingToolModel.ProgramTabsModel.TopFile);

            if (programEditorModel == null)
            {
                return;
            }

            if (editor != null)
            {
                programEditorModel.CanUndo = editor.CanUndo;
                programEditorModel.CanRedo = editor.CanRedo;
            }
        }

        private void _viewModel_OnBeforeSingleSave(object sender, EventArgs args)
        {
            if (ActiveEditor == null)
            {
                return;
            }

            if (ActiveEditor.IsTextChanged)
            {
                ActiveEditor.Save();
                ActivePage.IsChanged = false;
            }
        }

        #endregion

        #endregion

        #region Program tab model events

        /// <summary>
        /// Handles a file added to the tabs model. IsRegistered makes sure the line handler is
        /// attached only once per model. The file is then opened, and the active editor's text is
        /// copied into EditorContent. Finally the breakpoints of the owning project are refreshed
        /// so their markers appear.
        /// </summary>
        private void _viewModel_OnProgrammingTabsModelEditorAdded(IProgramEditorModel pem)
        {
            if (!pem.IsRegistered)
            {
                pem.IsRegistered = true;
                pem.CurrentLineChangeEvent += programEditorModel_CurrentLineChangeEvent;
            }

            OpenDocument(pem);

            if (ActiveEditor != null)
            {
                pem.EditorContent = ActiveEditor.Text;
            }

            DriveProjectModel projectModel = _toolModel.GetProjectModel(pem);
            _toolModel.RefreshBreakpoints(projectModel);
        }

        /// <summary>
        /// Moves the caret to the model's line and column and selects that line in the active
        /// editor. A CurrentLine of 0 or less is ignored.
        /// </summary>
        private void programEditorModel_CurrentLineChangeEvent(IProgramEditorModel editorModel)
        {
            if (editorModel != null && ActiveEditor != null)
            {
                if (editorModel.CurrentLine > 0)
                {
                    ActiveEditor.SetCaret(editorModel.CurrentLine, editorModel.CurrentColumn);
                    ActiveEditor.SelectLine(editorModel.CurrentLine);
                }
            }
        }

        private void programEditorModel_OnRemoveAllIndicators(object sender, EventArgs e)
        {
            DispatchService.Invoke(() =>
                {
                    IEditor editor = sender as IEditor;
                    if (editor == null)
                    {
                        editor = ActiveEditor;
                    }
                    if (editor != null)
                    {
                        editor.RemoveAllIndicators();
                    }
                });
        }

        private void programEditorModel_OnBreakpointRemoved(IProgramEditorModel editorModel, Breakpoint brp)
        {
            DispatchService.Invoke(() =>
            {
                try
                {
                    if (ActiveEditor != null)
                    {
                        ActiveEditor.RemoveIconBookmark(brp.Line);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            });
        }

        private void editor_OnBreakpointAdded(IEditor editor, Breakpoint brp)
        {
            
            DispatchService.Invoke(() =>
                {
                    if (editor != null && brp.Line >= 1)
                    {
                        editor.RemoveIconBookmark(brp.Line);
                        switch (brp.Status)
                        {
                            case BreakpointStatus.Hit:
                                editor.BreakLine = brp.Line;
                                break;
                            case BreakpointStatus.Pending:
                                editor.SetIndicator(brp.Line, IndicatorType.BreakpointPending);
                                break;
                            case BreakpointStatus.Fail:
                                editor.SetIndicator(brp.Line, IndicatorType.BreakpointError);
                                break;
                            case BreakpointStatus.AddtoBreaklist:
                                editor.BreakLine = brp.Line;
                                break;
                        }

                        // The line must be below the editor's line count for SetBreakLine;
                        // otherwise only Refresh runs.
                        if (editor.Lines.Count() > brp.Line)
                        {
                            if (brp.Status == BreakpointStatus.Pending ||
                                brp.Status == BreakpointStatus.Fail)
                            {
                                return;
                            }
                            
                            editor.SetBreakLine(brp.Line);
                        }
                        editor.Refresh();
                    }
                });
        }

        /// <summary>
        /// Handles a file closed in the tabs model. The line handler and the page editor's margin,
        /// tooltip, find and text handlers are detached before the tab closes. Clearing
        /// IsRegistered lets the model be hooked again if it is reopened.
        /// </summary>
        private void _viewModel_OnProgrammingTabsModelEditorRemoved(IProgramEditorModel pem)
        {
            if (pem != null)
            {
                pem.CurrentLineChangeEvent -= programEditorModel_CurrentLineChangeEvent;
                pem.IsRegistered = false;
               
                EditorTabItem page = editorViewControl1.GetPage(pem);
                if (page != null)
                {
                    if (page.Editor != null)
                    {
                        page.Editor.OnMarginClick -= Editor_OnMarginClick;
                        page.Editor.OnTooltipRequest -= Editor_OnTooltipRequest;
                        page.Editor.OnFindInFile -= Editor_OnFindInFile;
                        page.Editor.TextChanged -= Editor_TextChanged;
                    }
                }

                editorViewControl1.CloseTab(pem);
            }
        }

        /// <summary>
        /// Opens every file listed in the tabs model, hooking each model's line handler once.
        /// Afterwards, if a top file is set, the top-file handler runs so the tool model's selected
        /// tab matches it.
        /// </summary>
        private void _viewModel_OnProgrammingTabsModelLoaded(ProgramTabsModel model)
        {
            foreach (IProgramEditorModel programEditorModel in model.EditorModelMap.Keys)
            {
                if (programEditorModel != null)
                {
                    if (!programEditorModel.IsRegistered)
                    {
                        programEditorModel.IsRegistered = true;
                        programEditorModel.CurrentLineChangeEvent += programEditorModel_CurrentLineChangeEvent;
                    }
                    // Opening by path goes through OpenDocument(string). For a model the editor
                    // control already knows, this also runs the file-added handler and refreshes
                    // breakpoints.
                    OpenDocument(programEditorModel.FilePath);
                    if (ActiveEditor != null)
                    {
                        programEditorModel.EditorContent = ActiveEditor.Text;
                    }
                }
            }

            if (!string.IsNullOrEmpty(model.TopFile))
            {
                programTabsModel_OnTopFileChanged(model.TopFile);
            }
        }

        /// <summary>
        /// Publishes a UI refresh for the tool model before the top file switches.
        /// </summary>
        private void programTabsModel_OnTopFileChanging(string path)
        {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
        }

        /// <summary>
        /// Tells the tool model which editor model is now selected. With no active editor it passes
        /// null, so the tool model sees no selected tab.
        /// </summary>
        private void programTabsModel_OnTopFileChanged(string path)
        {
            if (ActiveEditor == null)
            {
                if (ProgrammingToolModel != null)
                {
                    ProgrammingToolModel.OnSelectedTabChanged(null);
                }

                return;
            }

            if (ProgrammingToolModel != null)
            {
                IProgramEditorModel programEditorModel = ProgrammingToolModel.ProgramTabsModel.GetEditorModel(path);
                ProgrammingToolModel.OnSelectedTabChanged(programEditorModel);
            }
        }

        private void Editor_VariableView(BaseMessage message)
        {
            if (ProgrammingToolModel == null ||
                ProgrammingToolModel.DebugModel == null ||
                !ProgrammingToolModel.DebugModel.IsRunning())
            {
                return;
            }

            DebuggerVariableWatch msgArg = message as DebuggerVariableWatch;
            if (msgArg == null
                || string.IsNullOrEmpty(msgArg.VarName)
                || string.IsNullOrEmpty(msgArg.Path))
            {
                return;
            }

            DriveProjectRelationshipModel relatedModel = ProgrammingToolModel.UserProgramModel.GetModelByTargetName(ProgrammingToolModel.DebugModel.Target.Name);
            if (relatedModel == null || relatedModel.Project == null || string.IsNullOrEmpty(relatedModel.Project.ProjectName))
            {
                return;
            }

            DriveProjectModel projectModel = ProgrammingToolModel.Solution.GetProjectByName(relatedModel.Project.ProjectName);
            if (projectModel == null
                || string.IsNullOrEmpty(projectModel.ActiveProgramPath)
                || projectModel.ActiveProgramPath != msgArg.Path)
            {
                return;
            }

            msgArg.ShowHex = projectModel.HexView;

            ProgrammingToolModel.DebugModel.ViewVariable(msgArg.VarName, msgArg.ShowHex);
        }

        /// <summary>
        /// The same instance as _toolModel, since the setter stores only a DriveUPtoolModel; null
        /// when none is set.
        /// </summary>
        private DriveUPtoolModel ProgrammingToolModel
        {
            get { return ToolModel as DriveUPtoolModel; }
        }

        #endregion

        #region Debugger events

        /// <summary>
        /// Handles the debugger moving to a file and line. A file with no editor model, or with no
        /// editor in the tabs map, is opened on the UI dispatcher and its editor fetched again. The
        /// selected project's breakpoints are then refreshed. A line above 0 is then raised as a
        /// Hit breakpoint so the break line is drawn.
        /// </summary>
        private void OnCurrentFileOrLineChanged(string file, int line)
        {
            Action openDocument =
                () => OpenDocument(file);

            DriveUPtoolModel programmingToolModel = ToolModel as DriveUPtoolModel;
            if (programmingToolModel != null)
            {
                IProgramEditorModel programEditorModel = programmingToolModel.GetProgramEditorModel(file);
                IEditor editor = programmingToolModel.GetEditor(file);

                // if the file is not open open.
                if ((programEditorModel == null) ||
                    (programmingToolModel.ProgramTabsModel.EditorModelMap.GetEditor(programEditorModel) == null)
                    )
                {
                    DispatchService.Invoke(openDocument);
                    editor = programmingToolModel.GetEditor(file);
                }

                // Needs an active editor model; without one, opening the file is the only effect.
                if (programmingToolModel != null && programmingToolModel.ActiveEditorModel != null)
                {
                    programmingToolModel.RefreshBreakpoints(programmingToolModel.SelectedProject);

                    // Shows the hit line by raising a breakpoint event with status Hit.
                    // editor_OnBreakpointAdded then sets the break line. The editor is fetched
                    // again after a file is opened here.
                    if (line > 0 && editor != null)
                    {
                        programmingToolModel.FireBreakpointAdded(editor, new Breakpoint(line, file, BreakpointStatus.Hit));
                    }
                }
            }
        }

        /// <summary>
        /// Opens the newly active project's program file. A null model or an empty
        /// ActiveProgramPath does nothing.
        /// </summary>
        private void _toolModel_OnActiveProjectChanged(DriveProjectModel model)
        {
            if (model == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(model.ActiveProgramPath))
            {
                OpenDocument(model.ActiveProgramPath);
            }
        }

        private void _toolModel_OnSelectedProjectChanged(DriveProjectModel model)
        {
            _toolModel_OnActiveProjectChanged(model);
        }

        #endregion

        #region Open a file/program model to the editor

        /// <summary>
        /// A path the editor control already maps to a model is opened and then passed to the
        /// file-added handler. A path it does not know but that exists on disk is added to the tabs
        /// model, and the method calls itself to retry the lookup. A path that is neither known nor
        /// on disk is ignored.
        /// </summary>
        private void OpenDocument(string path)
        {
            IProgramEditorModel programEditorModel = editorViewControl1.GetEditorModel(path);
            if (programEditorModel != null)
            {
                OpenDocument(programEditorModel);
                // The file-added handler opens the model once more; when the page exists by then,
                // that pass finds it open and only selects it.
                _viewModel_OnProgrammingTabsModelEditorAdded(programEditorModel);
                return;
            }
            if (File.Exists(path))
            {
                ProgrammingToolModel.ProgramTabsModel.AddFile(path);
                OpenDocument(path);
            }
        }

        private delegate void OpenDocumentDelegate(string file);

        /// <summary>
        /// Runs on the UI dispatcher. A missing or empty path returns at once. A file without an
        /// open page gets a page, the SimpleIQ language configuration, its text and the editor
        /// handlers. It then becomes the selected and active model, and a
        /// ProgramChangedNotification is published. A file that already has a page only has that
        /// page selected.
        /// </summary>
        private void OpenDocument(IProgramEditorModel programEditorModel)
        {
            DispatchService.Invoke(() =>
                {
                    string file = programEditorModel.FilePath;

                    // A file that is gone from disk opens nothing and is not added to the tabs
                    // model.
                    if (string.IsNullOrEmpty(file) || !File.Exists(file))
                    {
                        return;
                    }

                    // -1 means the file has no page yet; any other value is the index of its page.
                    int indx = IsOpen(file);
                    // The language definition is expected beside the executing assembly. If it is
                    // missing, no page is created and only the final AddFile runs.
                    string languageFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                                       "lang_SimpleIQ.xml");
                    IEditor editor = null;

                    DriveProgrammingViewModel vm = DataContext as DriveProgrammingViewModel;
                    if (vm != null)
                    {
                        // Pages are invalidated before any new page is added.
                        vm.InvalidateEditorPages();
                        if (!string.IsNullOrEmpty(languageFile) && File.Exists(languageFile))
                        {
                            try
                            {

                                if (indx == -1)
                                {
                                    editor = editorViewControl1.GetEditor(programEditorModel);
                                    if (editor == null)
                                    {
                                        editor = editorViewControl1.AddPage(programEditorModel);
                                    }
                                    if (editor != null)
                                    {
                                        
                                        editor.ApplyLanguageConfiguration(languageFile);
                                        editor.LoadFile(file);
                                        
                                        // These handlers are attached only when a page is first
                                        // set up here, so an already open page is not hooked
                                        // again.
                                        editor.SelectionChanged += Editor_SelectionChanged;
                                        editor.CursorPositionChanged += Editor_CursorPositionChanged;
                                        editor.OnTooltipRequest += Editor_OnTooltipRequest;
                                        editor.CanUndoRedoChanged += new EventHandler(Editor_CanUndoRedoChanged);
                                        editor.OnFindInFile += new EventHandler(Editor_OnFindInFile);
                                        editor.OnMarginClick += new MarginClick(Editor_OnMarginClick);
                                        editor.TextChanged += Editor_TextChanged;

                                        Avelon.Editor avelonEditor = editor as Avelon.Editor;
                                        if (avelonEditor != null)
                                        {
                                            avelonEditor.MouseHover += avelonEditor_MouseHover;
                                        }
                                        
                                        ProgrammingToolModel.ProgramTabsModel.AddFile(file);
                                        vm.SelectedEditorModel = programEditorModel;

                                        _toolModel.ActiveEditorModel = programEditorModel;


                                        // Publishes the file path with the editor's loaded lines
                                        // to Messenger subscribers.
                                        Messenger.Instance.GetEvent<ProgramChangedNotification>().
                                            Publish(
                                                new ProgramChangedData()
                                                    {
                                                        path = programEditorModel.FilePath,
                                                        Lines = editor.Lines
                                                    });
                                        // Returning here skips the final AddFile, which the setup
                                        // path already did.
                                        return;
                                    }
                                    else
                                    {
                                        log.Error("Editor is NULL");
                                    }
                                }
                                else
                                {
                                    editorViewControl1.SelectedPageIndex = indx;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while loading or hooking the editor is logged, and
                                // the file is still added to the tabs model below.
                                log.Error(ex.ToString());
                            }
                        }
                    }

                    // Reached when the page was already open or the editor was null. It is also
                    // reached after an exception, or when the view model or language file was
                    // missing.
                    ProgrammingToolModel.ProgramTabsModel.AddFile(file);
                });
        }

        /// <summary>
        /// Looks up the model of the editor that raised the request and asks DriveProgrammingUtils
        /// for a tooltip for the word under the mouse.
        /// </summary>
        private object Editor_OnTooltipRequest(string word, IEditor editor)
        {
            IProgramEditorModel programEditorModel = editorViewControl1.GetEditorModel(editor);
            object tooltip = DriveProgrammingUtils.GetEditorTooltip(_toolModel, programEditorModel, word);
            return tooltip;
        }

        private void Editor_OnMarginClick(int line)
        {
            ICommand command;

            DriveProjectModel driveProjectModel = null;
            if (_toolModel != null)
            {
                driveProjectModel = _toolModel.GetProjectModel(_toolModel.ActiveEditorModel);
                // Only a non-null owning project is swapped for the selected one. A null owning
                // project stays null and leads to the warning, even when a project is selected.
                if (driveProjectModel != null && driveProjectModel != _toolModel.SelectedProject)
                {
                    driveProjectModel = _toolModel.SelectedProject;
                }

                if (driveProjectModel == null)
                {
                    MessagePanel.ShowWarningMessagePanel(Properties.Resources.CannotSet_RemoveBreakpoint,
                                                         Properties.Resources.FileNotAssociatedWithProject, MessageBoxButtons.OK);
                    return;
                }
            }

            // When there is no tool model, driveProjectModel stays null here and nothing is done.
            if (driveProjectModel == null)
            {
                return;
            }

            // The command type is chosen by whether the project already has a breakpoint on this
            // line.
            if (!driveProjectModel.IsBreakpointOnLine(line))
            {
                command = CommandRepository.Instance.GetCommand(typeof(AddBreakpointCommand));
            }
            else
            {
                command = CommandRepository.Instance.GetCommand(typeof(RemoveBreakpointCommand));
            }
            // CurrentEditorLine holds the clicked line only while the command is checked and run;
            // it is -1 afterwards.
            _toolModel.CurrentEditorLine = line;
            if (command != null && command.CanExecute(ToolModel))
            { 
                command.Execute(ToolModel);
            }
            _toolModel.CurrentEditorLine = -1;

        }
        #endregion

        #region Editor Events & Handlers

        /// <summary>
        /// Only a Caret sender is handled. Its line goes to both the tool model and the top file's
        /// model, and a UI refresh is published. Other senders, or no top-file model, change
        /// nothing.
        /// </summary>
        private void Editor_CursorPositionChanged(object sender, EventArgs e)
        {
            IProgramEditorModel programEditorModel = ProgrammingToolModel.ProgramTabsModel.GetEditorModel(ProgrammingToolModel.ProgramTabsModel.TopFile);
            if (programEditorModel == null)
            {
                return;
            }

            Caret caret = sender as Caret;
            if (caret != null)
            {
                ProgrammingToolModel.CurrentEditorLine = caret.Line;
                programEditorModel.CurrentLine = caret.Line;
                Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
            }
        }

        /// <summary>
        /// A Caret sender updates the top file's line and column. A TextArea sender updates CanCut
        /// and CanCopy, which become true when the selection has length above 0.
        /// </summary>
        private void Editor_SelectionChanged(object sender, EventArgs e)
        {
            IProgramEditorModel programEditorModel = ProgrammingToolModel.ProgramTabsModel.GetEditorModel(ProgrammingToolModel.ProgramTabsModel.TopFile);
            if (programEditorModel == null)
            {
                return;
            }

            Caret caret = sender as Caret;
            if (caret != null)
            {
                programEditorModel.CurrentLine = caret.Line;
                programEditorModel.CurrentColumn = caret.Column;
            }

            TextArea textArea = sender as TextArea;
            if (textArea != null)
            {
                programEditorModel.CanCut = textArea.Selection.Length > 0;
                programEditorModel.CanCopy = textArea.Selection.Length > 0;
            }
        }

        /// <summary>
        /// On mouse hover over an Avelon editor, copies the AvalonEdit document's undo-stack state
        /// into the top file's model so undo and redo buttons follow the document.
        /// </summary>
        private void avelonEditor_MouseHover(object sender, MouseEventArgs e)
        {
            IProgramEditorModel programEditorModel = ProgrammingToolModel.ProgramTabsModel.GetEditorModel(ProgrammingToolModel.ProgramTabsModel.TopFile);
            if (programEditorModel == null)
            {
                return;
            }
            Avelon.Editor avelonEditor = sender as Avelon.Editor;
            if (avelonEditor != null)
            {
                programEditorModel.CanUndo = avelonEditor.Document.UndoStack.CanUndo;
                programEditorModel.CanRedo = avelonEditor.Document.UndoStack.CanRedo;
            }
        }
        private void Editor_TextChanged(object sender, EventArgs e)
        {
            // The model of the file follows its editor's text as typed, so saving, building and
            // find in files see what was typed.
            IEditor editor = sender as IEditor;
            IProgramEditorModel programEditorModel = editor != null ? editorViewControl1.GetEditorModel(editor) : null;
            if (programEditorModel != null)
            {
                programEditorModel.EditorContent = editor.Text;
            }
        }

        private void OnSaveFile(IEditor editor)
        {
            // Saves the active editor's file as the Edit tab's Save File does. An editor of
            // another view, or one that is not the active one, is left to its own view.
            if (_toolModel == null || editor == null || editorViewControl1.GetEditorModel(editor) != _toolModel.ActiveEditorModel)
            {
                return;
            }

            ICommand command = CommandRepository.Instance.GetCommand(typeof(SaveFileCommand));
            if (command != null && command.CanExecute(ToolModel))
            {
                command.Execute(ToolModel);
            }
        }

        /// <summary>
        /// Only a TextArea sender is handled. The top file's CanCut and CanCopy are set from
        /// whether its selection is non-empty.
        /// </summary>
        private void Editor_CanUndoRedoChanged(object sender, EventArgs e)
        {
            IProgramEditorModel programEditorModel = ProgrammingToolModel.ProgramTabsModel.GetEditorModel(ProgrammingToolModel.ProgramTabsModel.TopFile);
            if (programEditorModel == null)
            {
                return;
            }

            TextArea textArea = sender as TextArea;
            if (textArea != null)
            {
                programEditorModel.CanCut = !textArea.Selection.IsEmpty;
                programEditorModel.CanCopy = !textArea.Selection.IsEmpty;
            }
        }

        #endregion
        
        #region Utilities

        /// <summary>
        /// Returns the page index for the path from editorViewControl1; callers treat -1 as not
        /// open and 0 or more as the tab to select.
        /// </summary>
        private int IsOpen(string path)
        {
            IProgramEditorModel pem = editorViewControl1.GetEditorModel(path);
            return editorViewControl1.GetEditorIndex(pem);
        }

        #endregion

        #region IToolView

        /// <summary>
        /// Setting the list pushes the current tool model into each DriveUPTreeModel. The ToolModel
        /// setter does the same, so either may be set first.
        /// </summary>
        public IList<ITreeModel> TreeModels
        {
            get
            {
                return _treeModels;
            }
            set
            {
                _treeModels = value;
                SetToolModelInTreeModels();
            }
        }
        
        /// <summary>
        /// Only DriveUPTreeModel entries receive the tool model; other tree models are left alone.
        /// </summary>
        private void SetToolModelInTreeModels()
        {
            if (_treeModels != null)
            {
                foreach (ITreeModel treeModel in _treeModels)
                {
                    if (treeModel is DriveUPTreeModel)
                    {
                        (treeModel as DriveUPTreeModel).ToolModel = _toolModel;
                    }
                }
            }
        }

        #endregion

        #region Back from errors list & find results list

        delegate void GoToLineDelegate(int line);

        /// <summary>
        /// Accepts either a location in a file or a compile error and jumps to it. A compile error
        /// has no column, so column 0 is used. Both checks run on their own, and either is skipped
        /// unless a tool model and an active editor model exist.
        /// </summary>
        private void OnGoToLine(object obj)
        {
            ILocationInFile locationInFile = obj as ILocationInFile;
            if (locationInFile != null && _toolModel != null && _toolModel.ActiveEditorModel != null)
            {
                GoToLine(locationInFile.Path, locationInFile.LineNumber, locationInFile.Column);
            }

            CompileResponse compileResponseError = obj as CompileResponse;
            if (compileResponseError != null && _toolModel != null && _toolModel.ActiveEditorModel != null)
            {
                GoToLine(compileResponseError.Path, compileResponseError.Line, 0);
            }
        }

        /// <summary>
        /// Starts a find-in-files for the text handed over by the editor. A search-finished handler
        /// is attached here and removes itself when the search ends, so each search has at most one
        /// pending handler from this view. A UI refresh is then published.
        /// </summary>
        void Editor_OnFindInFile(object sender, EventArgs e)
        {
            FindEventArgs eventArgs = e as FindEventArgs;

            if (eventArgs != null)
            {
                ICommand showFindResultsCommand = CommandRepository.Instance.GetCommand(typeof(FindCommand));
                _toolModel.SearchModelRef.CurrentSearch = eventArgs.Text;
                _toolModel.SearchModelRef.OnSearchFinished += SearchModelRef_OnSearchFinished;
                showFindResultsCommand.Execute(_toolModel);
                Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
            }
        }

        void SearchModelRef_OnSearchFinished(SearchModel model)
        {
            _toolModel.SearchModelRef.OnSearchFinished -= SearchModelRef_OnSearchFinished;
        }

        /// <summary>
        /// Makes sure the file is in the tabs model and takes its editor model. The page is
        /// selected only if one is open, then the caret is placed on the model. Returns that model,
        /// or null when the tabs model has none for the path.
        /// </summary>
        private IProgramEditorModel GoToLine(string path, int line, int column)
        {
            ProgrammingToolModel.ProgramTabsModel.AddFile(path);
            IProgramEditorModel programEditorModel = ProgrammingToolModel.ProgramTabsModel.GetEditorModel(path);

            if (programEditorModel != null)
            {
                int indx = IsOpen(path);
                if (indx >= 0)
                {
                    editorViewControl1.SelectedPageIndex = indx;
                }
                programEditorModel.SetCaret(line, column);
                IEditor editor = editorViewControl1.GetEditor(programEditorModel);

            }
            return programEditorModel;
        }

        #endregion
        
        #region ToolView
        /// <summary>
        /// Picks a help key from the selected lower tab: 0 is output, 1 is find results and 2 is
        /// watch. On the output tab, a selected compile response with a non-zero ErrorCode gives
        /// the compiler-error key instead. Any other index falls back to the tool model's key.
        /// ViewModel must be set.
        /// </summary>
        public string HelpKey
        {
            get
            {
                switch (ViewModel.SelectedTabedlViewIndex)
                {
                    case 0://  output is Tab 0
                        CompileResponse compileResponseError = ViewModel.SelectedOutputMessage as
                                                               CompileResponse;
                        if (compileResponseError != null && compileResponseError.ErrorCode != 0)
                        {
                            return "DriveUPCompilerError";
                        }
                        return "DriveUPOutputTab";
                    case 1:// find Results is Tab 1
                        return "DriveUPFindResultTab";

                    case 2:// watch is Tab 2
                        return "DriveUPWatchTab";
                }

                return ToolModel.HelpKey; 
            }
        }

        #endregion
    }
}
