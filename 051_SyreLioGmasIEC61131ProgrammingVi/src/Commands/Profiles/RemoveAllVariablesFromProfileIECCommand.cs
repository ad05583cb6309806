/*
 * Removes every variable from the profile in the command parameter after the user confirms, then
 * reparses the project's profiles. If the user declines, nothing changes. If RemoveAll fails, an
 * error is shown and the reparse is skipped. CanExecute needs a writable, unconnected project and
 * a profile whose Variables list exists and has at least one entry, so a null or empty list
 * disables the command.
 */
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Profiles
{
    public class RemoveAllVariablesFromProfileIECCommand : BaseCommandEx
    {
        #region Public Methods

        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return;
            }

            var project = GetProjectModelEx(parameter);
            if (project == null)
            {
                return;
            }

            var profile = GetProfileEx(parameter);
            if (profile == null)
            {
                return;
            }

            // The question names the profile. Declining returns before anything is changed.
            if (!MessageModelHelper.ShowQuestionMessage(string.Format(Resources.Do_you_want_to_remove_all_Variables_from_Profile, profile.Name), Resources.Remove_all_Variables_from_Profile))
            {
                return;
            }

            // RemoveAll reports success as a bool, and a false result stops before the profiles
            // are reparsed.
            if(!profile.RemoveAll())
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Cannot_remove_all_Variables_from_Profile, profile.Name), "EAS II");
                return;
            }

            project.ParseProfiles(true);
        }

        public override bool CanExecute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return false;
            }

            var project = GetProjectModelEx(parameter);
            if (project == null ||
                project.ReadOnly ||
                project.IsProjectConnected)
            {
                return false;
            }

            var profile = GetProfileEx(parameter);
            if (profile == null || profile.Variables == null)
            {
                return false;
            }

            return profile.Variables.Count > 0;
        }

        #endregion
    }
}
