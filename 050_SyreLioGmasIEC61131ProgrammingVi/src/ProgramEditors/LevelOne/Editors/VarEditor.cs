using System;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    /// <summary>
    /// Text editor of a group of variables: it hosts a variables editor panel opened on the group.
    /// </summary>
    public class VarEditor : UserControl, IBaseEditor, IValidateCommand
    {
        public VarEditor(ProgrammingModel programmingModel, EditVariablesModel editVariablesModel)
        {
            EditorPanel = new VarEditorPanel(programmingModel) { Dock = DockStyle.Fill };
            Controls.Add(EditorPanel);
            EditorPanel.OpenProgram(editVariablesModel);
        }

        public VarEditorPanel EditorPanel { get; private set; }

        public Edit InnerEditor
        {
            get { return EditorPanel.InnerEditor; }
        }

        public IntPtr InnerHWND
        {
            get { return EditorPanel.InnerHWND; }
        }

        public IProjectContainer InnerModel
        {
            get { return EditorPanel.InnerModel; }
        }

        public ProgrammingModel ProgrammingModel
        {
            get { return EditorPanel.ProgrammingModel; }
        }

        public bool IsModified
        {
            get { return EditorPanel.IsModified; }
        }

        public bool HasSelection
        {
            get { return EditorPanel.HasSelection; }
        }

        /// <summary>
        /// A command may close the editor only when what it holds can be saved (or nothing changed).
        /// </summary>
        public bool Validate(object command)
        {
            return InnerEditor == null || !IsModified || InnerEditor.CanSave();
        }

        public void EnableDebugging(bool enableDebug)
        {
            EditorPanel.EnableDebugging(enableDebug);
        }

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
    }
}
