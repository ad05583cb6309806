/*
 * Lets the user pick a file name and writes the current EtherCAT configuration to it as XML.
 * CanExecute and Execute both cast their parameter into the inherited EtherCATToolModel property,
 * so the model last passed to either call is the one the other members read. The command is
 * enabled only while the master is offline. Execute asks SaveDialog for a path, stamps a fresh
 * ResID and hands the slave list, target and path to ConfigMain.ToXML.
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
	/// Saves the As EtherCATConfig File
	/// </summary>
	public class SaveAsEtherCATConfigFileCommand : EtherCATConfigCommand, System.Windows.Input.ICommand
	{
		#region ICommand Members

		/// <summary>
		/// Returns false when the parameter is not an EtherCATConfigToolModel, and otherwise the
		/// negation of OnlineMaster.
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

		/// <summary>
		/// A retrying compare-exchange loop keeps concurrent subscribe and unsubscribe calls from
		/// overwriting each other.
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
		/// <summary>
		/// Returns null when the user cancels the dialog, and Execute then saves nothing.
		/// </summary>
		private string SaveDialog()
		{
            // The dialog starts in the folder stored in SettingsModel.LoadSavePath. It appends
            // .xml when the typed name has no extension, and it accepts files and folders that do
            // not exist yet.
            SaveFileDialog openConfigFile = new SaveFileDialog()
			{
				Title = SyreLio.EtherCATConfig.Command.Properties.Resources.Save_Configuration_file,
				InitialDirectory = EtherCATToolModel.SettingsModel.LoadSavePath,
				Filter = SyreLio.EtherCATConfig.Command.Properties.Resources.Configuration_file____xml____xml,
				DefaultExt = ".xml",
				AddExtension = true,
				CheckFileExists = false,
				CheckPathExists = false
			};
			if (openConfigFile.ShowDialog() != DialogResult.OK)
			{
				return null;
			}
			return openConfigFile.FileName;
		}
		public void Execute(object parameter)
		{
			EtherCATToolModel = parameter as EtherCATConfigToolModel;
			if (EtherCATToolModel == null)
			{
				return;
			}
			string file = SaveDialog();
			if (file == null)
			{
				return;
			}
			// The same new ResID is written to both the tool model and ConfigMain before
			// serialising, so the two match in the saved file.
			EtherCATToolModel.ResID = EtherCATToolModel.ConfigMain.ResID = Utility.GetResID();
			EtherCATToolModel.ConfigMain.ToXML(EtherCATToolModel.ConfigMain.SlaveConfigList, EtherCATToolModel.GMASTarget, file);
		}

		#endregion
	}
}
