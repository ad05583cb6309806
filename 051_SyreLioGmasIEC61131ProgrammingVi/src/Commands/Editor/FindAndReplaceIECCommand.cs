using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    /// <summary>
    /// Opens find and replace for a program, a graphic or a project (its global defines), with
    /// the text to find if one is given: the programs editor receives it as an editor command.
    /// </summary>
    public class FindAndReplaceIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            var container = GetFindContainer(parameter);
            if (programming == null || container == null)
                return;

            programming.FireEditorCommand(new EditorCommandFindArgv(container, GetString(parameter) ?? string.Empty));
        }

        public override bool CanExecute(object parameter)
        {
            var container = GetFindContainer(parameter);
            return GetProgrammingModel(parameter) != null && container != null && container.Project != null;
        }

        /// <summary>
        /// The program or graphic given; a project stands for its whole container.
        /// </summary>
        private ProjectContainer GetFindContainer(object parameter)
        {
            var container = GetProjectContainer(parameter);
            if (container != null)
                return container;

            var project = GetProjectModel(parameter);
            return project == null ? null : new ProjectContainer(project);
        }
    }
}
