/*
 * Cut command for the global defines editor. Execute raises a cut editor command for the
 * "GlobalDefines" container of the resolved project, and CanExecute gates it on connection state
 * and the project's EditorContext.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    public class GlobalDefinesEditorCutIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null)
                return;
            ProjectModel proj = GetProjectModel(parameter);
            if (proj == null)
                return;
            model.FireEditorCommand(new EditorCommandCutArgv(new ProjectContainer("GlobalDefines", proj)));
        }

        /// <summary>
        /// False when the model, project or EditorContext is missing, or while the project is
        /// connected; otherwise the context's CanCut decides.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null)
                return false;
            ProjectModel proj = GetProjectModel(parameter);
            if (proj == null)
                return false;
            if (proj.IsProjectConnected)
                return false;
            var ec = proj.EditorContext;

            if (ec == null)
                return false;
            
            return (ec != null && ec.CanCut);
        }

    }
}
