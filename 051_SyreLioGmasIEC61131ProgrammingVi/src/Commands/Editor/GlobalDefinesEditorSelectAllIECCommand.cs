/*
 * Select-all command for the global defines editor. Execute raises a select-all editor command for
 * the "GlobalDefines" container of the resolved project, and CanExecute defers to the project's
 * EditorContext.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    public class GlobalDefinesEditorSelectAllIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null)
                return;
            ProjectModel proj = GetProjectModel(parameter);
            if (proj == null)
                return;
            model.FireEditorCommand(new EditorCommandSelectAllArgv(new ProjectContainer("GlobalDefines", proj)));
        }

        /// <summary>
        /// Needs a model, a project and an EditorContext that reports CanSelectAll. The connection
        /// state is not checked, so select-all works while the project is connected.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null)
                return false;
            ProjectModel proj = GetProjectModel(parameter);
            if (proj == null)
                return false;
            var ec = proj.EditorContext;

            if (ec == null)
                return false;
            return (ec != null && ec.CanSelectAll);
        }

    }
}
