/*
 * Loads an existing EtherCAT configuration from Config.xml in the target's resource folder into
 * the tool model. Execute starts the client and master through the inherited StartClientAndMaster,
 * then calls NewConfigXml, then asks the tree to update. NewConfigXml parses the file and prepares
 * each slave's configuration. Application.DoEvents is called between the longer steps to handle
 * pending window messages.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Input;
using Common.Logging;

//toolset
using SyreLio.Main.Model;
using SyreLio.Activity.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

using SyreLio.Core.UI.WPF;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.ErrorProcessing;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;

//EtherCAT
using SyreLio.EtherCATConfig.Model;

using SyreLio.EtherCAT.Slave_XML;


/// <summary>
///Command/ReadEtherCATConfigFileCommand.cs
/// </summary>

namespace SyreLio.EtherCATConfig.Command
{
    public class ReadEtherCATConfigFileCommand : EtherCATConfigCommand, ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Returns silently without a tool model or resource path. When Config.xml is absent,
        /// loading is skipped but StatusICommand is still set to true. A failed start or parse
        /// returns before that, leaving StatusICommand unchanged.
        /// </summary>
        public void Execute(object parameter)
        {
            EtherCATToolModel = parameter as EtherCATConfigToolModel;
            if (EtherCATToolModel == null)
                return;

            if (EtherCATToolModel.PathFolderGMASResource == null)
                return;

            string file = Path.Combine(EtherCATToolModel.PathFolderGMASResource, "Config.xml");
            if (File.Exists(file))
            {
                Application.DoEvents();
                if (!StartClientAndMaster(false))
                    return;
               
                // Cleared before parsing, so the model is treated as holding a loaded
                // configuration rather than a new one.
                EtherCATToolModel.NewConfigurationMode = false;
                Application.DoEvents();

                if (!NewConfigXml(EtherCATToolModel.SelectedTarget))
                    return;
                EtherCATToolModel.InvokeUpdateTreeEvent(new EventArgs());
                Application.DoEvents();
            }
            EtherCATToolModel.StatusICommand = true;
        }

        /// <summary>
        /// Returns false when the file is missing (after dispatching "ConfigurationFileNotFound"
        /// with the target name) or when FromXML fails. ConfigMain is created on first use.
        /// </summary>
        public bool NewConfigXml(TargetModel target)
        {
            if (EtherCATToolModel.ConfigMain == null)
            {
                EtherCATToolModel.ConfigMain = new ConfigXml(EtherCATToolModel.PathFolderGMASResource, false);
            }

            string file = Path.Combine(EtherCATToolModel.PathFolderGMASResource, "Config.xml");
            if (File.Exists(file))
            {
                // Settings are refreshed before FromXML, so parsing uses current values. The first
                // FromXML argument tells whether the target is a PMAS one.
                EtherCATToolModel.UpdateSettingsModel();
                if (!EtherCATToolModel.ConfigMain.FromXML(target.IsPMAS(),null))
                    return false;
            }
            else
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.CommunicationError, true, "ConfigurationFileNotFound", target.Name);
                return false;
            }
            Application.DoEvents();

            EtherCATToolModel.InitializationData();//first time init Data -> after that EditSlaveConfigDate...
            // InitializationData runs once before this loop. Each slave then gets
            // InitSlaveConfigData, only for older-version configurations, followed by
            // EditSlaveConfigDate and the CoE and user mailbox updates, in that order.
            foreach (SlaveConfig config in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                Application.DoEvents();
                if (EtherCATToolModel.OlderVersionConfig)
                    EtherCATToolModel.InitSlaveConfigData(config);

                EtherCATToolModel.EditSlaveConfigDate(config);
                config.SlaveMailbox.UpdateCoE();
                config.SlaveMailbox.UpdateUser();
            }
            // A configuration read from file leaves the master marked offline.
            EtherCATToolModel.OnlineMaster = false;
            Application.DoEvents();
            // Totals are calculated only when the parsed file supplied no Gallerex process-image
            // list.
            if (EtherCATToolModel.ConfigMain.GallerexPIValue.SlaveGallerexPIList == null)
                EtherCATToolModel.ConfigMain.GallerexPIValue.CalculateTotalInOut();

            return true;
        }
    }
}
