#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;

    /// <summary>
    /// Print code editor
    /// </summary>
    public class PrintCommand : CommandImpl
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            // Execute makes no checks of its own. Only CanExecute requires a workspace model with
            // an active editor model.
            DriveUPtoolModel editorModel = parameter as DriveUPtoolModel;
            editorModel.Call_PrintCommand();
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
            if (workspaceModel != null && workspaceModel.ActiveEditorModel != null)
            {
                return true;
            }

            return false;
        }
    }
}
