#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;

    /// <summary>
    /// Forwards redo to the workspace model. CanExecute accepts any DriveUPtoolModel and does not
    /// check for redo history.
    /// </summary>
    public class RedoCommand : CommandImpl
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
                workspaceModel.Call_RedoCommand();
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
