/*
 * Lets the user pick a variable through DBSrv.SelectVar and adds it to the profile found in the
 * command parameter. Execute resolves the project and profile, gets an ID from
 * ShowVariableSelector, looks up the variable, refuses one that is already in a profile, adds it
 * and then reparses the project's profiles. Each refusal or failure shows an error message and
 * returns before the reparse. CanExecute needs a writable, unconnected project and a profile; it
 * does not look at variables.
 */
#region Using Directives

using SyreLio.Core.UI;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using System.Windows;
using System.Windows.Interop;
using Point = SyreLio.GmasIEC61131Programming.Wrappers.WinAPI.Types.POINT;

#endregion

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Profiles
{
    public class AddVariableToProfileIECCommand : BaseCommandEx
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

            // ShowVariableSelector returns 0 when SelectVar returns false, and an ID of 0 from a
            // successful call is handled the same way. Nothing is shown in either case.
            var id = ShowVariableSelector(project);
            if (id == 0)
            {
                return;
            }
            
            var variable = VariableModel.FindVariable(id, project);
            if (variable == null)
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Invalid_variable_ID, id), "EAS II");
                return;
            }

            // Membership in any profile blocks the add, not only membership in this one. The
            // message names the profile the variable is already in.
            if (variable.IsProfileMember)
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Variable_already_in_profile, variable.Name, variable.GetProfileName()), "EAS II");
                return;
            }

            if (!variable.AddToProfile(profile))
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.AddVariableToProfileIECCommand_Execute_Profile_can_t_add_variable, profile.Name, variable.Name), "EAS II");
                return;
            }

            // Profiles are reparsed only after a successful add; every failure path has already
            // returned.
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
            if (profile == null)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Opens the selector at the current mouse cursor position with the main window's handle as
        /// parent. Returns the chosen variable ID, or 0 when SelectVar returns false. The options
        /// value and the "NewVar" argument are passed through as they stand.
        /// </summary>
        public static uint ShowVariableSelector(ProjectModel project)
        {
            var point = new Point();

            // Cursor.Position is in screen coordinates, and those are copied into the native
            // POINT.
            var mousePoint = System.Windows.Forms.Cursor.Position;
            point.x = mousePoint.X;
            point.y = System.Windows.Forms.Cursor.Position.Y;

            var mainWindowHandle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;

            var selection = new DBSrv.str_K5DBvsel
            {
                ptPos = point,
                hwndParent = mainWindowHandle,
                dwOptions = 75u
            };

            var varID = 0U;
            if (!DBSrv.SelectVar(project.DatabaseClient, project.DatabaseProject, "NewVar", ref selection, ref varID))
            {
                return 0;
            }

            return varID;
        }
        #endregion
    }
}
