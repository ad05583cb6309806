using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable
{
    /// <summary>
    /// The variable dialogs: a property grid on a variable's properties. A new variable is
    /// created from what the user entered; an existing one keeps its name, group, type and
    /// dimension and takes the new description and initial value.
    /// </summary>
    public static class VariablePropertiesControl
    {
        /// <summary>
        /// A new local variable of the program; null when cancelled or not created.
        /// </summary>
        public static VariableModel CreateNewVariable(ProgramModel program, double width, double height)
        {
            if (program == null || program.Project == null)
                return null;

            return CreateNewVariable(program.Project, program.Name, width, height);
        }

        /// <summary>
        /// A new global (or, with global false, retain) variable of the project; null when
        /// cancelled or not created.
        /// </summary>
        public static VariableModel CreateNewVariable(ProjectModel project, bool global, double width, double height)
        {
            if (project == null)
                return null;

            return CreateNewVariable(project, global ? "(Global)" : "(Retain)", width, height);
        }

        private static VariableModel CreateNewVariable(ProjectModel project, string group, double width, double height)
        {
            uint i = 1;
            while (VariableModel.FindVariable("NewVar" + i, project) != null)
            {
                ++i;
            }

            var properties = new VariableProperties("NewVar" + i, string.Empty, group, "BOOL", string.Empty, 0, 0,
                                                    VariableProperties.PrepareInitialValue(project, "BOOL", string.Empty), project);

            if (!PropertyGridControl.ShowModal(properties, Resources.VariablePropertiesControl_CreateNewVariable_Create_New_Variable, width, height))
                return null;

            return VariableModel.CreateVariable(properties);
        }

        /// <summary>
        /// True when the user confirmed and the changes were written.
        /// </summary>
        public static bool EditVariable(VariableModel variable, double width, double height)
        {
            if (variable == null || variable.Project == null)
                return false;

            VariableProperties properties = variable;
            properties.ReadOnly = true;
            string initialValue = properties.InitialValue;

            if (!PropertyGridControl.ShowModal(properties, Resources.VariablePropertiesControl_EditVariable_Variable_Properties, width, height))
                return false;

            if (properties.Description != variable.Description)
                variable.Description = properties.Description;

            if (properties.InitialValue != initialValue && variable.SetVariableInitValueEx(properties.InitialValue) != 0)
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.VariablePropertiesControl_Edit_Variable_InitValue_Error, properties.InitialValue, variable.Name));
                return false;
            }

            return true;
        }
    }
}
