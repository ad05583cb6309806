/*
 * Saves the selected slave's user mailbox init commands, together with its device and vendor name,
 * as a .tmic template in the init-command template folder under local application data. Execute
 * records the model and its selected slave, then SaveTemplate lists the existing files and asks
 * for a name in a preset-name dialog. If the file exists, SaveTemplate asks before overwriting and
 * writes through a temporary file. Load later checks a template's device list against the selected
 * slave's vendor name, product code and revision. Any exception is logged and not shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.Controls.Tools;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Model;

namespace SyreLio.EtherCATConfig.Command.InitCommands
{
    public class SaveTemplateUserInitCommand : ICommand
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger(typeof(SaveTemplateUserInitCommand));
        private EtherCATConfigToolModel _etherCATToolModel;
        /// <summary>
        /// Captured in Execute just before SaveTemplate, so the saved data belongs to the slave
        /// selected when the command ran.
        /// </summary>
        private SlaveConfig _slaveConfig;

        #endregion
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _etherCATToolModel = parameter as EtherCATConfigToolModel;
            if (_etherCATToolModel == null)
                return;
            _slaveConfig = _etherCATToolModel.SelectedSlaveConfig;
            SaveTemplate();
        }
       #endregion

        #region Methods

        private void SaveTemplate()
        {
            try
            {
                var localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var templatePath = Path.Combine(localApplicationData, "SyreLio\\Application Studio\\", "EtherCATTemplates");
                if (!Directory.Exists(templatePath))
                    Directory.CreateDirectory(templatePath);

                string userInitCommandPath = Path.Combine(templatePath, "InitCommandTemplates");
                bool existsDirectory = Directory.Exists(userInitCommandPath);
                if (!existsDirectory)
                    Directory.CreateDirectory(userInitCommandPath);

                // The full paths are reduced to file names with extension, e.g. "Axis1.tmic",
                // before they are handed to the name dialog.
                var filesList = Directory.GetFiles(userInitCommandPath);
                var filesNameList = new List<string>();

                foreach (string file in filesList)
                {
                    filesNameList.Add(Path.GetFileName(file));
                }
                string fileName = string.Empty;
                var dlg = new SaveRecorderPresetNameViewModel
                {
                    Files = filesNameList.ToArray(),
                    Id = "EtherCATConfigToolModel_Contextua_lRibbon_Tabs"
                };
                dlg.SaveText(Resources.Save_template, Resources.Please_choose_template_name_);
                var saveWindow = new SaveRecorderPresetNameView(dlg);
                saveWindow.ShowDialog();
                if (dlg.DialogResult)
                {
                    // Example: the name "Axis1" becomes the template folder\Axis1.tmic.
                    fileName = Path.Combine(userInitCommandPath, dlg.NameTextBox + ".tmic");
                }

                // Overwriting needs an explicit Yes; the new file is written beside the old one and
                // only then takes its place.
                string savePath = fileName;
                if (File.Exists(fileName))
                {
                    DialogResult result = Core.UI.DynamicDialog.MessagePanel.ShowMessagePanel(Resources.EtherCAT_Configuration,
                                                                  string.Format((Resources.SaveTemplate_), dlg.NameTextBox + ".tmic"), MessageBoxButtons.YesNo,
                                                                  MessageBoxIcon.Exclamation);
                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                    // Example: Axis1.tmic is written as Axis1.tmic.tmp; a leftover temporary file
                    // of that name is deleted first so the save starts clean.
                    savePath = fileName + ".tmp";
                    if (File.Exists(savePath))
                        File.Delete(savePath);
                }

                DeviceEtherCAT device = _slaveConfig.SlaveMain.Device;
                Dictionary<string, InitCmdsMailbox> mailboxCommands = _slaveConfig.SlaveMailbox.InitCmdsListUser;
                string vendorName = _slaveConfig.SlaveMain.VendorName;
                var userInitXml = new InitUserTemplateXml(savePath);
                // InitCmdsListUser holds the user-defined mailbox init commands keyed by string;
                // the device and vendor are written with them.
                userInitXml.ToXML(mailboxCommands, device, vendorName);
                userInitXml.Save();
                if (savePath != fileName)
                    File.Replace(savePath, fileName, null);
            }
            catch (Exception ex)
            {
                // The whole exception text, stack included, goes to the log; the user is not told
                // that saving failed.
                Log.Error(string.Format("exception in saving preset exception= {0}", ex));
            }
        }
        #endregion
    }
}
