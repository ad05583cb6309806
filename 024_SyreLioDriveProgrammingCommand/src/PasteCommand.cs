#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using System.Windows.Forms;
    using SyreLio.Core.UI.Tree;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.DriveProgramming.Model.SolutionTree;
    using SyreLio.ErrorProcessing;

    /// <summary>
    /// Forwards paste to the workspace model. CanExecute accepts any DriveUPtoolModel and checks no
    /// editor or clipboard state.
    /// </summary>
    public class PasteCommand : CommandImpl
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            var workspaceModel = parameter as DriveUPtoolModel;
            if (workspaceModel != null)
            {
                workspaceModel.Call_PasteCommand();
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance [can execute] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            var workspaceModel = parameter as DriveUPtoolModel;

            if (workspaceModel != null)
            {
                return true;
            }

            return false;
        }
    }
}
