/*
 * Starts a bus scan against an online EtherCAT master by queuing ActuallyScanBusConfigCommand on
 * the model's QueuedWorker. CanExecute enables it only while OnlineMaster is true, the reverse of
 * the save commands. Execute checks the model, the master state and the target's CommunicationInfo
 * in that order, and records the target's IP address on the model. It then appends one work item
 * that runs the scan between BusyIndicator.Start and Stop. Unlike the commands derived from
 * EtherCATConfigCommand, it keeps the model in locals rather than in shared inherited state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Target.Model;
using SyreLio.Controller.Action;
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.Workspace.Model;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Core.UI.WPF;
using SyreLio.ErrorProcessing;

namespace SyreLio.EtherCATConfig.Command
{
	public class ScanBusConfigCommand : System.Windows.Input.ICommand
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ScanBusConfigCommand));
		/// <summary>
		/// One instance is created with the command and reused for every queued scan.
		/// </summary>
		private ActuallyScanBusConfigCommand actualCommand = new ActuallyScanBusConfigCommand();

		public bool CanExecute(object parameter)
		{
			log.Info(string.Format("CanExecute on ScanBusConfigCommand"));
			EtherCATConfigToolModel etherCATToolModel = parameter as EtherCATConfigToolModel;

			if (etherCATToolModel == null)
			{
				log.Error("ScanBusConfigCommand EtherCATToolModel == null");
				return false;
			}
			else
			{
				return etherCATToolModel.OnlineMaster;
			}
		}

		private System.EventHandler canExcecuteChanged;

		/// <summary>
		/// Added and removed with a retrying compare-exchange loop, so subscribers on different
		/// threads cannot overwrite each other's changes.
		/// </summary>
		public event System.EventHandler CanExecuteChanged
		{
			add
			{
				System.EventHandler cachedHandler;
				System.EventHandler newHandler;
				do
				{
					cachedHandler = this.canExcecuteChanged;
					newHandler = (System.EventHandler)System.Delegate.Combine(cachedHandler, value);
				} while (System.Threading.Interlocked.CompareExchange(ref this.canExcecuteChanged, newHandler, cachedHandler) != cachedHandler);
			}
			remove
			{
				System.EventHandler cachedHandler;
				System.EventHandler newHandler;
				do
				{
					cachedHandler = this.canExcecuteChanged;
					newHandler = (System.EventHandler)System.Delegate.Remove(cachedHandler, value);
				} while (System.Threading.Interlocked.CompareExchange(ref this.canExcecuteChanged, newHandler, cachedHandler) != cachedHandler);
			}
		}
		public void Execute(object parameter)
		{
			EtherCATConfigToolModel etherCATToolModel = parameter as EtherCATConfigToolModel;

			if (etherCATToolModel == null)
			{
				log.Error("ScanBusConfigCommand EtherCATToolModel == null");
				return;
			}

			// The message list is cleared and the start trace is written before the OnlineMaster
			// check. A call made while the master is offline therefore still leaves an emptied
			// list holding just the start entry.
			etherCATToolModel.ClearMessageList();
			EtherCAT_Utils.TraceOperation(etherCATToolModel, Properties.Resources.ScanBusConfigCommand_Execute_Scan_Bus_Start, Properties.Resources.Starting);

			log.Info(string.Format("Execute on ScanBusConfigCommand"));
			if (!etherCATToolModel.OnlineMaster)
			{
				log.Info("ScanBusConfigCommand EtherCATToolModel.OnlineMaster == false");
				return;
			}

			// Only a CommunicationInfo of this type or a subclass is accepted; any other
			// implementation, or none, stops the scan with an info log.
			CommunicationInfo communicationInfo = etherCATToolModel.GMASTarget.CommunicationInfo as CommunicationInfo;
			if (communicationInfo == null)
			{
				log.Info(string.Format("ScanBusConfigCommand Error: communicationInfo == null"));
				return;
			}
			etherCATToolModel.IpAddress = communicationInfo.IpInfo.Address.ToString();

			log.Debug("Start Scan");

            // The scan runs later on the worker queue, not on the calling thread. The finally
            // block stops the busy indicator even when the scan throws.
            etherCATToolModel.QueuedWorker.AppendWork((System.Action)(() =>
                                                                          {
                                                                          	try
                                                                          	{
                                                                          		BusyIndicator.Start(SyreLio.EtherCATConfig.Command.Properties.Resources.ScanAndCreateConfigLoadingDialog);
                                                                          		if (actualCommand != null)
                                                                          		{
                                                                          			actualCommand.Execute(etherCATToolModel);
                                                                          		}
                                                                          	}
                                                                          	finally
                                                                          	{
                                                                          		BusyIndicator.Stop();
                                                                          	}
                                                                          }));
		}
	}
}
