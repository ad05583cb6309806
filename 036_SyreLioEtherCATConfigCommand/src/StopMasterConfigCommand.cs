/*
 * Stops a running EtherCAT master and returns the tool model to the offline state. While a general
 * error is set it only shows an information message and does not attempt recovery. Otherwise it
 * copies the target's IP address before asking whether the master is started. When the master is
 * running, background progress and the configuration worker are cancelled and the master is
 * stopped; after a one-second pause the model flags are reset and listeners are notified.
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
using SyreLio.EtherCATConfig.Command.Properties;
using Re = SyreLio.EtherCATConfig.Command.Properties.Resources;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using Common.Logging;
using SyreLio.Settings.Model;


namespace SyreLio.EtherCATConfig.Command
{
    public class StopMasterConfigCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(StopMasterConfigCommand));

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            Log.Info(string.Format("CanExecute on StopMasterConfigCommand"));

            // Unlike the other commands, this one is enabled only while the master is online; the
            // parameter is also stored in the shared model field.
            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
            {
                Log.Error("StopMasterConfigCommand EtherCATToolModel == null");
                return false;
            }

            return EtherCATToolModel.OnlineMaster;
        }

        private EventHandler canExecuteChanged;

        /// <summary>
        /// Lock-free subscription: handlers are combined or removed on a snapshot and swapped in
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

        public void Execute(object parameter)
        {
            Log.Debug("Execute StopMasterConfigCommand");
            
            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
            {
                Log.Info(string.Format("StopMasterConfigCommand  EtherCATToolModel == null"));
                return;
            }

            // Unlike the download and scan commands, a general error is not recovered here; the
            // user is only informed.
            if (EtherCATToolModel.GeneralError)
            {
                MessagePanel.ShowMessagePanel(
                       Re.EtherCAT_Configuration,
                        Re.TheConfigurationGeneralErrorInformation,
                       System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }

            CommunicationInfo tempCI = EtherCATToolModel.GMASTarget.CommunicationInfo as CommunicationInfo;

            if (tempCI == null)
            {
                Log.Error("StopMasterConfigCommand: communicationInfo == null");
                return;
            }

            EtherCATToolModel.IpAddress = tempCI.IpInfo.Address.ToString();

            // A result of 2 ends the command silently. A result of 0 means nothing is running, so
            // the model is only marked offline. Any other value continues to the stop.
            int isstart = IsMasterStarted();

            if (isstart == 2)
                return;

            if (isstart == 0)
            {
                EtherCATToolModel.OnlineMaster = false;
                return;
            }

            // Background progress and the configuration worker are cancelled before the master is
            // stopped.
            StopProgressBackground();
            EtherCATToolModel.OnConfigWorkerCancelation(new EventArgs());

            // The result of StopMaster is not checked; the flags below are reset either way.
            StopMaster(true);

            // Blocks the calling thread for one second before tracing and resetting the model.
            System.Threading.Thread.Sleep(1000);

            EtherCAT_Utils.TraceOperation(EtherCATToolModel, Re.Master_Stoped, Re.Starting);

            EtherCATToolModel.OnlineMasterOnly = false;
            EtherCATToolModel.StatusICommand = true;

            EtherCATToolModel.InvokeUpdateTreeStateEvent(new BoolEventArgs(true));
            // OnlineMaster is cleared before OnOnlineMasterChanged is raised, so listeners see the
            // offline state.
            EtherCATToolModel.OnlineMaster = false;
            EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());


        }

        #endregion
    }

}
