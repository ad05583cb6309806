/*
 * Saves a graphic, cleans its project and then asks the programming model to rename the graphic's
 * item in the projects tree. Both lookups use the extended graphic resolver on the same parameter.
 * CanExecute allows this only when the project exists, is not read-only and reports itself as not
 * connected.
 */
#region Using Directives

using SyreLio.GmasIEC61131Programming.Model;

#endregion

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Graphic
{
    public class RenameGraphicIECCommand : BaseCommandEx
    {
        #region Public Methods

        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return;
            }

            var graphic = GetGraphicModelEx(parameter);
            if (graphic == null || graphic.Project == null)
            {
                return;
            }

            // The calls run in a fixed order: the save request, then CleanProject, then the tree
            // rename request. Execute stops before all three if the graphic or its project is
            // missing.
            programmingModel.FireSaveFile(graphic);
            graphic.Project.CleanProject();
            programmingModel.FireRenamehProjectsTreeItem(graphic);
        }

        public override bool CanExecute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return false;
            }

            var graphic = GetGraphicModelEx(parameter);
            if (graphic == null)
            {
                return false;
            }

            var project = graphic.Project;
            if (project == null ||
                project.ReadOnly)
            {
                return false;
            }

            return project.IsProjectNotConnected;
        }

        #endregion
    }
}
