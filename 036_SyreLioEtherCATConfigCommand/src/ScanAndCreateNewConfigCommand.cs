/*
 * Scans the bus and builds a new EtherCAT configuration in the tool model, then prepares it for
 * download. After clearing messages, copying the target IP address and offering recovery from a
 * general error, it switches the model to new-configuration mode and calls the base
 * StartScanAndCreateNewConfig. On success it may build a topology, reports slaves whose sync
 * managers are virtual, and sets default cycle and mailbox cycle times from the slave count. The
 * result is left in StatusICommand, which CreateNewEtherCATConfigCommand checks before starting
 * the download.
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
using DraleLix.Common.EASComponents.Personality;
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
using SyreLio.EtherCATConfig.Command;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.ErrorProcessing;
using Common.Logging;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.Core.Base.Strings;

namespace SyreLio.EtherCATConfig.Command
{
    public class ScanAndCreateNewConfigCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ScanAndCreateNewConfigCommand));

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            Log.Info(string.Format("CanExecute on ScanAndCreateNewConfigCommand"));

            // Also stores the parameter in the shared EtherCATToolModel field; the command is
            // enabled only while the master is offline.
            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
            {
                Log.Error("ScanAndCreateNewConfigCommand EtherCATToolModel == null");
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
                Log.Info(string.Format("EtherCATToolModel == null"));
                Log.Info(string.Format("End Execute on ScanAndCreateNewConfigCommand"));
                return;
            }

            // Messages from earlier runs are cleared before any check or scan.
            EtherCATToolModel.ClearMessageList();

            CommunicationInfo tempCI = EtherCATToolModel.GMASTarget.CommunicationInfo as CommunicationInfo;

            if (tempCI == null)
            {
                Log.Info(string.Format("Error: communicationInfo == null"));
                Log.Info(string.Format("End Execute on ScanAndCreateNewConfigCommand"));
                return;
            }

            EtherCATToolModel.IpAddress = tempCI.IpInfo.Address.ToString();


            DialogResult dr;

            // The user may recover from a general error. Answering No, a failed mode switch or a
            // failed restart ends the command without touching StatusICommand, so a caller that
            // cleared the flag still sees false.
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

            // Set before the scan and not reset here, even when the scan fails.
            EtherCATToolModel.NewConfigurationMode = true;

            if (!StartScanAndCreateNewConfig())
            {
                // On failure, background progress is stopped and the configuration flags are
                // reset: full, no wrong configuration and no changed parameters. StatusICommand is
                // set to false so the caller skips the download.
                StopProgressBackground();

                EtherCATToolModel.FullConfiguration = true;
                EtherCATToolModel.WrongConfiguration = 0;
                EtherCATToolModel.ChangedConfigurationParameter = false;

                Log.Info(string.Format("Error and End Execute on ScanAndCreateNewConfigCommand"));
                EtherCATToolModel.StatusICommand = false;
                return;
            }

            // The personality is looked up by the target's version; MakeTopology runs only when it
            // is a MaestroPersonality that contains either PI manager feature version.
            MaestroPersonality maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.GMAS, EtherCATToolModel.GMASTarget.Version) as MaestroPersonality;
            if (maestroPersonality != null)
            {
                bool isPIM = false;
                isPIM = maestroPersonality.ContainesFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2) || maestroPersonality.ContainesFeature( NotationConventions.MaestroFeatureVersion_PI_MANAGER3);
                if (isPIM)
                {
                    MakeTopology();
                }
            }

            // Success is recorded as soon as the scan has worked; the virtual sync manager report
            // and the cycle defaults below do not change it.
            EtherCATToolModel.StatusICommand = true;
            EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());

            string strproVirtual = string.Empty;

            // Each slave with at least one virtual sync manager is listed once, because the inner
            // loop breaks at the first one; two such slaves give "A (T1), B (T2)".
            foreach (SlaveConfig SLC in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                foreach (SmEtherCAT sm in SLC.SlaveMain.Device.SmList.Values)
                {
                    if (sm.Virtual)
                    {
                        if (!string.IsNullOrEmpty(strproVirtual))
                            strproVirtual += ", ";
                        strproVirtual += SLC.SlaveMain.SlaveName + " (" + SLC.SlaveMain.DeviceType + ")";
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(strproVirtual))
            {
                string message = string.Format(Re.Virtual_SM_definition, strproVirtual);
                MessagePanel.ShowMessagePanel(Re.EtherCAT_Configuration, message,
                      System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }

            // Defaults are applied only when the scan found slaves. Utility returns the cycle
            // time, and the mailbox time through its out parameter, from the slave count and
            // whether the target IsPMAS.
            if (EtherCATToolModel.ConfigMain.SlaveConfigList.Count > 0)
            {
                int numberOfSlaves = EtherCATToolModel.ConfigMain.SlaveConfigList.Count;
                bool pmas = EtherCATToolModel.GMASTarget.IsPMAS();

                uint mbTime;
                EtherCATToolModel.CycleTime = Utility.CycleAndMailboxCycleTimeDefault(pmas, numberOfSlaves, out mbTime);
                EtherCATToolModel.MBCycleTime = mbTime;

                // Marks the master's cycle time as a default value.
                EtherCATToolModel.ConfigMain.Master.DefaultCycleTime = true;
            }
            // Elapsed time since Execute started, logged only on the success path.
            int time = (int)(DateTime.Now - previous).TotalMilliseconds;
            Log.Debug(" *************** End ScanAndCreateNewConfigCommand, Time=" + time + "ms");
        }
        #endregion
    }
}
