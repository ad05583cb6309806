/*
 * Defines a WPF command over an EtherCATConfigToolModel that stays disabled. CanExecute logs and
 * returns false for any parameter. Execute only casts its parameter into the inherited
 * EtherCATToolModel property, and logs and returns when the cast fails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SyreLio.EtherCAT;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command
{
	public class RemoveAllEtherCATDriveCommand : EtherCATConfigCommand, System.Windows.Input.ICommand
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(RemoveAllEtherCATDriveCommand));
		private readonly string description = Properties.Resources.EtherCAT_Configuration;

		/// <summary>
		/// Every call writes an info log entry, so each time a bound control requeries the command,
		/// one more line is logged.
		/// </summary>
		public bool CanExecute(object parameter)
		{
			Log.Info(string.Format("CanExecute on RemoveAllEtherCATDriveCommand"));
			return false;
		}

		public void Execute(object parameter)
		{
			EtherCATToolModel = parameter as EtherCATConfigToolModel;
			if (EtherCATToolModel == null)
			{
			    Log.Info(string.Format("RemoveAllEtherCATDriveCommand  EtherCATToolModel == null"));
				return;
			}
		}

		private System.EventHandler canExcecuteChanged;

		/// <summary>
		/// Subscriptions are merged with a compare-and-swap loop. If another thread replaces the
		/// delegate between the read and the swap, the loop retries, so no concurrent add or remove
		/// is lost.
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
	}
}
