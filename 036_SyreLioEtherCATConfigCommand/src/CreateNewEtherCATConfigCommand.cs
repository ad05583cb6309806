/*
 * Runs the whole new-configuration sequence for the first tool of the current toolset. It checks
 * the target's communication info and copies its IP address into the tool model. It then runs
 * ScanAndCreateNewConfigCommand and StartMasterDownloadCommand in that order, fetching each from
 * the command repository. The two commands report back only through the model's StatusICommand
 * flag, so the flag is cleared before each call and read after it, and the download is skipped
 * when the scan fails. A busy indicator is shown for the sequence, and any exception is logged
 * rather than rethrown.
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
using Common.Logging;


namespace SyreLio.EtherCATConfig.Command
{
    public class CreateNewEtherCATConfigCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CreateNewEtherCATConfigCommand));

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // Always enabled; the tool model is fetched and checked in Execute instead.
            return true;

        }

        private EventHandler canExecuteChanged;

        /// <summary>
        /// Subscription is lock-free: each accessor combines or removes the handler on a snapshot
        /// and swaps it in with CompareExchange, retrying if another thread changed the field in
        /// between, so concurrent add and remove calls do not lose handlers.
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
            Log.Debug("Execute CreateNewEtherCATConfigCommand");

            // Only Tools[0] is used; if that tool is not an EtherCAT configuration model the
            // command does nothing, and this return comes before the busy indicator is started.
            EtherCATToolModel = MainModel.Instance.CurrentActivity.CurrentToolset.Tools[0] as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
                return;

            try
            {
                BusyIndicator.Start();
                Log.Debug("QueuedWorker task started");

                CommunicationInfo tempCI = EtherCATToolModel.GMASTarget.CommunicationInfo as CommunicationInfo;

                if (tempCI == null)
                {
                    Log.Error("CreateNewEtherCATConfigCommand: communicationInfo == null");
                    return;
                }

                EtherCATToolModel.IpAddress = tempCI.IpInfo.Address.ToString();

                // Cleared so that only a successful scan can set it back to true.
                EtherCATToolModel.StatusICommand = false;

                ICommand comScanAndCreateNewConfig = CommandRepository.Instance.GetCommand(typeof(ScanAndCreateNewConfigCommand));
                comScanAndCreateNewConfig.Execute(EtherCATToolModel);

                if (!EtherCATToolModel.StatusICommand)
                {
                    return;
                }

                EtherCATToolModel.StatusICommand = false;

                ICommand comStartMasterDownload = CommandRepository.Instance.GetCommand(typeof(StartMasterDownloadCommand));

                comStartMasterDownload.Execute(EtherCATToolModel);

                // A successful download marks the master online; on failure StatusICommand is set
                // back to true and OnlineMaster is left as it was.
                if (EtherCATToolModel.StatusICommand)
                {
                    EtherCATToolModel.OnlineMaster = true;
                }
                else
                {
                    EtherCATToolModel.StatusICommand = true;
                }

                // Runs whether or not the download succeeded: the tree is refreshed, the
                // configuration is marked unchanged and online-state listeners are notified.
                EtherCATToolModel.InvokeUpdateTreeStateEvent(new BoolEventArgs(true));
                EtherCATToolModel.ChangedConfigurationParameter = false;
                EtherCATToolModel.OnOnlineMasterChanged(new EventArgs());

            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns inside it, so
                // the indicator started above is always stopped.
                BusyIndicator.Stop();
            }
        }

        #endregion
    }
}
