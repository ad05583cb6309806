using System.Collections.Generic;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo {
  public sealed class SfcLevelTwoStepEditor : SfcLevelTwoEditor {
    
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ToolStrip toolStrip;
    private System.Windows.Forms.ToolStripButton buttonClose;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton buttonNotes;
    private System.Windows.Forms.ToolStripButton buttonP0;
    private System.Windows.Forms.ToolStripButton buttonN;
    private System.Windows.Forms.ToolStripButton buttonP1;
    private System.Windows.Forms.ToolStripButton buttonAction;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripLabel labelStep;
    private System.Windows.Forms.Splitter splitter;
    private System.Windows.Forms.Panel panel;

    // Qualifier identifiers.
    private const int ActionQualifierId = 30;
    private const int NotesQualifierId = 31;
    private const int P1QualifierId = 32;
    private const int NQualifierId = 33;
    private const int P0QualifierId = 34;

    // Debugging flags.
    private const uint BreakpointFlag = 1;
    private const uint DisabledBreakpointFlag = 2;
    private const uint TracepointFlag = 3;
    private const uint DisabledTracepointFlag = 4;

    // Level two languages.
    private const int StLanguage = 1;
    private const int LdLanguage = 2;
    private const int FbdLanguage = 3;
    
    #region C'tors
    
    public SfcLevelTwoStepEditor(int stepReference, IBaseEditor sfcLevelOneEditor)
      : this(sfcLevelOneEditor) {
      StepReference = stepReference;
      TransitionReference = 0;
    }

    public SfcLevelTwoStepEditor(IBaseEditor sfcLevelOneEditor)
      : base(sfcLevelOneEditor) {
      InitializeComponent();
    }
    #endregion
    
    #region Properties

    public override string Title {
      get { return labelStep.Text; }
    }

    public override bool IsModified {
      get {
        bool isModified = false;
        
        // Action.
        if ((ActionEditor != null) && (ActionBaseEditor != null) && (ActionBaseEditor.IsModified))
          isModified = true;
       
        // Action block P1 qualifier.
        if ((P1Editor != null) && (P1BaseEditor != null) && (P1BaseEditor.IsModified))
          isModified = true;

        // Action block N qualifier.
        if ((NEditor != null) && (NBaseEditor != null) && (NBaseEditor.IsModified))
          isModified = true;

        // Action block P0 qualifier.
        if ((P0Editor != null) && (P0BaseEditor != null) && (P0BaseEditor.IsModified))
          isModified = true;

        // Notes
        if ((NotesEditor != null) && (NotesBaseEditor != null) && (NotesBaseEditor.IsModified))
          isModified = true;

        return isModified;
      }
      set {
        // Action.
        if ((ActionEditor != null) && (ActionBaseEditor != null) && (((IPOUEditor)ActionBaseEditor).InnerEditor != null))
          ((IPOUEditor)ActionBaseEditor).InnerEditor.SetModified(value);

        // Action block P1 qualifier.
        if ((P1Editor != null) && (P1BaseEditor != null) && (((IPOUEditor)P1BaseEditor).InnerEditor != null))
          ((IPOUEditor)P1BaseEditor).InnerEditor.SetModified(value);

        // Action block N qualifier.
        if ((NEditor != null) && (NBaseEditor != null) && (((IPOUEditor)NBaseEditor).InnerEditor != null))
          ((IPOUEditor)NBaseEditor).InnerEditor.SetModified(value);

        // Action block P0 qualifier.
        if ((P0Editor != null) && (P0BaseEditor != null) && (((IPOUEditor)P0BaseEditor).InnerEditor != null))
          ((IPOUEditor)P0BaseEditor).InnerEditor.SetModified(value);

        // Notes
        if ((NotesEditor != null) && (NotesBaseEditor != null) && (((IPOUEditor)NotesBaseEditor).InnerEditor != null))
          ((IPOUEditor)NotesBaseEditor).InnerEditor.SetModified(value);
      }
    }
    #endregion

    #region Write code

    // data flow from l2 -> l1

    private void OnLevelTwoModified(object sender, System.EventArgs e) {
      IModifiableOwner modifiableOwner = SfcLevelOneEditor as IModifiableOwner;
      if ((modifiableOwner != null) && (modifiableOwner.Modifiable != null)) {
        modifiableOwner.Modifiable.InvokeModified(e, IsModified);
      }
    }

    private void SubscribeToLevelTwoEditorModification(IBaseEditor editor) {
      IModifiableOwner modifiableOwner = editor as IModifiableOwner;
      if ((modifiableOwner != null) && (modifiableOwner.Modifiable != null)) {
        modifiableOwner.Modifiable.Modified += OnLevelTwoModified;
      }
    }

    public override void SetCodeToLevelOne() {
      if (IsActionMode) {
        SetActionCodeToLevelOne();
        return;
      }

      if (IsNotesMode) {
        SetNotesCodeToLevelOne();
        return;
      }

      if (IsP1Mode) {
        SetP1CodeToLevelOne();
        return;
      }

      if (IsNMode) {
        SetNCodeToLevelOne();
        return;
      }

      if (IsP0Mode) {
        SetP0CodeToLevelOne();
        return;
      }
    }
    #endregion

    #region Debugging

    public override void EnableDebugging(bool enableDebug) {
      if (IsActionMode) {
        ((IDebuggingPresenter)ActionBaseEditor).EnableDebugging(enableDebug);
        return;
      }

      if (IsNotesMode) {
        ((IDebuggingPresenter)NotesBaseEditor).EnableDebugging(enableDebug);
        return;
      }

      if (IsP1Mode) {
        ((IDebuggingPresenter)P1BaseEditor).EnableDebugging(enableDebug);
        return;
      }

      if (IsNMode) {
        ((IDebuggingPresenter)NBaseEditor).EnableDebugging(enableDebug);
        return;
      }

      if (IsP0Mode) {
        ((IDebuggingPresenter)P0BaseEditor).EnableDebugging(enableDebug);
        return;
      }
    }

    public override void ResetBreakpoints() {
      if (IsP1Mode) {
        ResetQualifierBreakpoints(P1BaseEditor, "GS" + StepReference, "P1");
      }

      if (IsNMode) {
        ResetQualifierBreakpoints(NBaseEditor, "GS" + StepReference, "N");
      }

      if (IsP0Mode) {
        ResetQualifierBreakpoints(P0BaseEditor, "GS" + StepReference, "P0");
      }
    }

    private ProgramModel GetQualifierProgram(IBaseEditor qualifierEditor) {
      return ((IPOUEditor)qualifierEditor).InnerModel as ProgramModel;
    }
    
    private ProgramModel GetP0Program() {
      return GetQualifierProgram(P0BaseEditor);
    }

    private ProgramModel GetNProgram() {
      return GetQualifierProgram(NBaseEditor);
    }

    private ProgramModel GetP1Program() {
      return GetQualifierProgram(P1BaseEditor);
    }

    private void ResetQualifierBreakpoints(IBaseEditor qualifierEditor, string sfcLocation, string sfcActionBlock) {
      if (qualifierEditor == null)
        return;

      if (((IPOUEditor)qualifierEditor).InnerEditor == null)
        return;

      // Remove all breakpoints.
      ((IPOUEditor)qualifierEditor).InnerEditor.RemoveAllBkp();

      // Get program.
      ProgramModel program = GetQualifierProgram(qualifierEditor);
      if (program == null)
        return;

      // Get breakpoints.
      Breakpoints breakpoints = program.SelectBreakpoints(sfcLocation, sfcActionBlock);
      if (breakpoints == null)
        return;

      // Set breakpoints.
      foreach (KeyValuePair<uint, BreakpointModel> kvp in breakpoints) {
        uint debuggingFlag = 0;
        if (program.Project.IsProjectConnectionNoError && !program.Project.IsForceToStopDebugging) {
          debuggingFlag = kvp.Value.IsTracepoint ? TracepointFlag : BreakpointFlag;
        }
        else {
          debuggingFlag = kvp.Value.IsTracepoint ? DisabledTracepointFlag : DisabledBreakpointFlag;
        }

        ((IPOUEditor)qualifierEditor).InnerEditor.SetBkpEx(kvp.Value.GetBreakpointInfo(false), debuggingFlag);
      }
    }

    public override void SetBreakpoint(DebuggingParams debuggingData, uint debuggingFlag) {
      string qualifier = debuggingData.GetLevelTwoStepQualifier();
      if (string.IsNullOrEmpty(qualifier)) {
        return;
      }

      // Set breakpoint.
      switch (qualifier) {
        case "P1":
          if (!IsP1Mode) {
            ShowP1Editor();
          }

          ((IPOUEditor)P1BaseEditor).InnerEditor.SetBkpEx(debuggingData.DebuggingData, debuggingData.IsTracepoint ? TracepointFlag : BreakpointFlag);
          break;

        case "N":
          if (!IsNMode) {
            ShowNEditor();
          }

          ((IPOUEditor)NBaseEditor).InnerEditor.SetBkpEx(debuggingData.DebuggingData, debuggingData.IsTracepoint ? TracepointFlag : BreakpointFlag);
          break;

        case "P0":
          if (!IsP0Mode) {
            ShowP0Editor();
          }

          ((IPOUEditor)P0BaseEditor).InnerEditor.SetBkpEx(debuggingData.DebuggingData, debuggingData.IsTracepoint ? TracepointFlag : BreakpointFlag);
          break;
      }
    }

    public override void ResetStepPos() {
      if (IsP1Mode) {
        ((IPOUEditor)P1BaseEditor).InnerEditor.ResetStepPos();
      }

      if (IsNMode) {
        ((IPOUEditor)NBaseEditor).InnerEditor.ResetStepPos();
      }

      if (IsP0Mode) {
        ((IPOUEditor)P0BaseEditor).InnerEditor.ResetStepPos();
      }
    }

    public override void SetStepPos(DebuggingParams debuggingData) {
      string qualifier = debuggingData.GetLevelTwoStepQualifier();
      if (string.IsNullOrEmpty(qualifier)) {
        return;
      }

      // Set step position.
      switch (qualifier) {
        case "P1":
          SetStepPosP1(debuggingData);
          break;

        case "N":
          SetStepPosN(debuggingData);
          break;

        case "P0":
          SetStepPosP0(debuggingData);
          break;
      }
    }

    private void SetStepPosP0(DebuggingParams debuggingData) {
      if (!IsP0Mode) {
        ShowP0Editor();
      }

      // Get program.
      ProgramModel program = GetP0Program();
      if (program == null || program.Project == null || program.Project.Breakpoints == null)
        return;

      BreakpointModel bkp = program.Project.Breakpoints.SelectLevelTwoBreakpoint(debuggingData.DebuggingData);
      if (bkp != null) {
        bkp.SfcLevelTwoLanguage = SfcLevelTwoProgramModel.GetLevelTwoLanguage(P0BaseEditor);
      }

      ((IPOUEditor)P0BaseEditor).InnerEditor.SetStepPos(debuggingData.DebuggingData);
    }

    private void SetStepPosN(DebuggingParams debuggingData) {
      if (!IsNMode) {
        ShowNEditor();
      }

      // Get program.
      ProgramModel program = GetNProgram();
      if (program == null || program.Project == null || program.Project.Breakpoints == null)
        return;

      BreakpointModel bkp = program.Project.Breakpoints.SelectLevelTwoBreakpoint(debuggingData.DebuggingData);
      if (bkp != null) {
        bkp.SfcLevelTwoLanguage = SfcLevelTwoProgramModel.GetLevelTwoLanguage(NBaseEditor);
      }

      ((IPOUEditor)NBaseEditor).InnerEditor.SetStepPos(debuggingData.DebuggingData);
    }

    private void SetStepPosP1(DebuggingParams debuggingData) {
      if (!IsP1Mode) {
        ShowP1Editor();
      }

      // Get program.
      ProgramModel program = GetP1Program();
      if (program == null || program.Project == null || program.Project.Breakpoints == null)
        return;

      BreakpointModel bkp = program.Project.Breakpoints.SelectLevelTwoBreakpoint(debuggingData.DebuggingData);
      if (bkp != null) {
        bkp.SfcLevelTwoLanguage = SfcLevelTwoProgramModel.GetLevelTwoLanguage(P1BaseEditor);
      }

      ((IPOUEditor)P1BaseEditor).InnerEditor.SetStepPos(debuggingData.DebuggingData);
    }
    #endregion

    #region Code reset
    public override bool ResetQualifierLanguage(int id, string qualifier, ProgramLanguage language) {
      // P1
      if (string.Compare(qualifier, SfcLevelTwoDefines.QualifierP1, System.StringComparison.OrdinalIgnoreCase) == 0) {
        if (!IsP1Mode)
          return false;

        // Reset l1.
        ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetStepCode_P1(StepReference, SfcLevelTwoHelper.PrepareEmptyProgramText(language, true));

        // Remove existing editor.
        HideEditor(P1Editor);
        P1Editor = null;

        // Create a new editor.
        PrepareP1Editor(SfcLevelTwoHelper.TranslateProgramLanguageForSfcLevelTwo(language));
        ShowEditor(P1Editor);
        return true;
      }

      // N
      if (string.Compare(qualifier, SfcLevelTwoDefines.QualifierN, System.StringComparison.OrdinalIgnoreCase) == 0) {
        if (!IsNMode)
          return false;

        // Reset l1.
        ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetStepCode_N(StepReference, SfcLevelTwoHelper.PrepareEmptyProgramText(language, true));

        // Remove existing editor.
        HideEditor(NEditor);
        NEditor = null;

        // Create a new editor.
        PrepareNEditor(SfcLevelTwoHelper.TranslateProgramLanguageForSfcLevelTwo(language));
        ShowEditor(NEditor);
        return true;
      }

      // P0
      if (string.Compare(qualifier, SfcLevelTwoDefines.QualifierP0, System.StringComparison.OrdinalIgnoreCase) == 0) {
        if (!IsP0Mode)
          return false;

        // Reset l1.
        ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetStepCode_P0(StepReference, SfcLevelTwoHelper.PrepareEmptyProgramText(language, true));

        // Remove existing editor.
        HideEditor(P0Editor);
        P0Editor = null;

        // Create a new editor.
        PrepareP0Editor(SfcLevelTwoHelper.TranslateProgramLanguageForSfcLevelTwo(language));
        ShowEditor(P0Editor);
        return true;
      }

      return false;
    }

    #endregion

    #region Error

    public override void ShowError(ErrorParams error) {
      // Get qualifier.
      string qualifier = error.GetLevelTwoStepQualifier();

      // P1
      if (string.Compare(qualifier, SfcLevelTwoDefines.QualifierP1, System.StringComparison.OrdinalIgnoreCase) == 0) {
        // Show P1 editor if needed.
        if (!IsP1Mode)
          ShowP1Editor();

        P1BaseEditor.ShowError(error.ErrorData);
        return;
      }

      // N
      if (string.Compare(qualifier, SfcLevelTwoDefines.QualifierN, System.StringComparison.OrdinalIgnoreCase) == 0) {
        // Show N editor if needed.
        if (!IsNMode)
          ShowNEditor();

        NBaseEditor.ShowError(error.ErrorData);
        return;
      }

      // P0
      if (string.Compare(qualifier, SfcLevelTwoDefines.QualifierP0, System.StringComparison.OrdinalIgnoreCase) == 0) {
        // Show P0 editor if needed.
        if (!IsP0Mode)
          ShowP0Editor();
        
        P0BaseEditor.ShowError(error.ErrorData);
        return;
      }

      // Action
      if (string.Compare(qualifier, SfcLevelTwoDefines.QualifierAction, System.StringComparison.OrdinalIgnoreCase) == 0) {
        // Show Action editor if needed.
        if (!IsActionMode)
          ShowActionEditor();

        ActionBaseEditor.ShowError(error.ErrorData);
      }
    }

    #endregion
    
    #region Editor actions

    public override void UpdateEditorContext() {
      // P1
      if (IsP1Mode && P1Editor.ContainsFocus) {
        IEditorContextProvider editor = P1Editor as IEditorContextProvider;
        if (editor != null) {
          editor.UpdateEditorContext();
          return;
        }
      }

      if (IsNMode && NEditor.ContainsFocus) {
        IEditorContextProvider editor = NEditor as IEditorContextProvider;
        if (editor != null) {
          editor.UpdateEditorContext();
          return;
        }
      }

      if (IsP0Mode && P0Editor.ContainsFocus) {
        IEditorContextProvider editor = P0Editor as IEditorContextProvider;
        if (editor != null) {
          editor.UpdateEditorContext();
          return;
        }
      }

      if (IsNotesMode && NotesEditor.ContainsFocus) {
        IEditorContextProvider editor = NotesEditor as IEditorContextProvider;
        if (editor != null) {
          editor.UpdateEditorContext();
          return;
        }
      }

      if (IsActionMode && ActionEditor.ContainsFocus) {
        IEditorContextProvider editor = ActionEditor as IEditorContextProvider;
        if (editor != null) {
          editor.UpdateEditorContext();
          return;
        }
      }
    }

    public override void UpdateBreakpointContext() {
      // P1
      if (IsP1Mode && P1Editor.ContainsFocus) {
        IBreakpointContextProvider editor = P1Editor as IBreakpointContextProvider;
        if (editor != null) {
          editor.UpdateBreakpointContext();
          return;
        }
      }

      // N
      if (IsNMode && NEditor.ContainsFocus) {
        IBreakpointContextProvider editor = NEditor as IBreakpointContextProvider;
        if (editor != null) {
          editor.UpdateBreakpointContext();
          return;
        }
      }

      // P0
      if (IsP0Mode && P0Editor.ContainsFocus) {
        IBreakpointContextProvider editor = P0Editor as IBreakpointContextProvider;
        if (editor != null) {
          editor.UpdateBreakpointContext();
          return;
        }
      }

      // Notes
      if (IsNotesMode && NotesEditor.ContainsFocus) {
        IBreakpointContextProvider editor = NotesEditor as IBreakpointContextProvider;
        if (editor != null) {
          editor.UpdateBreakpointContext();
          return;
        }
      }

      // Action
      if (IsActionMode && ActionEditor.ContainsFocus) {
        IBreakpointContextProvider editor = ActionEditor as IBreakpointContextProvider;
        if (editor != null) {
          editor.UpdateBreakpointContext();
          return;
        }
      }
    }

    public override Edit FocusedEditor {
      get {
        // P1
        if (IsP1Mode && P1Editor.ContainsFocus) {
          return ((IPOUEditor)P1BaseEditor).InnerEditor;
        }

        // N
        if (IsNMode && NEditor.ContainsFocus) {
          return ((IPOUEditor)NBaseEditor).InnerEditor;
        }

        // P0
        if (IsP0Mode && P0Editor.ContainsFocus) {
          return ((IPOUEditor)P0BaseEditor).InnerEditor;
        }

        // Notes
        if (IsNotesMode && NotesEditor.ContainsFocus) {
          return ((IPOUEditor)NotesBaseEditor).InnerEditor;
        }

        // Action
        if (IsActionMode && ActionEditor.ContainsFocus) {
          return ((IPOUEditor)ActionBaseEditor).InnerEditor;
        }

        return null;
      }
    }

    #endregion
    
    #region UI methods

    public bool IsActionMode {
      get { return buttonAction.Checked; }
    }

    public bool IsP1Mode {
      get { return buttonP1.Checked; }
    }

    public bool IsNMode {
      get { return buttonN.Checked; }
    }

    public bool IsP0Mode {
      get { return buttonP0.Checked; }
    }

    public bool IsNotesMode {
      get { return buttonNotes.Checked; }
    }

    public UserControl ActionEditor {
      get;
      protected set;
    }
    
    public UserControl P1Editor {
      get;
      protected set;
    }
    
    public UserControl NEditor {
      get;
      protected set;
    }
    
    public UserControl P0Editor {
      get;
      protected set;
    }
    
    public UserControl NotesEditor {
      get;
      protected set;
    }

    public IBaseEditor ActionBaseEditor {
      get { return ActionEditor as IBaseEditor; }
    }

    public IBaseEditor P1BaseEditor {
      get { return P1Editor as IBaseEditor; }
    }

    public IBaseEditor NBaseEditor {
      get { return NEditor as IBaseEditor; }
    }

    public IBaseEditor P0BaseEditor {
      get { return P0Editor as IBaseEditor; }
    }

    public IBaseEditor NotesBaseEditor {
      get { return NotesEditor as IBaseEditor; }
    }

    private bool CancelQualifierChangeing(int qualifier) {
      ChangeLevelTwoEditorQualifierEventArgs args = new ChangeLevelTwoEditorQualifierEventArgs(new SfcLevelTwoStepEditorParams(StepReference, qualifier));
      OnQualifierChanged(args);
      return args.Cancel;
    }
    
    private void OnActionClick(object sender, System.EventArgs e) {
      if (IsActionMode)
        return;

      if (CancelQualifierChangeing(ActionQualifierId))
        return;

      ShowActionEditor();
    }

    private void OnP1Click(object sender, System.EventArgs e) {
      if (IsP1Mode)
        return;

      if (CancelQualifierChangeing(P1QualifierId))
        return;

      ShowP1Editor();
    }

    private void OnNClick(object sender, System.EventArgs e) {
      if (IsNMode)
        return;

      if (CancelQualifierChangeing(NQualifierId))
        return;

      ShowNEditor();
    }

    private void OnP0Click(object sender, System.EventArgs e) {
      if (IsP0Mode)
        return;

      if (CancelQualifierChangeing(P0QualifierId))
        return;

      ShowP0Editor();
    }

    private void OnNotesClick(object sender, System.EventArgs e) {
      if (IsNotesMode)
        return;

      if (CancelQualifierChangeing(NotesQualifierId))
        return;

      ShowNotesEditor();
    }

    public void ShowActionEditor() {
      // Set UI.
      buttonAction.Checked = true;
      buttonP1.Checked = false;
      buttonN.Checked = false;
      buttonP0.Checked = false;
      buttonNotes.Checked = false;

      // Step.
      labelStep.Text = string.Format("Step: {0} - Action", StepReference);
      Qualifier = ActionQualifierId;

      // Hide all editors.
      HideP1();
      HideN();
      HideP0();
      HideNotes();

      // Show Action editor.
      PrepareActionEditor();
      ShowEditor(ActionEditor);
    }

    public void ShowP1Editor() {
      // Set UI.
      buttonAction.Checked = false;
      buttonP1.Checked = true;
      buttonN.Checked = false;
      buttonP0.Checked = false;
      buttonNotes.Checked = false;

      // Step.
      labelStep.Text = string.Format("Step: {0} - P1", StepReference);
      Qualifier = P1QualifierId;

      // Hide all editors.
      HideAction();
      HideN();
      HideP0();
      HideNotes();

      // Show P1 editor.
      PrepareP1Editor();
      ShowEditor(P1Editor);
    }

    public void ShowNEditor() {
      // Set UI.
      buttonAction.Checked = false;
      buttonP1.Checked = false;
      buttonN.Checked = true;
      buttonP0.Checked = false;
      buttonNotes.Checked = false;

      // Step.
      labelStep.Text = string.Format("Step: {0} - N", StepReference);
      Qualifier = NQualifierId;

      // Hide all editors.
      HideAction();
      HideP1();
      HideP0();
      HideNotes();

      // Show N editor.
      PrepareNEditor();
      ShowEditor(NEditor);
    }

    public void ShowP0Editor() {
      // Set UI.
      buttonAction.Checked = false;
      buttonP1.Checked = false;
      buttonN.Checked = false;
      buttonP0.Checked = true;
      buttonNotes.Checked = false;

      // Step.
      labelStep.Text = string.Format("Step: {0} - P0", StepReference);
      Qualifier = P0QualifierId;

      // Hide all editors.
      HideAction();
      HideP1();
      HideN();
      HideNotes();

      // Show P0 editor.
      PrepareP0Editor();
      ShowEditor(P0Editor);
    }

    public void ShowNotesEditor() {
      // Set UI.
      buttonAction.Checked = false;
      buttonP1.Checked = false;
      buttonN.Checked = false;
      buttonP0.Checked = false;
      buttonNotes.Checked = true;

      // Step.
      labelStep.Text = string.Format("Step: {0} - Notes", StepReference);
      Qualifier = NotesQualifierId;

      // Hide all editors.
      HideAction();
      HideP1();
      HideN();
      HideP0();

      // Show Notes editor.
      PrepareNotesEditor();
      ShowEditor(NotesEditor);
    }

    private void PrepareActionEditor() {
      if (SfcLevelOneEditor == null || ((IPOUEditor)SfcLevelOneEditor).InnerEditor == null)
        return;

      // Not exists create it.
      if (ActionEditor == null) {
        ActionEditor = new StEditor(SfcLevelOneEditor.ProgrammingModel) {
          Dock = DockStyle.Fill
        };
        ((StEditor)ActionEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
        ((StEditor)ActionEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
      }

      // Set Step.
      SfcLevelTwoHelper.SetStepEx(ActionEditor, StepReference, SfcLevelTwoQualifiers.Default);
      OpenLevelTwoEditor(ActionBaseEditor, ((IPOUEditor)SfcLevelOneEditor).InnerEditor.GetStepCode_Def(StepReference));
      SubscribeToLevelTwoEditorModification(ActionBaseEditor);
    }

    private void PrepareP1Editor() {
      if (SfcLevelOneEditor == null || ((IPOUEditor)SfcLevelOneEditor).InnerEditor == null)
        return;

      PrepareP1Editor(((IPOUEditor)SfcLevelOneEditor).InnerEditor.GetStepLanguageP1(StepReference));
    }

    private void PrepareP1Editor(int language) {
      if (SfcLevelOneEditor == null || ((IPOUEditor)SfcLevelOneEditor).InnerEditor == null)
        return;

      // Not exists create it.
      if (P1Editor == null) {
        switch (language) {
          case StLanguage:
            P1Editor = new StEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((StEditor)P1Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((StEditor)P1Editor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;

          case LdLanguage:
            P1Editor = new LdEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((LdEditor)P1Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((LdEditor)P1Editor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;

          case FbdLanguage:
            P1Editor = new FbdEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((FbdEditor)P1Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((FbdEditor)P1Editor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;

          default:
            P1Editor = new StEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((StEditor)P1Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((StEditor)P1Editor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;
        }
      }

      // Set Step.
      SfcLevelTwoHelper.SetStepEx(P1Editor, StepReference, SfcLevelTwoQualifiers.P1);
      OpenLevelTwoEditor(P1BaseEditor, ((IPOUEditor)SfcLevelOneEditor).InnerEditor.GetStepCode_P1(StepReference));
      SubscribeToLevelTwoEditorModification(P1BaseEditor);
    }

    private void PrepareNEditor() {
      if (SfcLevelOneEditor == null || ((IPOUEditor)SfcLevelOneEditor).InnerEditor == null)
        return;

      PrepareNEditor(((IPOUEditor)SfcLevelOneEditor).InnerEditor.GetStepLanguageN(StepReference));
    }

    private void PrepareNEditor(int language) {
      if (SfcLevelOneEditor == null || ((IPOUEditor)SfcLevelOneEditor).InnerEditor == null)
        return;

      // Not exists create it.
      if (NEditor == null) {
        switch (language) {
          case StLanguage:
            NEditor = new StEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((StEditor)NEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((StEditor)NEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;

          case LdLanguage:
            NEditor = new LdEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((LdEditor)NEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((LdEditor)NEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;

          case FbdLanguage:
            NEditor = new FbdEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((FbdEditor)NEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((FbdEditor)NEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;

          default:
            NEditor = new StEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((StEditor)NEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((StEditor)NEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;
        }
      }

      // Set Step.
      SfcLevelTwoHelper.SetStepEx(NEditor, StepReference, SfcLevelTwoQualifiers.N);
      OpenLevelTwoEditor(NBaseEditor, ((IPOUEditor)SfcLevelOneEditor).InnerEditor.GetStepCode_N(StepReference));
      SubscribeToLevelTwoEditorModification(NBaseEditor);
    }

    private void PrepareP0Editor() {
      if (SfcLevelOneEditor == null || ((IPOUEditor)SfcLevelOneEditor).InnerEditor == null)
        return;

      PrepareP0Editor(((IPOUEditor)SfcLevelOneEditor).InnerEditor.GetStepLanguageP0(StepReference));
    }

    private void PrepareP0Editor(int language) {
      if (SfcLevelOneEditor == null || ((IPOUEditor)SfcLevelOneEditor).InnerEditor == null)
        return;

      // Not exists create it.
      if (P0Editor == null) {
        switch (language) {
          case StLanguage:
            P0Editor = new StEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((StEditor)P0Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((StEditor)P0Editor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;

          case LdLanguage:
            P0Editor = new LdEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((LdEditor)P0Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((LdEditor)P0Editor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;

          case FbdLanguage:
            P0Editor = new FbdEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((FbdEditor)P0Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((FbdEditor)P0Editor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;

          default:
            P0Editor = new StEditor(SfcLevelOneEditor.ProgrammingModel) {
              Dock = DockStyle.Fill
            };
            ((StEditor)P0Editor).EditorPanel.SelectionChanged += OnSelectionChanged;
            ((StEditor)P0Editor).EditorPanel.ProgrammingTools = ProgrammingTools;
            break;
        }
      }

      // Set Step.
      SfcLevelTwoHelper.SetStepEx(P0Editor, StepReference, SfcLevelTwoQualifiers.P0);
      OpenLevelTwoEditor(P0BaseEditor, ((IPOUEditor)SfcLevelOneEditor).InnerEditor.GetStepCode_P0(StepReference));
      SubscribeToLevelTwoEditorModification(P0BaseEditor);
    }

    private void PrepareNotesEditor() {
      if (SfcLevelOneEditor == null || ((IPOUEditor)SfcLevelOneEditor).InnerEditor == null)
        return;

      // Not exists create it.
      if (NotesEditor == null) {
        NotesEditor = new SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors.NotesEditor(SfcLevelOneEditor.ProgrammingModel) {
          Dock = DockStyle.Fill
        };
        ((SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors.NotesEditor)NotesEditor).EditorPanel.SelectionChanged += OnSelectionChanged;
        ((SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors.NotesEditor)NotesEditor).EditorPanel.ProgrammingTools = ProgrammingTools;
      }

      // Set Step.
      SfcLevelTwoHelper.SetStepEx(NotesEditor, StepReference, SfcLevelTwoQualifiers.Notes);
      OpenLevelTwoEditor(NotesBaseEditor, ((IPOUEditor)SfcLevelOneEditor).InnerEditor.GetStepNote(StepReference));
      SubscribeToLevelTwoEditorModification(NotesBaseEditor);
    }

    private void OpenLevelTwoEditor(IBaseEditor be, string levelTwoText) {
      if (be == null)
        return;

      if (string.IsNullOrEmpty(levelTwoText))
        levelTwoText = "\r\n";

      be.OpenProgram(((IPOUEditor)SfcLevelOneEditor).InnerModel, levelTwoText);
    }

    // Hides a single editor.
    private void HideAction() {
      if (ActionEditor == null)
        return;

      SetActionCodeToLevelOne();
      HideEditor(ActionEditor);
    }

    private void SetActionCodeToLevelOne() {
      if (ActionBaseEditor == null || !ActionBaseEditor.IsModified)
        return;
      
      string levelOneCode = SfcLevelTwoHelper.GetInnerEditorText(((IPOUEditor)ActionBaseEditor).InnerEditor);
      ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetStepCode_Def(StepReference, levelOneCode);
      ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetModified(true);
      ((IPOUEditor)ActionBaseEditor).InnerEditor.SetModified(false);
    }

    private void HideP1() {
      if (P1Editor == null)
        return;

      SetP1CodeToLevelOne();
      HideEditor(P1Editor);
    }

    private void SetP1CodeToLevelOne() {
      if (P1BaseEditor == null || !P1BaseEditor.IsModified)
        return;
      
      string levelOneCode = SfcLevelTwoHelper.GetInnerEditorText(((IPOUEditor)P1BaseEditor).InnerEditor);
      ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetStepCode_P1(StepReference, levelOneCode);
      ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetModified(true);
      ((IPOUEditor)P1BaseEditor).InnerEditor.SetModified(false);
    }

    private void HideN() {
      if (NEditor == null)
        return;

      SetNCodeToLevelOne();
      HideEditor(NEditor);
    }

    private void SetNCodeToLevelOne() {
      if (NBaseEditor == null || !NBaseEditor.IsModified)
        return;
      
      string levelOneCode = SfcLevelTwoHelper.GetInnerEditorText(((IPOUEditor)NBaseEditor).InnerEditor);
      ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetStepCode_N(StepReference, levelOneCode);
      ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetModified(true);
      ((IPOUEditor)NBaseEditor).InnerEditor.SetModified(false);
    }

    private void HideP0() {
      if (P0Editor == null)
        return;

      SetP0CodeToLevelOne();
      HideEditor(P0Editor);
    }

    private void SetP0CodeToLevelOne() {
      if (P0BaseEditor == null || !P0BaseEditor.IsModified)
        return;
      
      string levelOneCode = SfcLevelTwoHelper.GetInnerEditorText(((IPOUEditor)P0BaseEditor).InnerEditor);
      ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetStepCode_P0(StepReference, levelOneCode);
      ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetModified(true);
      ((IPOUEditor)P0BaseEditor).InnerEditor.SetModified(false);
    }

    private void HideNotes() {
      if (NotesEditor == null)
        return;

      SetNotesCodeToLevelOne();
      HideEditor(NotesEditor);
    }

    private void SetNotesCodeToLevelOne() {
      if (NotesBaseEditor == null || !NotesBaseEditor.IsModified)
        return;
      
      string levelOneCode = SfcLevelTwoHelper.GetInnerEditorText(((IPOUEditor)NotesBaseEditor).InnerEditor);
      ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetStepNote(StepReference, levelOneCode);
      ((IPOUEditor)SfcLevelOneEditor).InnerEditor.SetModified(true);
      ((IPOUEditor)NotesBaseEditor).InnerEditor.SetModified(false);
    }

    // Shows the specified editor.
    public void ShowEditor(UserControl editor) {
      panel.Controls.Add(editor);
    }

    // Hides the specified editor.
    public void HideEditor(UserControl editor) {
      IBaseEditor baseEditor = editor as IBaseEditor;
      if (baseEditor != null) {
        baseEditor.CloseProgram();
      }

      panel.Controls.Remove(editor);
    }

    public bool IsActualStep(int stepID, string stepQualifier) {
      return StepReference == stepID && IsActualStepQualifier(stepQualifier);
    }

    public bool IsActualStep(int stepID, int stepQualifierID) {
      return StepReference == stepID && IsActualStepQualifier(stepQualifierID);
    }

    public bool IsActualStepQualifier(string stepQualifier) {
      if (IsP1Mode) {
        return string.Compare(stepQualifier, SfcLevelTwoDefines.QualifierP1, System.StringComparison.OrdinalIgnoreCase) == 0;
      }

      if (IsNMode) {
        return string.Compare(stepQualifier, SfcLevelTwoDefines.QualifierN, System.StringComparison.OrdinalIgnoreCase) == 0;
      }

      if (IsP0Mode) {
        return string.Compare(stepQualifier, SfcLevelTwoDefines.QualifierP0, System.StringComparison.OrdinalIgnoreCase) == 0;
      }

      if (IsActionMode) {
        return string.Compare(stepQualifier, SfcLevelTwoDefines.QualifierAction, System.StringComparison.OrdinalIgnoreCase) == 0;
      }

      if (IsNotesMode) {
        return string.Compare(stepQualifier, SfcLevelTwoDefines.QualifierNotes, System.StringComparison.OrdinalIgnoreCase) == 0;
      }

      return false;
    }

    public bool IsActualStepQualifier(int stepQualifierID) {
      if (IsP1Mode) {
        return stepQualifierID == P1QualifierId;
      }

      if (IsNMode) {
        return stepQualifierID == NQualifierId;
      }

      if (IsP0Mode) {
        return stepQualifierID == P0QualifierId;
      }

      if (IsActionMode) {
        return stepQualifierID == ActionQualifierId;
      }

      if (IsNotesMode) {
        return stepQualifierID == NotesQualifierId;
      }

      return false;
    }

    #endregion

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SfcLevelTwoStepEditor));
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.buttonClose = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.buttonNotes = new System.Windows.Forms.ToolStripButton();
      this.buttonP0 = new System.Windows.Forms.ToolStripButton();
      this.buttonN = new System.Windows.Forms.ToolStripButton();
      this.buttonP1 = new System.Windows.Forms.ToolStripButton();
      this.buttonAction = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.labelStep = new System.Windows.Forms.ToolStripLabel();
      this.splitter = new System.Windows.Forms.Splitter();
      this.panel = new System.Windows.Forms.Panel();
      this.toolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStrip
      // 
      this.toolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonClose,
            this.toolStripSeparator1,
            this.buttonNotes,
            this.buttonP0,
            this.buttonN,
            this.buttonP1,
            this.buttonAction,
            this.toolStripSeparator2,
            this.labelStep});
      this.toolStrip.Location = new System.Drawing.Point(0, 0);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.BackColor = System.Drawing.Color.LightGray;
      this.toolStrip.ShowItemToolTips = true;
      this.toolStrip.Size = new System.Drawing.Size(640, 25);
      this.toolStrip.TabIndex = 0;
      this.toolStrip.Text = "Step";
      // 
      // buttonClose
      // 
      this.buttonClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.buttonClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
      this.buttonClose.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.Size = new System.Drawing.Size(23, 22);
      this.buttonClose.Text = "Close";
      this.buttonClose.Click += OnCloseClick;
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
      // 
      // buttonNotes
      // 
      this.buttonNotes.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.buttonNotes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.buttonNotes.Image = ((System.Drawing.Image)(resources.GetObject("buttonNotes.Image")));
      this.buttonNotes.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.buttonNotes.Name = "buttonNotes";
      this.buttonNotes.Size = new System.Drawing.Size(23, 22);
      this.buttonNotes.Text = "Notes";
      this.buttonNotes.Click += OnNotesClick;
      // 
      // buttonP0
      // 
      this.buttonP0.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.buttonP0.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.buttonP0.Image = ((System.Drawing.Image)(resources.GetObject("buttonP0.Image")));
      this.buttonP0.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.buttonP0.Name = "buttonP0";
      this.buttonP0.Size = new System.Drawing.Size(23, 22);
      this.buttonP0.Text = "P0";
      this.buttonP0.Click += OnP0Click;
      // 
      // buttonN
      // 
      this.buttonN.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.buttonN.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.buttonN.Image = ((System.Drawing.Image)(resources.GetObject("buttonN.Image")));
      this.buttonN.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.buttonN.Name = "buttonN";
      this.buttonN.Size = new System.Drawing.Size(23, 22);
      this.buttonN.Text = "N";
      this.buttonN.Click += OnNClick;
      // 
      // buttonP1
      // 
      this.buttonP1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.buttonP1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.buttonP1.Image = ((System.Drawing.Image)(resources.GetObject("buttonP1.Image")));
      this.buttonP1.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.buttonP1.Name = "buttonP1";
      this.buttonP1.Size = new System.Drawing.Size(23, 22);
      this.buttonP1.Text = "P1";
      this.buttonP1.Click += OnP1Click;
      // 
      // buttonAction
      // 
      this.buttonAction.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.buttonAction.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.buttonAction.Image = ((System.Drawing.Image)(resources.GetObject("buttonAction.Image")));
      this.buttonAction.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.buttonAction.Name = "buttonAction";
      this.buttonAction.Size = new System.Drawing.Size(23, 22);
      this.buttonAction.Text = "Action";
      this.buttonAction.Click += OnActionClick;
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
      // 
      // labelStep
      // 
      this.labelStep.Name = "labelStep";
      this.labelStep.Size = new System.Drawing.Size(33, 22);
      this.labelStep.Text = "Step:";
      // 
      // splitter
      // 
      this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
      this.splitter.Location = new System.Drawing.Point(0, 25);
      this.splitter.Name = "splitter";
      this.splitter.Size = new System.Drawing.Size(640, 3);
      this.splitter.TabIndex = 1;
      this.splitter.TabStop = false;
      this.splitter.Visible = false;
      // 
      // panel
      // 
      this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel.Location = new System.Drawing.Point(0, 28);
      this.panel.Name = "panel";
      this.panel.Size = new System.Drawing.Size(640, 452);
      this.panel.TabIndex = 2;
      // 
      // SfcLevelTwoStepEditor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panel);
      this.Controls.Add(this.splitter);
      this.Controls.Add(this.toolStrip);
      this.Name = "SfcLevelTwoStepEditor";
      this.Size = new System.Drawing.Size(640, 480);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
