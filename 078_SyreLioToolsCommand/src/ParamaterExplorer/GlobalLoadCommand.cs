/*
 * Asks the user to confirm a parameter load, and on Yes loads parameters into every connected
 * target in the workspace. Each target is matched by type, single-axis drives first and then
 * Maestro targets, and is passed to the matching load action with the explorer model received as
 * the command parameter. Targets of any other type are skipped.
 */
using Common.Logging;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Main.Model;
using SyreLio.Tools.Action.ParameterExplorer;
using SyreLio.Tools.Command.Properties;
using SyreLio.Target.Model;
using System;
using System.Windows.Input;
using System.Windows.Forms;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tools.Command.ParamaterExplorer
{
    public class GlobalLoadCommand : ICommand
    {
        /// <summary>
        /// One logger per command instance, handed to the drive load action so its messages are
        /// reported under this command's type.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof(GlobalLoadCommand));

        public bool CanExecute(object parameter)
        {
            // Returns true without looking at the parameter, so the command is always enabled.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            DialogResult answer;
            // Nothing is loaded unless the user answers Yes.
            answer = MessagePanel.ShowQuestionMessagePanel(Resources.LoadNotification, Resources.LoadMessage, MessageBoxButtons.YesNo);
            if (answer == DialogResult.Yes)
            {
                ParametersExplorerModel model;
                // A parameter of any other type gives null here, and that null is passed unchanged
                // to both load actions.
                model = parameter as ParametersExplorerModel;

                SingleAxisTargetModel drive;
                MaestroTargetModel gmas;

                foreach (TargetModel target in MainModel.Instance.Workspace.Targets)
                {
                    if (target.Connected)
                    {
                        // A target is first tested as a single-axis drive; only if that cast fails
                        // is it tried as a Maestro target.
                        drive = target as SingleAxisTargetModel;
                        if (drive != null)
                        {
                            LoadDriveAction.LDCommand(model, drive, log);
                        }
                        else
                        {
                            gmas = target as MaestroTargetModel;
                            if (gmas != null)
                            {
                                LoadGmasAction.GmasLoadParameters(model, gmas);
                            }
                        }
                    }
                }
            }
        }
    }
}
