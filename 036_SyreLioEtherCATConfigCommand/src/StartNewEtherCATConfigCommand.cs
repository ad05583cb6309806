/*
 * Starts a new, empty EtherCAT configuration for a Maestro target. Execute stores the target and
 * calls NewConfig, which first runs StartEtherCATConfigCommand synchronously. It then queues two
 * steps on the tool model's QueuedWorker: StartConfigMode sets the model's flags for
 * new-configuration mode, and CreateNewConfig fills the configuration and wakes any thread waiting
 * on WorkerLock. Both queued steps do nothing while IsAborting is set.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using System.Collections.Generic;
using Common.Logging;

//toolset
using SyreLio.Main.Model;
using SyreLio.Activity.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.UI.WPF;
using SyreLio.Controller.Command;

//EtherCAT
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Model;


/// <summary>
///Command/NewCommands/StartNewEtherCATConfigCommand.cs
/// </summary>

namespace SyreLio.EtherCATConfig.Command
{
    public class StartNewEtherCATConfigCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(StartNewEtherCATConfigCommand));

        /// <summary>
        /// Passed to StartEtherCATConfigCommand, which reads the target from index 0. After the
        /// call, index 1 is read back as the success flag.
        /// </summary>
        List<object> _parameterEx = null;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            MaestroTargetModel maestroTarget = parameter as MaestroTargetModel;
            if (maestroTarget == null)
            {
                Log.Error(String.Format("{0}: Maestro TargetModel is null", parameter));
                return;
            }

            MaestroTarget = maestroTarget;
            Log.Info(string.Format(" ***************  Execute on {0}", parameter));

            NewConfig();
        }

        private void NewConfig()
        {
            // Start new configuration
            _parameterEx = new List<object>() { MaestroTarget, true };
            ICommand command = CommandRepository.Instance.GetCommand(typeof(StartEtherCATConfigCommand));
            command.Execute(_parameterEx);
            Log.Debug("END StartEtherCATConfigCommand");
            Application.DoEvents();
            // The list starts with true at index 1, so the configuration is aborted only if the
            // called command stored false there.
            if (!(bool)_parameterEx[1])
            {
                Log.Error(String.Format("Error in StartEtherCATConfigCommand"));
                Abort();
                return;
            }

            // The first tool of the toolset that is current after the start command is used as the
            // EtherCAT tool model.
            EtherCATToolModel = (MainModel.Instance.CurrentActivity.CurrentToolset.Tools[0]) as EtherCATConfigToolModel;
            if (EtherCATToolModel != null)
            {
                if (EtherCATToolModel.QueuedWorker != null)
                {
                    // Queued in this order so the mode flags and message list are set before the
                    // configuration is created.
                    EtherCATToolModel.QueuedWorker.AppendWork(new Action(StartConfigMode));
                    EtherCATToolModel.QueuedWorker.AppendWork(new Action(CreateNewConfig));                    
                }
                else
                {
                    // Only logged; unlike a missing tool model, this case does not call Abort.
                    Log.Error("QueuedWorker is null!!!");
                }
            }
            else
            {
                Log.Error(String.Format("EtherCATToolModel is null"));
                Abort();
                return;
            }
        }

        private void StartConfigMode()
        {
            try
            {
                BusyIndicator.Start(Properties.Resources.NewConfigLoadingDialog);

                if (!IsAborting)
                {
                    EtherCATToolModel.NewFormatTree = true;
                    EtherCATToolModel.ExitConfig = false;
                    EtherCATToolModel.NewConfigurationMode = true;

                    EtherCATToolModel.ClearMessageList();
                    EtherCAT_Utils.TraceOperation(EtherCATToolModel, Properties.Resources.New_EtherCAT_Configuration_Start, Properties.Resources.Starting);
                    // Reset at the start; the commands that follow are left to set it.
                    EtherCATToolModel.StatusICommand = false;
                }
            }

            finally
            {
                // Stops the indicator even if setting the flags throws.
                BusyIndicator.Stop();
            }
        }

        private void CreateNewConfig()
        {
            BusyIndicator.Start();
            try
            {
                if (!IsAborting)
                {

                    // fill master line 
                    ICommand command = CommandRepository.Instance.GetCommand(typeof(CreateNewEtherCATConfigCommand));
                    command.Execute(EtherCATToolModel);
                    EtherCAT_Utils.TraceOperation(EtherCATToolModel, Properties.Resources.New_EtherCAT_Configuration_Done, Properties.Resources.Starting);

                    // Monitor.Pulse must be called while holding WorkerLock. It wakes one thread
                    // waiting on that lock, and only after the create command has finished.
                    // Nothing is pulsed while aborting.
                    lock (WorkerLock)
                    {
                        Monitor.Pulse(WorkerLock);
                    }
                }
            }
            finally
            {
                BusyIndicator.Stop();
            }
        }
    }
}
