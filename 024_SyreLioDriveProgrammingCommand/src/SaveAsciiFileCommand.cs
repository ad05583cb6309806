namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.DriveProgramming.Model.Interface;

    /// <summary>
    /// Saves the open editor of the project's active program as ASCII text, so that what is read
    /// from the file is what the editor shows. A program with no open editor is left as it is.
    /// </summary>
    public class SaveAsciiFileCommand : NoneRuntimeCommand
    {
        public override void Execute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel == null)
            {
                return;
            }

            DriveProjectModel project = GetProjectModel(toolModel);
            if (project == null || string.IsNullOrEmpty(project.ActiveProgramPath))
            {
                return;
            }

            IProgramEditorModel editor = toolModel.ProgramTabsModel.GetEditorModel(project.ActiveProgramPath);
            if (editor != null && editor.IsChanged)
            {
                editor.SaveAscii();
            }
        }
    }
}
