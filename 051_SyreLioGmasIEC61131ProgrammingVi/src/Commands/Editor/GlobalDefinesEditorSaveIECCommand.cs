/*
 * Save command for the global defines editor. Unlike the other editor commands it calls
 * FireSaveFile on the model with the "GlobalDefines" container of the resolved project. CanExecute
 * checks connection state and the editor context.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    public class GlobalDefinesEditorSaveIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null)
                return;
            ProjectModel proj = GetProjectModel(parameter);
            if (proj == null)
                return;
            model.FireSaveFile(new ProjectContainer("GlobalDefines", proj));
        }

        /// <summary>
        /// Enabled only when the project is not connected and the context reports both IsModified
        /// and CanSave, so an unchanged editor never offers Save.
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

            if (ec ==null)
                return false;
            
            return (ec != null && ec.IsModified && ec.CanSave);

        }

    }
}
