/*
 * Downloads the configuration and brings the EtherCAT master into its configured running state. It
 * calls DownloadConfigFileCommand through the command repository, starts cyclic operation, and
 * raises the master to Operational so modular device information can be read. If that information
 * changes the configuration, it stops the master, downloads again and restarts. It then requests
 * the state given by GetMasterState and runs SynchronizationConfig. Results reach callers through
 * StatusICommand, and each state change goes through SetMasterState, which polls the master until
 * it reports the requested state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using System.Windows.Interop;
using SyreLio.Workspace.Model;
using SyreLio.Controller.Command;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.WPF;
using DraleLix.Common.EASComponents;
using SyreLio.Target.Model;
using DraleLix.Drive.EASComponents;
using SyreLio.Communication.Base;
using SyreLio.EtherCATConfig.Model;
using System.Windows.Forms;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using SyreLio.Workspace.Action;
using SyreLio.Activity.Model;
using SyreLio.Tools.Model;
using SyreLio.Main.Model;
using SyreLio.EtherCATConfig.Model.Abstracts;
using Re = SyreLio.EtherCATConfig.Command.Properties.Resources;
using Common.Logging;
using SyreLio.EtherCATConfig.Command;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.Core.Base.Enums;

namespace SyreLio.EtherCATConfig.Command
{
    public class StartMasterDownloadCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(StartMasterDownloadCommand));

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            Log.Info(string.Format("CanExecute on StartMasterDownloadCommand"));

            // Stores the parameter in the shared model field and enables the command only while
            // the master is offline.
            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
            {
                Log.Error("StartMasterDownloadCommand EtherCATToolModel == null");
                return false;
            }

            return !EtherCATToolModel.OnlineMaster;
        }

        private EventHandler canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                EventHandler eh = this.canExecuteChanged;
                EventHandler eh2;
                do
                {
                    eh2 = eh;
                    EventHandler eh3 = (EventHandler)Delegate.Combine(eh2, value);
                    eh = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.canExecuteChanged, eh3, eh2);
                }
                while (eh != eh2);
            }

            remove
            {
                EventHandler eh = this.canExecuteChanged;
                EventHandler eh2;
                do
                {
                    eh2 = eh;
                    EventHandler eh3 = (EventHandler)Delegate.Remove(eh2, value);
                    eh = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.canExecuteChanged, eh3, eh2);
                }
                while (eh != eh2);
            }
        }

        public void Execute(object parameter)
        {
            DateTime previous = DateTime.Now;
            
            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
            {
                Log.Info(string.Format("StartMasterDownloadCommand  EtherCATToolModel == null"));
                return;
            }

            EtherCATToolModel.ClearMessageList();

            int retValue = 0;
            
            DialogResult dr;

            // The user may recover from a general error. Answering No, a failed switch to
            // configuration mode or a failed restart ends the command before anything is
            // downloaded.
            if (EtherCATToolModel.GeneralError)
            {
                dr = MessagePanel.ShowMessagePanel(
                       Re.EtherCAT_Configuration,
                       Re.TheConfiguration_process_GeneralError1,
                       System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation);

                if (dr == System.Windows.Forms.DialogResult.No)
                    return;

                //continue
                if (!base.ToEtherCATConfigMode())
                    return;

                //start master
                if (base.StartClientAndMaster(false))
                    EtherCATToolModel.GeneralError = false;
                else
                    return;
            }

            // StatusICommand is cleared so that reading it after the download call reflects only
            // that download.
            EtherCATToolModel.FullConfiguration = false;
            EtherCATToolModel.StatusICommand = false;

            //------- downlod configuraion

            ICommand downloadCommand = CommandRepository.Instance.GetCommand(typeof(DownloadConfigFileCommand));
            downloadCommand.Execute(EtherCATToolModel);

            // A failed download notifies online-state listeners and ends the command with
            // StatusICommand still false.
            if (!EtherCATToolModel.StatusICommand)
            {
                EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());
                return;
            }

            //Run the Master"

            retValue = EtherCATClient.StartCyclicOperation(EtherCATToolModel.MasterHandle, (int)EtherCATToolModel.CycleTime, (int)EtherCATToolModel.MBCycleTime);

            // The cycle and mailbox times, possibly updated by the download command, are passed as
            // ints. A nonzero return notifies listeners, shows the error text and ends the
            // command, leaving StatusICommand as the download set it.
            if (retValue != 0)
            {
                EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("StartCyclicOperation", retValue);

                return;
            }



            byte state;

            DateTime previous1 = DateTime.Now;
            // Operational is requested first for every slave, whatever InitialMasterState is
            // configured; the configured state is applied in the second phase below.
            state = (byte)EtherCATState.OPERATIONAL;


            foreach (SlaveConfig SLC in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                SLC.SlaveMain.RequestedState = EtherCATState.OPERATIONAL;
            }

            // This step only serves to read modular device information, so a slave that does not
            // reach Operational in time does not stop the start; the configured state is checked below.
            if (!SetMasterState(state, false))
            {
                EtherCATToolModel.StatusICommand = false;
                return;
            }

            // When UpdateForModularDeviceInformation reports true, the master is stopped, the
            // configuration is downloaded again and cyclic operation is restarted, with the same
            // checks as the first pass.
            if (UpdateForModularDeviceInformation())
            {
                if (!StopMaster(true))
                    return;

                EtherCATToolModel.OnlineMaster = false;
                // The second download runs with IsQuestionDownloadConfiguration false. The flag is
                // set back to true before the result is checked, so both outcomes restore it.
                EtherCATToolModel.IsQuestionDownloadConfiguration = false;

                downloadCommand.Execute(EtherCATToolModel);

                EtherCATToolModel.IsQuestionDownloadConfiguration = true;

                if (!EtherCATToolModel.StatusICommand)
                {
                    EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());
                    return;
                }

                //Run the Master"

                retValue = EtherCATClient.StartCyclicOperation(EtherCATToolModel.MasterHandle, (int)EtherCATToolModel.CycleTime, (int)EtherCATToolModel.MBCycleTime);

                if (retValue != 0)
                {
                    EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());
                    EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("StartCyclicOperation", retValue);
                    return;
                }
            }

            TimeSpan timeSpan1 =  DateTime.Now - previous1;
            int time1 = (int)timeSpan1.TotalMilliseconds;
            Log.Debug(" *************** End UpdateForModuleDivaceInformation, Time=" + time1 + "ms");

            DateTime previous2 = DateTime.Now;
            // Second phase: the target state comes from GetMasterState, and each slave's requested
            // state is set to the master's InitialMasterState. Unlike the first phase, a timeout
            // here fails the command.
            state = GetMasterState();

            foreach (SlaveConfig SLC in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {

                SLC.SlaveMain.RequestedState = EtherCATToolModel.ConfigMain.Master.InitialMasterState;

            }

            if (!SetMasterState(state))
            {
                EtherCATToolModel.StatusICommand = false;
                return;
            }

            TimeSpan timeSpan2 =  DateTime.Now - previous2;
            int time2 = (int)timeSpan2.TotalMilliseconds;
            Log.Debug(" *************** End InitialMasterState, Time=" + time2 + "ms");
            // Synchronization is configured only after the master has reached the requested state.
            SynchronizationConfig();

            EtherCAT_Utils.TraceOperation(EtherCATToolModel, Re.Execute_Master_Started, Re.Starting);

            // Reached only when both state requests have succeeded.
            EtherCATToolModel.StatusICommand = true;
            EtherCATToolModel.FullConfiguration = true;

            TimeSpan timeSpan =  DateTime.Now - previous;
            int time = (int)timeSpan.TotalMilliseconds;
            Log.Debug(" *************** End StartMasterDownloadCommand, Time=" + time + "ms");
        }



        /// <summary>
        /// Requests a master state and polls every 30 ms for up to 300 tries (about 9 s); a timeout
        /// is logged and returns false unless failOnTimeout is false. A communication error
        /// always returns false.
        /// </summary>
        private bool SetMasterState(byte state, bool failOnTimeout = true)
        {
            DateTime previous = DateTime.Now;
            int retValue = 0;

            // A nonzero code from the request or from any poll notifies online-state listeners,
            // shows the error text for that call and returns false, regardless of failOnTimeout.
            retValue = EtherCATClient.RequestMasterState(EtherCATToolModel.MasterHandle, state);

            if (retValue != 0)
            {
                EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("RequestMasterState", retValue);
                return false;
            }

            // currentState starts at 0 and is overwritten by every successful poll. The loop reads
            // at least once and sleeps 30 ms after every read, including the one that matches, so
            // even an immediate match takes about 30 ms.
            byte currentState = 0;
            int count = 0;

            do
            {
                retValue = EtherCATClient.GetMasterState(EtherCATToolModel.MasterHandle, ref currentState);

                if (retValue != 0)
                {
                    EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());
                    EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("GetMasterState", retValue);

                    return false;
                }

                count += 1;
                System.Threading.Thread.Sleep(30);
            }
            while (state != currentState && count < 300);

            // After 300 reads without a match, the last read state still differs. With
            // failOnTimeout false, the timeout is only logged and the method returns true.
            if (state != currentState)
            {
                Log.Error("Error timeout in SetMasterState");
                return !failOnTimeout;
            }
            else
            {
                // The duration is logged only when the requested state was reached.
                TimeSpan timeSpan =  DateTime.Now - previous;
                int time = (int)timeSpan.TotalMilliseconds;
                Log.Debug(" *************** End SetMasterState state-" + state + ", Time=" + time + "ms");
            }
            return true;
        }

        #endregion
    }
}
