/*
 * Saves parameters on every connected target in the workspace, with no confirmation step.
 * Single-axis drives go to one shared save routine and Maestro targets to another. The command
 * parameter is ignored.
 */
using Common.Logging;
using SyreLio.Core.Base.Collections;
using SyreLio.Main.Model;
using SyreLio.Tools.Action.ParameterExplorer;
using SyreLio.Tools.Command.Properties;
using SyreLio.Target.Model;
using System;
using System.Windows.Input;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tools.Command.ParamaterExplorer
{
    public class GlobalSaveCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            // There is no condition that can disable this command.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            SingleAxisTargetModel drive;
            MaestroTargetModel gmas;

            foreach (TargetModel target in MainModel.Instance.Workspace.Targets)
            {
                // Disconnected targets are skipped, so nothing is sent to a device that is
                // offline.
                if (target.Connected)
                {
                    // The drive cast is tried first; a target that is neither type is left
                    // untouched.
                    drive = target as SingleAxisTargetModel;
                    if (drive != null)
                    {
                        Action.ParameterExplorer.CommonFunctions.SVCommand(drive);
                    }
                    else
                    {
                        gmas = target as MaestroTargetModel;
                        if (gmas != null)
                        {
                            Action.ParameterExplorer.CommonFunctions.SaveParameters(gmas);
                        }
                    }
                }
            }
        }
    }
}
