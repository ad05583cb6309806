/*
 * Base for commands that run a named task from TasksRepository. Both CanExecute and Execute wrap
 * the parameter array in a fresh OngoingTaskContext and reject it if invalid. They then defer to
 * the subclass: CanExecute(context) decides availability, Executing is a last hook that can
 * cancel, and TaskName picks the task to look up. The task is activated with the context and then
 * started. Two static helpers read and write on/off flags in the GUI options file.
 */
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using System;
using System.IO;

namespace SyreLio.GmasIEC61131Programming.Tasks.Commands
{
    public abstract class OngoingTaskCommand : BaseCommand
    {
        public abstract string TaskName { get; }

        /// <summary>
        /// Executing runs before the task is looked up, so a cancelled prompt never touches the
        /// task. Activate hands the context to the task before Start is called.
        /// </summary>
        public override void Execute(object parameter)
        {
            var context = GetContext(parameter);
            if (context == null || context.HasInvalidArgs) return;

            if (!Executing(context)) return;

            var task = GetTask();
            if (task == null) return;

            task.Activate(context);
            task.Start();
        }

        public override bool CanExecute(object parameter)
        {
            var context = GetContext(parameter);
            if (context == null || context.HasInvalidArgs) return false;

            return CanExecute(context);
        }

        public abstract bool CanExecute(OngoingTaskContext context);

        /// <summary>
        /// The default lets execution proceed. Overrides may show a dialog and return false to
        /// cancel the start.
        /// </summary>
        public virtual bool Executing(OngoingTaskContext context)
        {
            return true;
        }

        protected OngoingTaskContext GetContext(object parameter)
        {
            // Any parameter that is not an object array, including null, yields no context, which
            // disables the command and makes Execute return early.
            var parameters = parameter as object[];
            return parameters != null ? new OngoingTaskContext(parameters) : null;
        }

        protected OngoingTask GetTask()
        {
            return TasksRepository.GetByName(TaskName);
        }

        protected static bool GetGuiFileParam(string paramGrp, string paramName)
        {
            var value = ProjectModel.GetProjectFileParameter(FileHelper.GuiOptionsFile(), paramGrp, paramName);
            // A missing or empty value counts as off.
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            // The comparison ignores case and accepts only ON, YES or TRUE. For example, "yes"
            // gives true, while "OFF" or "1" give false.
            return (string.Compare(value, "ON", StringComparison.InvariantCultureIgnoreCase) == 0
                   || string.Compare(value, "YES", StringComparison.InvariantCultureIgnoreCase) == 0
                   || string.Compare(value, "TRUE", StringComparison.InvariantCultureIgnoreCase) == 0)
                   ? true : false;
        }

        protected static void SetGuiFileParam(string paramGrp, string paramName, bool value)
        {
            // Does nothing when the options folder cannot be written, so the setting is simply not
            // saved.
            if (!FileHelper.HasAccessRightsToFolder())
            {
                return;
            }
            string strVal = value ? "ON" : "OFF";
            if (File.Exists(FileHelper.GuiOptionsFile()))
            {
                ProjectModel.ResetProjectFileParameter(FileHelper.GuiOptionsFile(), paramGrp, paramName, strVal);
            }
            else
            {
                // When no options file exists yet, a new one is created with the group header on
                // the first line and the name joined directly to the value on the second, e.g.
                // PromptBeforeRunning=OFF.
                FileHelper.CreateTextFile(FileHelper.GuiOptionsFile()
                                         , String.Format("{0}\n{1}{2}", paramGrp, paramName, strVal)
                                         , true);
            }
        }

    }
}
