/*
 * Writes the current EtherCAT configuration as XML without asking for a file, passing a null path
 * to ConfigMain.ToXML. It is enabled only while the master is offline. Like the Save As command,
 * it stores each parameter in the inherited EtherCATToolModel property before use.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCAT.StaticUtility;
using System.IO;
using System.Windows.Forms;
using SyreLio.Controller.Command;

namespace SyreLio.EtherCATConfig.Command
{
	/// <summary>
	/// Saves the EtherCATConfig File
	/// </summary>
	public class SaveEtherCATConfigFileCommand : EtherCATConfigCommand, System.Windows.Input.ICommand
	{
		#region ICommand Members

		/// <summary>
		/// Casting here also overwrites the inherited EtherCATToolModel, so a CanExecute call with
		/// a different model changes the model this instance holds until Execute assigns its own.
		/// </summary>
		public bool CanExecute(object parameter)
		{
			EtherCATToolModel = parameter as EtherCATConfigToolModel;
			if (EtherCATToolModel == null)
			{
				return false;
			}
			return !EtherCATToolModel.OnlineMaster;
		}
		private System.EventHandler canExcecuteChanged;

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
			EtherCATToolModel = parameter as EtherCATConfigToolModel;
			if (EtherCATToolModel == null)
			{
				return;
			}
			// A fresh ResID from Utility.GetResID goes to both the tool model and ConfigMain
			// before every save.
			EtherCATToolModel.ResID = EtherCATToolModel.ConfigMain.ResID = Utility.GetResID();
			EtherCATToolModel.ConfigMain.ToXML(EtherCATToolModel.ConfigMain.SlaveConfigList, EtherCATToolModel.GMASTarget, null);
		}

		#endregion
	}
}
