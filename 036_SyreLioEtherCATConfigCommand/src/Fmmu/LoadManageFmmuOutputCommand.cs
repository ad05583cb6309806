/*
 * Imports an output template (.tmo) selected by the user into the same IOTemplates folder used for
 * input templates and adds its name to the model's NameList. Execute opens a file dialog in the
 * remembered FmmuTemplatePath and rejects a file name already present in the folder. It copies the
 * file only when TestDeviceParameter finds the selected slave's vendor, product code and revision
 * among the template's device entries, or finds no root node. Rejections are shown in a message
 * panel; exceptions are only logged.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using Common.Logging;
using System.Windows.Input;
using System.IO;

using SyreLio.Workspace.Model;
using SyreLio.Core.UI.DynamicDialog;

using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;

using SyreLio.EtherCATConfig.Model;
using SyreLio.Settings.Model.ToolSettings;

using SyreLio.EtherCATConfig.Command.Properties;

namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    public class LoadManageFmmuOutputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LoadManageFmmuOutputCommand));

        private ManageUserInitModel _model;

        #region ICommand Members

        /// <summary>
        /// Always allows execution
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            try
            {
                _model = parameter as ManageUserInitModel;

                // Unlike the input import, a missing model returns without logging.
                if (_model == null)
                    return;

                EtherCATConfigToolSettingsModel settingsModel = (EtherCATConfigToolSettingsModel)_model.EtherCATConfigToolModel.SettingsModel;

                if (settingsModel == null) 
                {
                    Log.Error(" EtherCATConfigToolSettingsModel == null");
                    return;
                }

                string ext = ".tmo";
                OpenFileDialog openFileDialog = new OpenFileDialog()
                {
                    Filter = string.Format(Resources.Fmmu_Output_file, ext, ext),
                    CheckFileExists = true,
                    Title = Resources.Load_Template_Fmmu_Output_Files,
                    InitialDirectory = settingsModel.FmmuTemplatePath,
                };

                if (openFileDialog.ShowDialog() != DialogResult.OK)
                    return;

                // Updated before validation, so even a rejected file changes the next dialog's
                // starting folder.
                settingsModel.FmmuTemplatePath = Path.GetDirectoryName(openFileDialog.FileName);
                
                string pp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\","EtherCATTemplates");

                if (!Directory.Exists(pp))
                {
                    Directory.CreateDirectory(pp);
                }

                string pt = Path.Combine(pp, "IOTemplates");

                if (!Directory.Exists(pt))
                {
                    Directory.CreateDirectory(pt);
                }


                string fileName = Path.GetFileName(openFileDialog.FileName);
                if (String.IsNullOrEmpty(fileName))
                {
                    Log.Error("Selected file name is null");
                    return;
                }
                // Output templates keep their .tmo extension in the shared IOTemplates folder, so
                // an input and an output template with the same base name do not collide in this
                // check.
                string file_newpath = Path.Combine(pt, fileName);

                if (File.Exists(file_newpath))
                {
                    string message = string.Format(Resources.File__0__exists, fileName);
                    MessagePanel.ShowErrorMessagePanel(Resources.Load_Fmmu_Output_File, message, MessageBoxButtons.OK);
                    return;
                }

                // From here on fileName lacks the extension, e.g. "Axis.tmo" becomes "Axis", the
                // form stored in NameList and used in the mismatch message.
                fileName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                if (TestDeviceParameter(openFileDialog.FileName)) 
                {
                    FileSystemUtil.Copy(openFileDialog.FileName, file_newpath);
                    _model.NameList.Add(fileName);
                    // Reassigns the same list so the NameList setter runs after the in-place Add.
                    _model.NameList = _model.NameList;
                }
                else 
                {
                    
                    SlaveConfig slaveConfig = _model.EtherCATConfigToolModel.SelectedSlaveConfig;
                    string message = string.Format(Resources.Vendor_Product_Revision_in_file__0__does_not_satisfy_these_parameters_in_the_selected_slave__1_, fileName, slaveConfig.SlaveMain.SlaveName);
                    MessagePanel.ShowErrorMessagePanel(Resources.Load_Fmmu_Output_File, message, MessageBoxButtons.OK);
                }

            }
            catch (Exception ex)
            {
                Log.Error("Exception ", ex);
            }
        }

        /// <summary>
        /// Parses the template with InitUserTemplateXml; when its root node is absent the file
        /// carries no device list and is accepted.
        /// </summary>
        bool TestDeviceParameter(String filePath)
        {
            InitUserTemplateXml xml1 = new InitUserTemplateXml(filePath);
            XmlNode node1 = xml1.SelectSingleNode(xml1.RootString);
            if (node1 == null)
                    return true;

            xml1.FromXml(node1);

            DeviceParameter param = GetDeviceParameter();
            return DeviceInList(xml1.DeviceParameterList, param);

        }

        /// <summary>
        /// Reads the currently selected slave through the model set by Execute; a null selection
        /// throws and ends in Execute's catch.
        /// </summary>
        DeviceParameter GetDeviceParameter()
        {
            SlaveConfig slaveConfig = _model.EtherCATConfigToolModel.SelectedSlaveConfig;
            DeviceEtherCAT device = slaveConfig.SlaveMain.Device;

            DeviceParameter result = new DeviceParameter()
            {
                VendorName = slaveConfig.SlaveMain.VendorName,
                ProductCode = device.ProductCode,
                RevisionNo = device.RevisionNo
            };

            return result;
        }
    
        /// <summary>
        /// Linear search that stops at the first entry matching product code, revision number and
        /// case-sensitive vendor name; an empty list yields false, and an entry with a null vendor
        /// name throws.
        /// </summary>
        Boolean DeviceInList(System.Collections.Generic.List<DeviceParameter> deviceParameterList, DeviceParameter param)
        {
            foreach (DeviceParameter device in deviceParameterList) {
                if ((device.ProductCode == param.ProductCode) &&
                        (device.RevisionNo == param.RevisionNo) &&
                        (device.VendorName.Equals(param.VendorName)))
                {
                    return true;
                }

            }
            return false;
        }

        #endregion
    }
}
