/*
 * Downloads the tool model's EtherCAT configuration to the master. It first offers recovery from a
 * general error, then validates the cycle and mailbox cycle times against the slave count and may
 * replace them with computed defaults. A master that is already running is stopped and
 * disconnected before the base Download call. The outcome is written to StatusICommand, which
 * StartMasterDownloadCommand reads after calling this command, and each stage is traced through
 * EtherCAT_Utils.TraceOperation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using SyreLio.EtherCATConfig.Command.Properties;
using Re = SyreLio.EtherCATConfig.Command.Properties.Resources;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Utils;
using SyreLio.ErrorProcessing;
using System.Threading;
using SyreLio.Core.Base.Strings;
using Common.Logging;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCATConfig.Command
{
    public class DownloadConfigFileCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DownloadConfigFileCommand));
        /// <summary>
        /// Description passed to the base Download call.
        /// </summary>
        private readonly string _description = Re.EtherCAT_Configuration;

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            Log.Info(string.Format("CanExecute on DownloadConfigFileCommand"));

            // Besides answering, this stores the parameter in the shared EtherCATToolModel field
            // that the base class methods use.
            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
            {
                Log.Error("DownloadConfigFileCommand EtherCATToolModel == null");
                return false;
            }

            // Enabled only while the master is not online.
            return !EtherCATToolModel.OnlineMaster;
        }

        public void Execute(object parameter)
        {
            DateTime previous = DateTime.Now;

            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
            {
                Log.Info(string.Format("DownloadConfigFileCommand  EtherCATToolModel == null"));
                return;
            }

            EtherCAT_Utils.TraceOperation(EtherCATToolModel, Re.Download_Configuration_Start, Re.Starting);

            DialogResult dr;

            // After a general error the user is asked whether to continue. Answering No, a failed
            // switch to configuration mode or a failed restart of client and master all end the
            // command. Only a successful restart clears the error flag.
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

            // Result 0 cancels the download, 1 requests the automatic cycle-time update below, and
            // any other value keeps the current times.
            int result = Utility.CycleAndMailboxCycleTimeValidation((int)EtherCATToolModel.CycleTime, (int)EtherCATToolModel.MBCycleTime, EtherCATToolModel.ConfigMain.SlaveConfigList.Count, EtherCATToolModel.GMASTarget.IsPMAS());

            if (result == 0)
            {
                EtherCAT_Utils.TraceOperation(EtherCATToolModel, Re.Download_Configuration_Cancel, Re.Starting);
                return;
            }

            //cycle time auto update
            if (result == 1)
            {
                int numberOfSlaves = EtherCATToolModel.ConfigMain.SlaveConfigList.Count;
                // One DefCycle per started group of DefaultAxes slaves, rounded up by integer
                // division: 1 to DefaultAxes slaves give 1 × DefCycle, and DefaultAxes + 1 slaves
                // give 2 × DefCycle.
                EtherCATToolModel.CycleTime = (uint)(((numberOfSlaves - 1) / Utility.DefaultAxes + 1) * Utility.DefCycle);
                // The mailbox cycle is three times the new cycle time; for example, a cycle of
                // 2000 gives 6000.
                EtherCATToolModel.MBCycleTime = EtherCATToolModel.CycleTime * 3;
            }

            // A result of 2 ends the command without a message here. A result of 1 means the
            // master is running, so cyclic operation is stopped and the master disconnected before
            // the download; a nonzero return code from either call is shown and aborts the
            // command.
            int isstart = IsMasterStarted();

            if (isstart == 2)
                return;

            if (isstart == 1)
            {
                int retValue = EtherCATClient.StopCyclicOperation(EtherCATToolModel.MasterHandle);

                if (retValue != 0)
                {
                    EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("StopCyclicOperation", retValue);
                    return;
                }

                retValue = EtherCATClient.DisconnectMaster(EtherCATToolModel.MasterHandle);

                if (retValue != 0)
                {
                    EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("DisconnectMaster", retValue);
                    return;
                }
            }

            // Both outcomes set ChangeConfiguration; success also marks the configuration full and
            // unchanged and notifies online-state listeners.
            if (Download(_description))
            {
                EtherCATToolModel.StatusICommand = true;
                EtherCATToolModel.FullConfiguration = true;
                EtherCATToolModel.ChangeConfiguration = true;
                EtherCATToolModel.ChangedConfigurationParameter = false;
                EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());
                EtherCAT_Utils.TraceOperation(EtherCATToolModel, Re.Download_Configuration_Done, Re.Starting);
            }
            else
            {
                EtherCATToolModel.ChangeConfiguration = true;
                EtherCATToolModel.StatusICommand = false;
                EtherCAT_Utils.TraceOperation(EtherCATToolModel, Re.Download_Configuration_Cancel, Re.Starting);
            }

            // Reached only after a download attempt; the early returns above skip the duration
            // log.
            TimeHelper.LogDuration(Log, "DownloadConfigFileCommand", previous);
        }

        private EventHandler canExecuteChanged;

        /// <summary>
        /// Lock-free subscription: the handler is combined or removed on a snapshot and swapped in
        /// with CompareExchange, retrying when the field changed in between.
        /// </summary>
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
        #endregion
     }
}
