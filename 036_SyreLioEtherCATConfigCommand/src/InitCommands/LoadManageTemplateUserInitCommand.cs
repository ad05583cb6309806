/*
 * Imports a user init-command template chosen in an open-file dialog into the template folder
 * under local application data. The import goes ahead only if the file's device entries match the
 * selected slave. Execute takes the model and its tool settings, shows the dialog starting at the
 * remembered folder, and stores the chosen folder back into the settings. It creates the template
 * folders if needed and refuses a file whose name already exists there. It then calls
 * TestDeviceParameter, which uses GetDeviceParameter and DeviceInList. On a match, the file is
 * copied and its name without extension is added to NameList; otherwise an error panel names the
 * selected slave. Exceptions are only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml;
using Common.Logging;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Workspace.Model;

namespace SyreLio.EtherCATConfig.Command.InitCommands
{
    public class LoadManageTemplateUserInitCommand : ICommand
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger(typeof(LoadManageTemplateUserInitCommand));
        /// <summary>
        /// Set in Execute; GetDeviceParameter reads the selected slave through it, so
        /// TestDeviceParameter must not run before it is assigned.
        /// </summary>
        private ManageUserInitModel _model;
        #endregion

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                _model = parameter as ManageUserInitModel;
                if (_model == null)
                {
                    Log.Error(" ManageUserInitModel == null");
                    return;
                }

                // The direct cast throws InvalidCastException if SettingsModel is some other type,
                // and that goes to the catch; the null check below only handles a null
                // SettingsModel.
                var setting = ((EtherCATConfigToolSettingsModel)_model.EtherCATConfigToolModel.SettingsModel);
                if (setting == null)
                {
                    Log.Error(" EtherCATConfigToolSettingsModel == null");
                    return;
                }
                var dot = ".tmic";
                // Configure open file dialog box 
                var dlg = new OpenFileDialog
                    {
                        // Set filter for file extension and default file extension
                        Filter = string.Format(Resources.User_Init_file, dot, dot),
                        CheckFileExists = true,
                        Title = Resources.Load_Template_User_Init_Files, 
                        InitialDirectory = setting.InitTemplatePath
                    };

                // On cancel nothing changes, not even the remembered folder.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                // The folder is remembered before any checks, so a rejected or duplicate file
                // still updates InitTemplatePath.
                setting.InitTemplatePath = Path.GetDirectoryName(dlg.FileName);

                var localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var templatePath = Path.Combine(localApplicationData, "SyreLio\\Application Studio\\", "EtherCATTemplates");
                if (!Directory.Exists(templatePath))
                    Directory.CreateDirectory(templatePath);

                string commandTemplatePath = Path.Combine(templatePath, "InitCommandTemplates");
                if (!Directory.Exists(commandTemplatePath))
                    Directory.CreateDirectory(commandTemplatePath);

                // Example: C:\x\Axis1.tmic gives "Axis1.tmic", and the target becomes the template
                // folder\Axis1.tmic with the extension kept.
                string fileName = Path.GetFileName(dlg.FileName);
                if (string.IsNullOrEmpty(fileName))
                {
                    Log.Error("Selected file name is null");
                    return;
                }
                string selectedFileItem = Path.Combine(commandTemplatePath, fileName);

                // An existing template is never overwritten; the user gets an error panel and the
                // import stops.
                if (File.Exists(selectedFileItem))
                {
                    var msg = string.Format(Resources.File__0__exists, fileName);
                    Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resources.Load_User_Init_File, msg, MessageBoxButtons.OK);
                    return;
                }

                // From here on, fileName holds the name without extension, e.g. "Axis1", which is
                // the form NameList holds and to which the delete commands append ".tmic".
                fileName = Path.GetFileNameWithoutExtension(dlg.FileName);

                if (TestDeviceParameter(dlg.FileName))
                {
                    FileSystemUtil.Copy(dlg.FileName, selectedFileItem);
                    _model.NameList.Add(fileName);
                    // The property is assigned its own value so its setter runs after the Add.
                    _model.NameList = _model.NameList;
                }
                else
                {
                    SlaveConfig slaveConfig = _model.EtherCATConfigToolModel.SelectedSlaveConfig;
                    var msg = string.Format(Resources.Vendor_Product_Revision_in_file__0__does_not_satisfy_these_parameters_in_the_selected_slave__1_, fileName, slaveConfig.SlaveMain.SlaveName);
                    Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resources.Load_User_Init_File, msg, MessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                // Failures here, including a failed copy or an XML that cannot be read, are logged
                // only; no dialog is shown.
                Log.Error("Exception ", ex);
            }
        }

        /// <summary>
        /// Loads the file and looks up its root node by RootString. A file without that root is
        /// accepted with no device check. Otherwise the device list is parsed and compared with the
        /// selected slave.
        /// </summary>
        private bool TestDeviceParameter(string filePath)
        {
            var initUserTemplateXml = new InitUserTemplateXml(filePath);
            XmlNode root = initUserTemplateXml.SelectSingleNode(initUserTemplateXml.RootString);

            if (root == null)
            {
                return true;
            }
            initUserTemplateXml.FromXml(root);

            DeviceParameter deviceParameter = GetDeviceParameter();
            return DeviceInList(initUserTemplateXml.DeviceParameterList, deviceParameter);
        }

        /// <summary>
        /// Gets the vendor name from the slave's main data and the product code and revision from
        /// its device description.
        /// </summary>
        private DeviceParameter GetDeviceParameter()
        {
            SlaveConfig slaveConfig = _model.EtherCATConfigToolModel.SelectedSlaveConfig;
            DeviceEtherCAT device = slaveConfig.SlaveMain.Device;
            var parameter = new DeviceParameter
            {
                VendorName = slaveConfig.SlaveMain.VendorName,
                ProductCode = device.ProductCode,
                RevisionNo = device.RevisionNo,
            };
            return parameter;
        }

        /// <summary>
        /// Linear scan that returns true on the first entry matching product code, revision and
        /// vendor name, with the vendor compared case-sensitively; an empty list gives false, so
        /// the file is rejected.
        /// </summary>
        private bool DeviceInList(List<DeviceParameter> deviceParameterList, DeviceParameter param)
        {
            foreach (var parameter in deviceParameterList)
            {
                if (parameter.ProductCode == param.ProductCode && parameter.RevisionNo == param.RevisionNo && parameter.VendorName.Equals(param.VendorName))
                    return true;
            }
            return false;
        }

        #endregion
    }
}
