/*
 * Shows the program properties dialog and writes back each changed field in turn: comment, enabled
 * flag, schedule, parameters (sub-programs and UDFBs only) and finally the name. Each changed
 * field triggers its own SaveProject, so one confirmed dialog can save the project up to five
 * times. A parameter change pauses database events and hands them back to a started task that
 * resumes them after about 3000 ms and fires a programs event with the ProgramID. A rename closes
 * the program's editor, renames it in the project and refreshes the tree before saving. A build
 * message is printed only if at least one field changed.
 */
using System.Threading.Tasks;
using System.Windows;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class EditProgramPropertiesIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel tool = GetProgrammingModel(parameter);
            if ((null == tool))
            {
                // Nothing to do
                return;
            }

            // The target is a ProgramModel or a container's Program; no variable fallback is used
            // here.
            ProgramModel program = GetProgramModel(parameter);
            if ((null == program))
            {
                ProgramContainer programContainer = GetProgramContainer(parameter);
                if ((null == programContainer))
                {
                    // Nothing to do
                    return;
                }
                program = programContainer.Program;
                if ((null == program))
                {
                    // Nothing to do
                    return;
                }
            }

            ProjectModel project = program.Project;
            if ((null == project))
            {
                // Nothing to do
                return;
            }

            // Saving is requested before the dialog is built from the program.
            tool.FireSaveFile(program);
            ProgramProperties programProperties = new ProgramProperties(program);

            // The false flag is passed where the parameters command passes true; a dialog result
            // of false ends the command with no changes.
            IsOk = NewProgramControl.ShowModal(programProperties, Resources.EditProgramPropertiesIECCommand_Execute_Program_Properties, false,
                                               ResizeMode.NoResize,
                                               360, 530);

            if (!IsOk)
            {
                // Nothing to do
                return;
            }

            // Set by any branch that applies a change and checked at the end to decide whether to
            // print the build message.
            bool isChanged = false;

            // To project and db
            if (string.Compare(program.Comment, programProperties.Comment, System.StringComparison.OrdinalIgnoreCase) !=
                0)
            {
                // Comparison ignores case, so changing "Motor" to "motor" is treated as no change
                // and is not stored.
                program.Comment = programProperties.Comment;

                project.SaveProject();

                isChanged = true;
            }

            // To project and tree node
            if (program.Enabled != programProperties.Enabled)
            {
                program.Enabled = programProperties.Enabled;

                project.SaveProject();

                // Only the enabled flag refreshes the tree item right away.
                tool.FireRefreshProjectsTreeItem(program);

                isChanged = true;
            }

            // To project and db
            if (program.GetProgramSchedule() != programProperties.ProgramSchedule)
            {
                program.SetProgramSchedule(programProperties.ProgramSchedule);

                project.SaveProject();

                isChanged = true;
            }

            // To project and db
            if ((program.IsSubProgram())
                || program.IsUDFB())
            {
                // Applied only when the dialog's parameters differ from the program's current
                // ones; the static ApplyParameters overload is used here.
                if (!programProperties.Parameters.IsEqualParameters(program))
                {
                    tool.PauseDBEvents = true;
                    ProgramParameters.ApplyParameters(programProperties.Parameters, program);
                    project.SaveProject();

                    // The started task waits about three seconds, then resumes events and fires
                    // the event with the program's ID.
                    Task.Factory.StartNew(() =>
                                              {
                                                  System.Threading.Thread.Sleep(3000);

                                                  tool.PauseDBEvents = false;
                                                  tool.FireProgramsEventCrossThread(131082u,
                                                                                    program.ProgramID);
                                              });


                    isChanged = true;
                }
            }

            // Case-insensitive comparison: renaming "Main" to "MAIN" skips the rename branch
            // entirely.
            if (string.Compare(program.Name, programProperties.Name, System.StringComparison.OrdinalIgnoreCase) != 0)
            {
                // Verify the name
                if (project.ContainsProgram(programProperties.Name))
                {
                    // On a duplicate name the command returns, so no build message is printed even
                    // if earlier fields were already saved.
                    MessageModelHelper.ShowErrorMessage(string.Format(Resources.ValidateName_Program_already_exist, programProperties.Name),
                                         "EAS II");
                    return;
                }

                // Name validity is checked against the program's database client, project,
                // language, section and parent ID.
                if (!ProgramModel.IsValidName(program.DatabaseClient, program.DatabaseProject, program.ProgramLanguage, program.ProgramSection,
                                              program.ParentID, programProperties.Name))
                {
                    MessageModelHelper.ShowErrorMessage(string.Format(Resources.Invalid_program_name, programProperties.Name),
                                         "EAS II");
                    return;
                }

                // Sequence matters: layout refresh, editor close, rename in the project, tree
                // refresh, accessibility update, then save.
                tool.PauseDBEvents = false;
                // Remove its layout
                tool.FireRefreshProjectsItemLayout(program);
                // Close program before rename
                tool.FireCloseProgramEditor(program);
                // Program's core
                project.RenameProgram(program.Name, programProperties.Name);
                // Use pure tree node refresh otherwise we'll have a redraw tree node that collapses other stuff
                tool.FireRefreshProjectsItem(program);

                tool.FireUpdateAccessibility();

                // Call it after the tree refresh since it may call double FireRefreshProjectsItem
                project.SaveProject();

                isChanged = true;
            }

            // Only reached when no rename validation failed.
            if (isChanged)
            {
                PrintBuildMessage(tool, string.Format(Resources.EditProgramPropertiesIECCommand_Execute_Program_properties_have_been_changed,
                                                program.Name));
            }
        }

        /// <summary>
        /// Enabled for any program from GetProgramModelEx that has a project; read-only or
        /// connected state is not checked.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if ((null == programmingModel))
            {
                return false;
            }

            ProgramModel program = GetProgramModelEx(parameter);
            if ((null == program))
            {
                return false;
            }

            ProjectModel project = program.Project;
            return (null != project);
        }
    }
}
