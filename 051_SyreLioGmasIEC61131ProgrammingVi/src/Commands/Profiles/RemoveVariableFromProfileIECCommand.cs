/*
 * Removes one variable from its profile after the user confirms, then reparses the project's
 * profiles. Execute needs the project, the variable and the profile all resolved from the
 * parameter. The profile only supplies the name used in the question and error text; the removal
 * goes through the variable itself. CanExecute needs a writable, unconnected project and a
 * variable that is a profile member, and it does not resolve the profile.
 */
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Profiles
{
    public class RemoveVariableFromProfileIECCommand : BaseCommandEx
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

            var variable = GetVariableModel(parameter);
            if (variable == null)
            {
                return;
            }

            var profile = GetProfileEx(parameter);
            if (profile == null)
            {
                return;
            }

            if (!MessageModelHelper.ShowQuestionMessage(string.Format(Resources.Do_you_want_to_remove_Variable_from_Profile, variable.Name, profile.Name), Resources.Remove_Variable_from_Profile))
            {
                return;
            }

            // RemoveFromProfile is called without the resolved profile; that profile only labels
            // the messages around this call.
            if (!variable.RemoveFromProfile())
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Cannot_remove_Variable_from_Profile, variable.Name, profile.Name), "EAS II");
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

            var variable = GetVariableModel(parameter);
            if (variable == null)
            {
                return false;
            }

            // CanExecute can return true while Execute still returns early, because Execute also
            // requires a profile to resolve from the parameter.
            return variable.IsProfileMember;
        }

        #endregion
    }
}
