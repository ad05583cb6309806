/*
 * Deletes a variable, first taking it out of its profile when it belongs to one, and then saves
 * the project. Execute reads the variable's project and profile before asking the user, so both
 * names are available for the messages. After confirmation, a variable with a profile goes through
 * RemoveFromProfileEx and a profile reparse. Then RemoveVariableEx runs, followed by SaveProject.
 * Each removal call reports failure through an error code, which is shown with
 * ShowDatabaseErrorMessage and ends the command. CanExecute requires a writable project that
 * reports IsProjectNotConnected.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using System.Windows.Forms;

    using SyreLio.Core.WPF.ControlHost;
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers;
    using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

    /// <summary>
    /// RemoveVariableIECCommand Class.
    /// </summary>
    public class RemoveVariableIECCommand : BaseCommandEx
    {
        #region BaseCommandEx members

        /// <summary>
        /// Executes logic.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        public override void Execute(object parameter)
        {
            var tool = this.GetProgrammingModel(parameter);
            if (tool == null)
            {
                return;
            }

            var variable = this.GetVariableModelEx(parameter);
            if (variable == null)
            {
                return;
            }

            var project = variable.Project;
            // The profile is captured before any removal; a null profile means the profile step
            // below is skipped entirely.
            var profile = variable.GetProfile();

            // Format arguments are the variable name and the project name.
            var message = string.Format(Resources.RemoveVariableIECCommand_Execute_Do_you_really_want_to_remove_Variable, variable.Name, project.Name);
            var result = MessageModelHelper.ShowQuestionMessage(message, Resources.RemoveVariableIECCommand_Execute_Remove_Variable);

            if (!result)
            {
                return;
            }

            // Both removal calls write this shared out value, and it is passed to the error dialog
            // only when the call that set it returned false.
            uint errorCode;
            if (profile != null)
            {
                // Remove variable from profile.
                if (!variable.RemoveFromProfileEx(out errorCode))
                {
                    // A failed profile removal returns here, so RemoveVariableEx is never
                    // attempted and the project is not saved.
                    ErrorHelper.ShowDatabaseErrorMessage(errorCode, string.Format(Resources.RemoveVariableIECCommand_Execute_error_variable_from, variable.Name, profile.Name));
                    return;
                }
                else
                {
                    // refresh profiles.
                    project.ParseProfiles(true);
                }
            }

            // Remove variable.
            if (!variable.RemoveVariableEx(out errorCode))
            {
                // A failure at this step shows the project name, not the profile name, and returns
                // before SaveProject and the accessibility refresh.
                ErrorHelper.ShowDatabaseErrorMessage(errorCode, string.Format(Resources.RemoveVariableIECCommand_Execute_error_variable_from, variable.Name, project.Name));
                return;
            }
            else
            {
                // save project.
                project.SaveProject();
                // DoEvents processes pending UI messages after the save and before accessibility
                // is refreshed.
                Application.DoEvents();
            }
            
            // Runs only when every removal step succeeded; a declined question or any error
            // returns earlier.
            tool.FireUpdateAccessibility();
        }

        /// <summary>
        /// Determines whether a command can be executed in its current state.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns>True if this command can be exectued otherwise false.</returns>
        public override bool CanExecute(object parameter)
        {
            var tool = this.GetProgrammingModel(parameter);
            if (tool == null)
            {
                return false;
            }

            var variable = this.GetVariableModelEx(parameter);
            if (variable == null)
            {
                return false;
            }

            var project = variable.Project;
            if (project == null || project.ReadOnly)
            {
                return false;
            }

            return project.IsProjectNotConnected;
        }

        #endregion
    }
}
