using System;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    /// <summary>
    /// Editor of the notes of an SFC step or transition: it hosts a notes editor panel and passes
    /// the editor calls on to it.
    /// </summary>
    public class NotesEditor : UserControl, IBaseEditor, IDebuggingPresenter, IPOUEditor, IBreakpointContextProvider, IEditorContextProvider, IEditorContextOwner, IModifiableOwner, ISfcLevelTwoEditorParamsOwner
    {
        public NotesEditor(ProgrammingModel programmingModel)
        {
            EditorPanel = new NotesEditorPanel(programmingModel) { Dock = DockStyle.Fill };
            Controls.Add(EditorPanel);
        }

        public NotesEditorPanel EditorPanel { get; private set; }

        #region IModifiableOwner

        public IModifiable Modifiable
        {
            get { return EditorPanel; }
        }

        #endregion

        #region IBaseEditor

        public void OpenProgram(IProjectContainer model)
        {
            EditorPanel.OpenProgram(model);
        }

        public void OpenProgram(IProjectContainer model, string text)
        {
            EditorPanel.OpenProgram(model, text);
        }

        public void SaveProgram()
        {
            EditorPanel.SaveProgram();
        }

        public void CloseProgram()
        {
            EditorPanel.CloseProgram();
        }

        public void EnableDebugging(bool enableDebug)
        {
            EditorPanel.EnableDebugging(enableDebug);
        }

        public void SetProperties(string properties)
        {
            EditorPanel.SetProperties(properties);
        }

        public void ShowError(string error)
        {
            EditorPanel.ShowError(error);
        }

        public void ShowBreakpoints()
        {
            EditorPanel.ShowBreakpoints();
        }

        public bool IsModified
        {
            get { return EditorPanel.IsModified; }
        }

        public bool HasSelection
        {
            get { return EditorPanel.HasSelection; }
        }

        public IntPtr InnerHWND
        {
            get { return EditorPanel.InnerHWND; }
        }

        public Edit InnerEditor
        {
            get { return EditorPanel.InnerEditor; }
        }

        public IProjectContainer InnerModel
        {
            get { return EditorPanel.InnerModel; }
        }

        public ProgrammingModel ProgrammingModel
        {
            get { return EditorPanel.ProgrammingModel; }
        }

        #endregion

        #region IBreakpointContextProvider

        public BreakpointLocation GetBreakpointContext()
        {
            return EditorPanel.GetBreakpointContext();
        }

        public void UpdateBreakpointContext()
        {
            EditorPanel.UpdateBreakpointContext();
        }

        #endregion

        #region IEditorContextProvider

        public IEditorContext EditorContext
        {
            get { return EditorPanel.EditorContext; }
        }

        public void UpdateEditorContext()
        {
            EditorPanel.UpdateEditorContext();
        }

        #endregion

        #region ISfcLevelTwoEditorParamsOwner

        public SfcLevelTwoEditorParams LevelTwoEditorParams { get; set; }

        #endregion
    }
}
