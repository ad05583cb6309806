/*
 * Connects to the EtherCAT master, scans the bus and compares the result with the configuration,
 * all as one work item on the model's QueuedWorker. CanExecute enables the command only while the
 * master is offline and stores the parameter in the inherited EtherCATToolModel property, which
 * Execute and the queued ScanAndDownload then read. When GeneralError is set, Execute first asks
 * the user, switches to configuration mode and restarts client and master before queuing.
 * ScanAndDownload calls CreateMaster, ConnectMaster, ScanAndCompare, CompareAnalysis and
 * EndMasterScan in that order, and calls Abort when a step fails.
 */
using System;
using System.Windows.Input;
using SyreLio.EtherCAT;
using Common.Logging;
using System.ComponentModel;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Main.Model;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Core.UI.WPF;
using System.Collections.Generic;
using ConfigurationFile = SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.Model.Abstracts;

namespace SyreLio.EtherCATConfig.Command
{
    public class StartMasterScanAndDownLoadCommand : EtherCATConfigCommand, ICommand
    {
        /// <summary>
        /// Decides whether ScanAndDownload clears the message list before tracing; it starts false.
        /// </summary>
        private bool _runProgress = false;
        private static readonly ILog Log = LogManager.GetLogger(typeof(StartMasterScanAndDownLoadCommand));

        #region ICommand Members
        private EventHandler canExcecuteChanged;

