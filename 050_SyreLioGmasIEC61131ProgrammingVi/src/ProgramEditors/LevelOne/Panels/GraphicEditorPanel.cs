/*
 * Hosts a native graphic editor window inside a WinForms panel and connects it to the project
 * model, the properties view and the command system. OpenProgram rewrites the grid setting in the
 * graphic file, then gives the inner editor its project path and ID, loads the file, refreshes the
 * editor context and turns debugging on when the project application is running. The child window
 * reports events as WM_COMMAND notifications tagged with WindowID, and WndProc turns them into
 * context menus, timer-debounced property refreshes, selection and modification events. Most
 * members return early while InnerEditor is null, and ShowError keeps its message until
 * OpenProgram can show it.
 */
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using W5 = SyreLio.GmasIEC61131Programming.Wrappers.W5;
using System.Threading.Tasks;
using System.Threading;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using Options = SyreLio.GmasIEC61131Programming.Model.Options;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
  public partial class GraphicEditorPanel : EditorPanel, IBaseEditor, IDebuggingPresenter, IPOUEditor, IEditorContextProvider, IEditorContextOwner, IContextMenuOwner, IContextMenuPresenter, IModifiable, ILoadLayout
  {
    #region Constants

    /// <summary>
    /// Control ID given to CreateWnd for the child editor; WndProc compares the low word of
    /// WM_COMMAND's WParam with it to recognise that child's notifications.
    /// </summary>
    private const int WindowID = 1000;

    #endregion

    #region Fields

    /// <summary>
    /// Holds an error that arrived before the inner editor existed; OpenProgram shows it about one
    /// second after loading and then clears it.
    /// </summary>
    private string initialErrorMessage;
    /// <summary>
    /// Set by OpenProgram when it runs before the inner editor exists, true only if a GraphicModel
    /// is present.
    /// </summary>
    private bool needLoadGraphic;
    /// <summary>
    /// Debounces selection notifications: WndProc starts it on code 3 only when it is idle and the
    /// tick stops it, so a burst of notifications within 100 ms gives one properties refresh.
    /// </summary>
    private DispatcherTimer selectionTimer;
    private WeakReference weakRef;

    /// <summary>
    /// Raised by InvokeSelectionChanged with event args built from the current GraphicModel.
    /// </summary>
    public SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>> SelectionChanged = new SmartWeakEvent<SelectEditorEventHandler<SelectEditorEventArgs>>();

    #endregion

    #region Constructor

    public GraphicEditorPanel()
    {
      Initialize();
    }

    #endregion

    #region Methods

    private void Initialize()
    {
      InitializeComponent();
      InitializeContextMenu();
      InitializeSelection();
    }

    #region Methods => ContextMenu

    private void InitializeContextMenu()
    {
      ContextMenuObject   = new ContextMenuStrip();
      // The command is looked up by type and may be null; ShowContextMenu(object[]) checks for
      // that before executing.
      ContextMenuCommand  = CommandRepository.Instance.GetCommand(typeof(ShowContextMenuGraphicEditorIECCommand));
    }

    #endregion

    #region Methods => Selection

    private void InitializeSelection()
    {
      Modified       = new SmartWeakEvent<EventHandler>();
      // 100 ms between the first selection notification and the properties refresh.
      selectionTimer = new DispatcherTimer
      {
        Interval = new TimeSpan(0, 0, 0, 0, 100)
      };
      selectionTimer.Tick += OnSelectionTick;
    }

    #endregion

    #region Methods => InnerEditor

    /// <summary>
    /// The base class gets its editor from here; EditGra remembers the loaded path and adjusts the
    /// modified flag on undo.
    /// </summary>
    protected override W5.Edit GetInnerEditor()
    {
      return new EditGra();
    }

    /// <summary>
    /// Creates the child window 50 by 50 at the origin, parented to this panel's handle;
    /// ResizeInnerEditor later stretches it to the client area.
    /// </summary>
    private void CreateInnerEditor()
    {
      // WS_CHILD | WS_VISIBLE | WS_BORDER
      InnerEditor.CreateWnd(0x50800000u,
                            0,
                            0,
                            50,
                            50,
                            Handle,
                            GraphicEditorPanel.WindowID);
      // uint.MaxValue sets every bit of the auto-edit mask.
      InnerEditor.SetAutoEdit(uint.MaxValue);
    }

    private void ResizeInnerEditor()
    {
      // Resize can fire before the inner editor exists.
      if (InnerEditor == null) return;

      InnerEditor.MoveWindow(ClientRectangle.Left,
                             ClientRectangle.Top,
                             ClientRectangle.Width,
                             ClientRectangle.Height);
    }

    #endregion

    /// <summary>
    /// Makes the text file's UseMargin line match showGrid. The scan records the last "#endinfo"
    /// and "[GDI]" lines before the first line containing "UseMargin=", replacing that line unless
    /// it already matches. With no such line, a "[GDI]" header is added when missing, at the top or
    /// right after "#endinfo", and the setting goes right below it. Example: ["#endinfo", "x"] with
    /// showGrid true becomes ["#endinfo", "[GDI]", "UseMargin=1", "x"].
    /// </summary>
    public static void ApplyGridParameters(string graphicPath, bool showGrid)
    {
      ObservableCollection<string> lines = FileHelper.ReadTextFile(graphicPath);
      // An unreadable file leaves everything unchanged.
      if (lines == null) return;

      int infoPosition = -1;
      int startPosition = -1;
      int gridPosition = -1;

      // For example, showGrid true gives "UseMargin=1".
      string gridParameters = string.Format("{0}{1}", "UseMargin=", showGrid ? "1" : "0");

      for (int i = 0; i < lines.Count; i++)
      {
        if (!string.IsNullOrEmpty(lines[i]))
        {
          if (lines[i].IndexOf("#endinfo", StringComparison.InvariantCultureIgnoreCase) != -1)
          {
            infoPosition = i;
          }
          else if (lines[i].IndexOf("[GDI]", StringComparison.InvariantCultureIgnoreCase) != -1)
          {
            startPosition = i;
          }
          else if (lines[i].IndexOf("UseMargin=", StringComparison.InvariantCultureIgnoreCase) != -1)
          {
            // The whole line is compared ignoring case, so an identical setting returns without
            // writing the file.
            if (string.Compare(gridParameters, lines[i], StringComparison.InvariantCultureIgnoreCase) == 0)
            {
              return;
            }
            else
            {
              lines[i] = gridParameters;
              gridPosition = i;
              break;
            }
          }
        }
      }

      if (gridPosition == -1)
      {
        int insertGridParameterPosition;
        if (startPosition == -1)
        {
          if (infoPosition == -1)
          {
            insertGridParameterPosition = 0;
            lines.Insert(insertGridParameterPosition, "[GDI]");
          }
          else
          {
            // The header goes directly after the "#endinfo" line.
            insertGridParameterPosition = infoPosition + 1;
            if (infoPosition == lines.Count)
              lines.Add("[GDI]");
            else
              lines.Insert(insertGridParameterPosition, "[GDI]");
          }
        }
        else
        {
          insertGridParameterPosition = startPosition;
        }

        // The setting is placed right below the header, appended when the header is the last line.
        insertGridParameterPosition++;
        if (insertGridParameterPosition == lines.Count)
          lines.Add(gridParameters);
        else
          lines.Insert(insertGridParameterPosition, gridParameters);
      }

      // Reached only when a line was replaced or inserted.
      FileHelper.CreateTextFile(graphicPath, lines, true);
    }

    #region IBaseEditor

    /// <summary>
    /// Debugging is switched off first; OpenProgram re-enables it when the project application is
    /// running.
    /// </summary>
    public void OpenProgram(IProjectContainer model)
    {
      if (IsProjectConnected)
        EnableDebugging(false);
      OpenProgram();
    }

    public void OpenProgram(IProjectContainer model, string text)
    {
      // The text argument is ignored; the graphic always loads from its file.
      OpenProgram(model);
    }

    protected void OpenProgram()
    {
      // Without an inner editor nothing can load yet, so only the flag is set.
      if (InnerEditor == null)
      {
        needLoadGraphic = GraphicModel != null;
        return;
      }

      InnerEditor.SetAutoEdit(uint.MaxValue);

      // The grid setting is written into the file before Load so the editor reads it.
      ApplyGridParameters(GraphicPath, Options.GdiOptions.ShowGrid);

      // Project path and ID must be set before Load.
      InnerEditor.SetProjectPath(GraphicFolder);
      InnerEditor.SetID(GraphicID);

      InnerEditor.Load(GraphicPath);
      UpdateEditorContext();

      ResizeInnerEditor();
      Select();

      if (!string.IsNullOrEmpty(initialErrorMessage))
      {
        // Shows an error stored by ShowError before the editor existed, after a one-second delay
        // on a background task.
        Task.Factory.StartNew(() =>
        {
          Thread.Sleep(1000);
          ShowError(initialErrorMessage);
          initialErrorMessage = string.Empty;
        });
      }

      if (ProjectModel == null) return;
      EnableDebugging(ProjectModel.IsProjectApplicationRun);
    }

    /// <summary>
    /// Saves only when a graphic model and an inner editor exist and IsModified holds, and
    /// IsModified is false while debugging; the read-only attribute is cleared first so the write
    /// can proceed.
    /// </summary>
    public void SaveProgram()
    {
      //Only save if path has been turned into type graphic model
      if (GraphicModel == null) return;

      ////W5.Edit hasn't been created yet, there isn't anything to save
      if (InnerEditor == null) return;

      if (IsModified == false) return;

      FileHelper.RemoveReadOnlyAttribute(GraphicPath);

      InnerEditor.Save(GraphicPath);
      // Clears the flag so IsModified reports false until the next edit.
      InnerEditor.SetModified(false);

      UpdateEditorContext();
    }

    public void CloseProgram()
    {
      if (InnerEditor == null) return;

      // Only detaches the project path; unsaved changes are not written.
      InnerEditor.SetProjectPath(String.Empty);
    }

    #endregion

    #region IDebuggingPresenter implementation

    /// <summary>
    /// Debug mode makes the editor read-only, and a read-only project stays read-only in both
    /// modes; the tooltip options follow the mode.
    /// </summary>
    public void EnableDebugging(bool enableDebug)
    {
      if (InnerEditor == null) return;

      InnerEditor.SetDebug(enableDebug);
      InnerEditor.SetReadOnly(IsReadOnlyProject ? true : enableDebug);

      W5.W5TooltipInfos info = new W5.W5TooltipInfos(enableDebug ? Options.GdiOptions.TooltipDebug : Options.GdiOptions.TooltipEdit);
      W5.W5TooltipInfos.SetInfo(InnerEditor, info);
    }

    public void SetProperties(string properties)
    {
      if (InnerEditor == null) return;

      InnerEditor.SetProperties(properties);
    }

    /// <summary>
    /// Without an editor the error is stored for OpenProgram; otherwise focus is sent to the native
    /// window before the error is located.
    /// </summary>
    public void ShowError(string error)
    {
      if (InnerEditor == null)
      {
        initialErrorMessage = error;
        return;
      }
      CWnd.SendMessage(InnerEditor.Handle, WindowMassage.WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);

      InnerEditor.LocateError(error);
    }

    public void ShowBreakpoints()
    {
    }

    #endregion

    #region IPOUEditor implementation

    public bool IsModified
    {
      get
      {
        //W5.Edit hasn't been created yet, there isn't anything to save
        if (InnerEditor == null) return false;
        // Changes are never reported as modified while the editor is in debug mode.
        return InnerEditor.IsModified() && InnerEditor.IsDebug() == false;
      }
    }

    public bool HasSelection
    {
      get
      {
        return InnerEditor != null && InnerEditor.HasSelection();
      }
    }

    public IntPtr InnerHWND
    {
      get { return InnerEditor == null ? IntPtr.Zero : InnerEditor.Handle; }
    }

    #endregion

    public GraphicModel GraphicModel
    {
      // Null when the component is not a GraphicModel; the properties below then yield null,
      // false, an empty string or 0.
      get { return EditorViewModel.Component as GraphicModel; }
    }

    public ProjectModel ProjectModel
    {
      get { return GraphicModel == null ? null : GraphicModel.Project; }
    }
    
    public bool IsReadOnlyProject
    {
      get { return ProjectModel != null && ProjectModel.ReadOnly; }
    }

    public bool IsProjectConnected
    {
      get { return ProjectModel != null && ProjectModel.IsProjectConnected; }
    }

    public string GraphicPath
    {
      get { return GraphicModel == null ? string.Empty : GraphicModel.Path; }
    }

    public string GraphicFolder
    {
      get { return GraphicModel == null ? string.Empty : GraphicModel.Folder; }
    }

    public string GraphicName
    {
      get { return GraphicModel == null ? string.Empty : GraphicModel.Name; }
    }

    public string GraphicNameWithoutExtension
    {
      get { return GraphicModel == null ? string.Empty : GraphicModel.NameWithoutExtension; }
    }

    public uint GraphicID
    {
      get { return GraphicModel == null ? 0 : GraphicModel.GraphicID; }
    }

    public ProgrammingToolsView ProgrammingTools { get; set; }

    /// <summary>
    /// Null when the tools view or its view model is missing.
    /// </summary>
    public PropertiesControl PropertiesControl =>
      ((ProgrammingTools != null) && (ProgrammingTools.ViewModel != null))
      ? ProgrammingTools.ViewModel.Properties 
      : null;

    public DictionaryControl DictionaryControl =>
      ((ProgrammingTools != null) && (ProgrammingTools.ViewModel != null))
      ? ProgrammingTools.ViewModel.Dictionary
      : null;

    #region IEditorContextProvider

    public IEditorContext EditorContext
    {
      get
      {
        if (GraphicModel != null)
          return GraphicModel.EditorContext;
        return null;
      }
    }

    /// <summary>
    /// Rebuilds the context from the editor's current state; called after load, save, selection and
    /// before the context menu.
    /// </summary>
    public void UpdateEditorContext()
    {
      if ((GraphicModel != null) && (InnerEditor != null))
        GraphicModel.EditorContext = EditorContextHelper.CreateEditorContext(InnerEditor);
    }
    
    #endregion

    public bool LoadLayout { get; set; }

    #endregion

    public override String GetTitle()
    {
      return EditorViewModel.Component.TabHeader;
    }

    private void OnResize(object sender, EventArgs e)
    {
      ResizeInnerEditor();
    }

    /// <summary>
    /// Stopping first makes each start produce one tick; properties always refresh, but the
    /// selection event fires only while visible.
    /// </summary>
    private void OnSelectionTick(object sender, EventArgs e)
    {
      selectionTimer.Stop();
      UpdateGraphicProperties();
      if (Visible)
      {
        InvokeSelectionChanged();
      }
    }

    /// <summary>
    /// Skipped while the project is forced to stop debugging; the context is refreshed before
    /// handlers run, then the programming model receives the selected object from the event args.
    /// </summary>
    public void InvokeSelectionChanged()
    {
      if (ProjectModel != null && ProjectModel.IsForceToStopDebugging) return;

      UpdateEditorContext();
      var e = new SelectEditorEventArgs(GraphicModel);
      SelectionChanged.Raise(this, e);

      ProgrammingModel.FireChangeContext(e.SelectedObject);
    }

    /// <summary>
    /// Sets the native flag first so IsModified already reflects it when listeners of the event
    /// query it.
    /// </summary>
    public void InvokeModified(EventArgs e, bool modified)
    {
      InnerEditor.SetModified(modified);
      InvokeModified(e);
    }

    #region Private Properties

    private void UpdateGraphicProperties()
    {
      string properties = InnerEditor.GetProperties();
      string typeName = InnerEditor.GetTypeName();

      if (PropertiesControl != null)
      {
        // Both strings must be non-empty; otherwise the properties view is cleared with empty
        // strings.
        if (!string.IsNullOrEmpty(properties) && !string.IsNullOrEmpty(typeName))
        {
          PropertiesControl.SetGraphicProperties(typeName, properties);
        }
        else
        {
          PropertiesControl.SetGraphicProperties("", "");
        }
      }
    }

    #endregion

    /// <summary>
    /// WParam's low word is the control ID and the high word the notification code; for example
    /// 0x000303E8 gives ID 1000 and code 3, starting the selection timer. Code 2 shows the context
    /// menu, 20 raises selection (when visible and not being removed) and Modified, and 8 raises
    /// selection at once and may locate the item in the tree. Base handling always runs afterwards.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      if (m.Msg == WindowMassage.WM_COMMAND)
      {
        if (ProgrammingModel != null)
        {
          uint param = (uint)(int)m.WParam;
          uint id = (param & 0xFFFFu);
          uint notifyCode = (param >> 16);

          if (id == GraphicEditorPanel.WindowID)
          {
            switch (notifyCode)
            {
              default:
                break;
              case 2: ShowContextMenu();
                break;
              case 3:
                {
                  if (selectionTimer.IsEnabled == false)
                  {
                    selectionTimer.Start();
                  }
                }
                break;
              case 20:
                {
                  if (Visible == true && WhileRemoving == false)
                  {
                    InvokeSelectionChanged();
                  }
                  InvokeModified(EventArgs.Empty);
                }
                break;
              case 8:
                {                  
                  InvokeSelectionChanged();
                  if (Options.GdiOptions.FindPouInTheTree)
                  {
                    // LoadLayout is consumed once: the first code-8 notification after a layout
                    // load skips the tree search, later ones perform it.
                    if (LoadLayout)
                    {
                      LoadLayout = false;
                    }
                    else
                    {
                      ProgrammingModel.FireFindPouInTheTree(InnerModel);
                    }
                  }
                }
                break;
            }
          }
        }
      }

      base.WndProc(ref m);
    }

    /// <summary>
    /// Each shortcut checks the editor's matching Can* first and does nothing more when it is
    /// false. Ctrl+D duplicates by copying and pasting, gated on CanCut. Ctrl+F falls to the later
    /// branches when the find command does not run. Unmatched keys go to CmdKeyProcessor, and reach
    /// the base only if it does not handle them.
    /// </summary>
    protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
    {
      if (InnerEditor == null) return;

      if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Z)
      {
        if (InnerEditor.CanUndo())
          InnerEditor.Undo();
      }
      else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Y)
      {
        if (InnerEditor.CanRedo())
          InnerEditor.Redo();
      }
      else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.C) ||
               (e.Modifiers == Keys.Control && e.KeyCode == Keys.Insert))
      {
        if (InnerEditor.CanCopy())
          InnerEditor.Copy();
      }
      else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.V) ||
               (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert))
      {
        if (InnerEditor.CanPaste())
          InnerEditor.Paste();
      }
      else if ((e.Modifiers == Keys.Control && e.KeyCode == Keys.X) ||
               (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete))
      {
        if (InnerEditor.CanCut())
          InnerEditor.Cut();
      }
      else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.D)
      {
        if (InnerEditor.CanCut())
        {
          InnerEditor.Copy();
          InnerEditor.Paste();
        }
      }
      else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F && ProcessFindKey())
      {
      }
      else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.A)
      {
        if(InnerEditor.CanSelectAll())
          InnerEditor.SelectAll();
      }
      else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Space)
      {
        InnerEditor.AutoComplete();
      }
      else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.S)
      {
        // Saves through SaveProgram so the model checks and the context update apply.
        if (InnerEditor.CanSave())
          SaveProgram();
      }
      else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.OemQuestion)
      {
        if (InnerEditor.CanInsertComment())
          InnerEditor.InsertComment();
      }
      else if (CmdKeyProcessor.DefaultKeyProcess(ProgrammingModel, e)) return;
      else base.OnPreviewKeyDown(e); 
    }

    /// <summary>
    /// Passes the editor's text for finding as a third parameter only when non-empty; returns true
    /// only when the command actually executed.
    /// </summary>
    private bool ProcessFindKey()
    {
      var cmd = CommandRepository.Instance.GetCommand(typeof (FindAndReplaceIECCommand));
      if (cmd != null)
      {
        var text = InnerEditor != null ? InnerEditor.GetTextForFinding() : string.Empty;
        var param = string.IsNullOrEmpty(text)
          ? new object[] {ProgrammingModel, GraphicModel}
          : new object[] {ProgrammingModel, GraphicModel, text};
        if (cmd.CanExecute(param))
        {
          cmd.Execute(param);
          return true;
        }
      }
      return false;
    }

    #region IContextMenuPresenter implementation

    public ICommand ContextMenuCommand { get; set; }

    public ContextMenuStrip ContextMenuObject { get; set; }

    /// <summary>
    /// Selected text, when non-empty, is inserted after the context, so the command receives arrays
    /// of different lengths and positions.
    /// </summary>
    public void ShowContextMenu(Control owner, Point point, object context)
    {
      var selectedText = InnerEditor.GetSelText();

      var parameters = string.IsNullOrEmpty(selectedText)
        ? new object[] { ContextMenuObject, ProgrammingModel, context, owner, point }
        : new object[] { ContextMenuObject, ProgrammingModel, context, selectedText, owner, point };

      ShowContextMenu(parameters);
    }

    public void ShowContextMenu(Point point, object context)
    {
      string selectedText = InnerEditor.GetSelText();

      object[] parameters = string.IsNullOrEmpty(selectedText)
        ? new object[] { ContextMenuObject, ProgrammingModel, context, point }
        : new object[] { ContextMenuObject, ProgrammingModel, context, selectedText, point };

      ShowContextMenu(parameters);
    }

    public void ShowContextMenu(object context)
    {
      string selectedText = InnerEditor.GetSelText();

      object[] parameters = string.IsNullOrEmpty(selectedText)
        ? new object[] { ContextMenuObject, ProgrammingModel, context }
        : new object[] { ContextMenuObject, ProgrammingModel, context, selectedText };

      ShowContextMenu(parameters);
    }

    private void ShowContextMenu(object[] parameter)
    {
      // Nothing happens when the command is missing or refuses the parameters.
      if (ContextMenuCommand == null || ContextMenuCommand.CanExecute(parameter) == false) return;

      ContextMenuCommand.Execute(parameter);
    }

    /// <summary>
    /// Used for notification code 2: refreshes the context, then shows the menu at the current
    /// screen mouse position with the graphic model as context.
    /// </summary>
    private void ShowContextMenu()
    {
      UpdateEditorContext();
      ShowContextMenu(this, MousePosition, GraphicModel);
    }

    #endregion

    #region EditorPanel

    public override void OpenByProgram(IProjectContainer component)
    {
      OpenProgram(component);
    }

    public override bool AllowGraphic { get { return true; } }

    #endregion
  }
}
