/*
 * Copy command for the project's global defines editor. Execute raises a copy editor command aimed
 * at a ProjectContainer named "GlobalDefines" for the resolved project, and CanExecute defers to
 * that project's EditorContext.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    public class GlobalDefinesEditorCopyIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Returns silently when the model or the project cannot be resolved from parameter.
        /// </summary>
        public override void Execute(object parameter)
        {
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null)
                return;
            ProjectModel proj = GetProjectModel(parameter);
            if (proj == null)
                return;
            model.FireEditorCommand(new EditorCommandCopyArgv(new ProjectContainer("GlobalDefines", proj)));

        }

        /// <summary>
        /// Needs a model, a project and an EditorContext that reports CanCopy. IsProjectConnected
        /// is not checked, so copy stays available while the project is connected.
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
            return (ec != null && ec.CanCopy);
        }

    }
}