        /// <summary>
        /// A retrying compare-exchange loop keeps concurrent subscribe and unsubscribe calls from
        /// losing each other's changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                EventHandler cachedHandler;
                EventHandler newHandler;
                do
                {
                    cachedHandler = this.canExcecuteChanged;
                    newHandler = (EventHandler)System.Delegate.Combine(cachedHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this.canExcecuteChanged, newHandler, cachedHandler) != cachedHandler);
            }
            remove
            {
                EventHandler cachedHandler;
                EventHandler newHandler;
                do
                {
                    cachedHandler = this.canExcecuteChanged;
                    newHandler = (EventHandler)System.Delegate.Remove(cachedHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this.canExcecuteChanged, newHandler, cachedHandler) != cachedHandler);
            }
        }

        public bool CanExecute(object parameter)
        {
            Log.Info(string.Format("CanExecute on StartMasterScanAndDownLoadCommand")); 
            EtherCATToolModel = parameter as EtherCATConfigToolModel;
            if (EtherCATToolModel == null)
            {
                Log.Error("StartMasterScanAndDownLoadCommand EtherCATToolModel == null");
                return false;
            }
            return !EtherCATToolModel.OnlineMaster;
        }

        public void Execute(object parameter)
        {
            Log.Info(string.Format("Execute on StartMasterScanAndDownLoadCommand")); 
            EtherCATToolModel = parameter as EtherCATConfigToolModel;
            if (EtherCATToolModel == null)
            {
                Log.Info(string.Format("StartMasterScanAndDownLoadCommand  EtherCATToolModel == null"));
                return;
            }

            // After a general error, the user must answer Yes, and both ToEtherCATConfigMode and
            // StartClientAndMaster(false) must succeed. Only then is GeneralError cleared and the
            // scan queued; any refusal or failure returns without queuing.
            if (EtherCATToolModel.GeneralError)
            {
                var result = MessagePanel.ShowMessagePanel(
                    Properties.Resources.EtherCAT_Configuration,
                    Properties.Resources.TheConfiguration_process_GeneralError1, System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                if (result == System.Windows.Forms.DialogResult.No)
                    return;

                if (!ToEtherCATConfigMode())
                {
                    return;
                }

                //Init, connect and config
                if (StartClientAndMaster(false))
                {
                    EtherCATToolModel.GeneralError = false;
                }
                else
                {
                    return;
                }

            }

            // Without a QueuedWorker, the command does nothing further and reports nothing.
            if (EtherCATToolModel.QueuedWorker != null)
            {
                EtherCATToolModel.QueuedWorker.AppendWork((Action)ScanAndDownload);
            }

        }

        /// <summary>
        /// Overridden with an empty body, so progress reports from the base worker are ignored.
        /// </summary>
        protected override void WorkerProgressChanged(object sender, ProgressChangedEventArgs e) { }
        private void ScanAndDownload()
        {
        	// The finally block stops the busy indicator on every exit, including each early
        	// return and any exception.
        	try
        	{
        		BusyIndicator.Start(SyreLio.EtherCATConfig.Command.Properties.Resources.ScanAndCreateConfigLoadingDialog);
        		if (_runProgress)
        		{
        			EtherCATToolModel.ClearMessageList();
        		}
        		EtherCAT_Utils.TraceOperation(EtherCATToolModel, Properties.Resources.Start_Master_Scan_and_Download,
        		                              Properties.Resources.Starting);
        		// FullConfiguration stays false on every abort path and becomes true only at the
        		// end of a run where StatusICommand is set.
        		EtherCATToolModel.FullConfiguration = false;
        		int updateResult;

        		//create Master
        		if (!CreateMaster())
        		{
        			Abort();
        			return;
        		}

        		//scan and compare
        		Dictionary<int, ConfigurationFile.DriveInfo> conInfoList;
        		int alias = 0;
        		const string networkInterface = "eth1";
        		const string lg = "";
        		updateResult = EtherCATClient.ConnectMaster(EtherCATToolModel.MasterHandle, alias, networkInterface, lg);
        		// Either of these two result codes counts as connected. Any other code is shown
        		// through EtherCATErrors, traced as an error and aborted.
        		if (updateResult == 0 || updateResult == 32777)
        		{
        			// The connected trace is written only when the master was not already online.
        			if (!EtherCATToolModel.OnlineMaster)
        			{
        				EtherCAT_Utils.TraceOperation(EtherCATToolModel, Properties.Resources.Connected_Master_Done,
        				                              Properties.Resources.Starting);
        			}
        			List<string> bootList;
        			// A true result from ScanAndCompare means the run must stop; false lets it
        			// continue.
        			if (ScanAndCompare(out conInfoList, out bootList))
        			{
        				Abort();
        				return;
        			}

        			// When slaves are in boot mode, the bootList entries are listed one per line.
        			// A Yes answer cancels the run, while No carries on with the comparison.
        			if (EtherCATToolModel.BCompareDriveList == ScanAccept.Bootstrap)
        			{
        				string message = Properties.Resources.SlaveInBootMode;
        				foreach (string s in bootList)
        				{


        					message += "\n" + s;
        				}
        				message += "\n" + "\n" + Properties.Resources.BootAndStop;

        				var result = MessagePanel.ShowQuestionMessagePanel(
        					Properties.Resources.EtherCAT_Configuration,
        					message, System.Windows.Forms.MessageBoxButtons.YesNo);
        				if (result == System.Windows.Forms.DialogResult.Yes)
        				{
        					EtherCAT_Utils.TraceOperation(EtherCATToolModel, "Cancel Start Master and DownLoad",
        					                              Properties.Resources.Starting);
        					Abort();
        					return;
        				}
        			}

        			// When CompareAnalysis fails, the trace reports an error only if the user
        			// chose Cancel and reports done otherwise; the run aborts in both cases.
        			if (!CompareAnalysis(conInfoList))
        			{
        				Accept accept = EtherCATToolModel.CompareAccept;
        				if (accept == Accept.Cancel)
        				{
        					EtherCAT_Utils.TraceOperation(EtherCATToolModel, Properties.Resources.Start_Master_Scan_and_Download_Error,
        					                              Properties.Resources.Starting);
        				}
        				else
        				{
        					EtherCAT_Utils.TraceOperation(EtherCATToolModel, Properties.Resources.Start_Master_Scan_and_Download_Done,
        					                              Properties.Resources.Starting);
        				}
        				Abort();
        				return;
        			}
        			else
        			{
        				Accept accept = EtherCATToolModel.CompareAccept;
        				if (accept == Accept.Yes)
        				{
        					EtherCAT_Utils.TraceOperation(EtherCATToolModel, Properties.Resources.Start_Master_Scan_and_Download_Done,
        					                              Properties.Resources.Starting);
        				}
        			}
        			EndMasterScan();
        			// Only when StatusICommand is set is the tree refreshed, the change flag reset
        			// and the done trace written.
        			if (EtherCATToolModel.StatusICommand)
        			{
        				EtherCATToolModel.InvokeUpdateTreeStateEvent(new BoolEventArgs(true));
        				EtherCATToolModel.ChangedConfigurationParameter = false;
        				EtherCAT_Utils.TraceOperation(EtherCATToolModel, Properties.Resources.Start_Master_Scan_and_Download_Done, Properties.Resources.Starting);
        				EtherCATToolModel.FullConfiguration = true;
        				EtherCATToolModel.StatusICommand = true;
        			}
        			return;
        		}
        		else
        		{
        			EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("ConnectMaster", updateResult, string.Empty);
        			EtherCAT_Utils.TraceOperation(EtherCATToolModel, Properties.Resources.Start_Master_Scan_and_Download_Error, Properties.Resources.Starting);
        			Abort();
        		}
        	}
        	finally
        	{
        		BusyIndicator.Stop();
        	}
        }
        #endregion
    }
}
