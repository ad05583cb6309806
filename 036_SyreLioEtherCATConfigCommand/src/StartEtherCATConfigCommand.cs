/*
 * Starts an EtherCAT configuration session from a button. It takes a target model and a result
 * slot in a list, and switches the current activity to another toolset. It then hands the target
 * to the EtherCAT tool found first in the newly current toolset. If that tool says the
 * configurator should exit, it resets the configuration flags, runs the exit command and writes
 * false into the result slot. Otherwise it marks the activity as not ready for deactivation.
 * CanExecute always returns true, so all checks happen inside Execute.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Main.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Controller.Action;
using SyreLio.Core;
using SyreLio.Controller.Command;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Activity.Action.Toolset;
using SyreLio.Core.UI;
using System.Windows.Forms;
using SyreLio.Activity.Model;
using SyreLio.Core.Base.Elements;

namespace SyreLio.EtherCATConfig.Command
{
    enum StartEditEtherCATConfigState
    {
        Start,
        BeforeConfig,
        AfterConfig,
        AfterChangeToolset
    }

    /// <summary>
    /// Holds no state apart from the static logger; Execute reads and writes the caller's list in
    /// place.
    /// </summary>
    public class StartEtherCATConfigCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(StartEtherCATConfigCommand));
        public StartEtherCATConfigCommand()
        {
        }
        #region ICommand implementation

        public bool CanExecute(object parameter)
        {
            // Start command should Not inhibited.
            // Even if the communication status is disconnected, Start command execution is possible.
            // User can change Master or subnetId and connect target again.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Expects a List&lt;object&gt; whose slot 0 holds the target model and whose slot 1
        /// receives false when the start fails; on success slot 1 is not written, so the caller's
        /// earlier value remains.
        /// </summary>
        public void Execute(object parameter)
        {
            // Any other parameter type, including null, ends the call silently without a log
            // entry.
            if (!(parameter is List<object>))
            {
                return;
            }
            List<object> buttonsParameters = parameter as List<object>;
            MaestroTargetModel targetModel = buttonsParameters[0] as MaestroTargetModel;
            if (targetModel == null)
            {
                Log.Error(String.Format("{0}: Maestro TargetModel is null", buttonsParameters[0]));
                return;
            }
            buttonsParameters[0] = targetModel;
            Log.Info(String.Format("Execute on {0}", buttonsParameters[0]));
            IActivityModel activityModel = MainModel.Instance.CurrentActivity;
            if (activityModel == null)
            {
                Log.Error("IActivityModel is null");
                buttonsParameters[1] = false;
                return;
            }

            // get the second toolset, if exists, otherwise get null and will change to the first one
            IToolsetModel secondToolSetModel = null;
            // Picks the first toolset whose name differs from the current one; with a single
            // toolset, or when all share the current name, the variable stays null.
            foreach (IToolsetModel toolsetModel in activityModel.GetToolsets())
            {
                if (toolsetModel.Name != activityModel.CurrentToolset.Name)
                {
                    secondToolSetModel = toolsetModel;
                    break;
                }
            }

            // Pumps pending Windows messages so the UI can update before the toolset switch.
            System.Windows.Forms.Application.DoEvents();
            Log.Info(String.Format("Start ChangeToolsetAction"));
            ChangeToolsetAction ChangeToolsetAction = ActionsRepository.Instance.GetIAction(typeof(ChangeToolsetAction)) as ChangeToolsetAction;

            // If the repository has no ChangeToolsetAction, the switch is skipped and the code
            // below works with the unchanged current toolset.
            if (ChangeToolsetAction != null)
            {
                ChangeToolsetAction.Execute(secondToolSetModel);
            }
            Log.Info(String.Format("End ChangeToolsetAction"));

            MainWindowHolder.Instance.MainWindow.Activate();
            System.Windows.Forms.Application.DoEvents();

            // Read after the switch, so this is the first tool of whichever toolset is now
            // current; if it is not an EtherCAT config tool, only the final log runs.
            EtherCATConfigToolModel etherCATToolModel = activityModel.CurrentToolset.Tools[0] as EtherCATConfigToolModel;
            if (etherCATToolModel != null)
            {
                etherCATToolModel.GMASTarget = targetModel;
                // The flags are reset before the model is handed to the exit command, and
                // StatusICommand is cleared only after that command returns.
                if (etherCATToolModel.ConfigMain.ExitConfigurator)
                {
                    Log.Error("etherCATToolModel.ConfigMain.ExitConfigurator true");
                    buttonsParameters[1] = false;
                    etherCATToolModel.FullConfiguration = true;
                    etherCATToolModel.WrongConfiguration = 0;
                    etherCATToolModel.ChangedConfigurationParameter = false;
                    ICommand ExitEtherCATConfigCommand = CommandRepository.Instance.GetCommand(typeof(ExitEtherCATConfigCommand));
                    ExitEtherCATConfigCommand.Execute(etherCATToolModel);
                    Log.Info("Error and End Execute on StartEtherCATConfigCommand");
                    etherCATToolModel.StatusICommand = false;
                    return;
                }
                // Reached only when the configurator is not exiting.
                activityModel.ReadyForDeactivation = false;
            }

            Log.Info(String.Format("End Execute on {0}", buttonsParameters[0]));
        }

        #endregion ICommand implementation

    }
}
