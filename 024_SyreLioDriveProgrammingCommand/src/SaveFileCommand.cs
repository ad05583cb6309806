namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.DriveProgramming.Model.Interface;

    /// <summary>
    /// Saves a program editor: the one passed in, or the active editor of the tool model passed in,
    /// whose project the save marks modified. Enabled while that editor has unsaved changes.
    /// </summary>
    public class SaveFileCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            IProgramEditorModel editor = GetEditor(parameter);
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (editor != null && editor.Save() && toolModel != null && toolModel.GetProjectModel(editor) != null)
            {
                // A saved edit of a project's program is a modification of that project.
                toolModel.GetProjectModel(editor).ModificationTime = System.DateTime.Now;
            }
        }

        public override bool CanExecute(object parameter)
        {
            IProgramEditorModel editor = GetEditor(parameter);
            return editor != null && editor.IsChanged;
        }

        private static IProgramEditorModel GetEditor(object parameter)
        {
            IProgramEditorModel editor = parameter as IProgramEditorModel;
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (editor == null && toolModel != null)
            {
                editor = toolModel.ActiveEditorModel;
            }
            return editor;
        }
    }
}
