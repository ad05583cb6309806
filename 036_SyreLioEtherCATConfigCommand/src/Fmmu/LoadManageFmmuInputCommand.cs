/*
 * Imports an input template (.tmi) chosen by the user into the IOTemplates folder under the local
 * application data EtherCATTemplates directory and adds its name to the model's NameList. Execute
 * opens a file dialog in the remembered FmmuTemplatePath, refuses a file name already present in
 * the template folder, and then calls TestDeviceParameter, which reads the template's device list
 * and compares it with the selected slave through GetDeviceParameter and DeviceInList. Only a
 * matching template, or one without a root node, is copied; a mismatch is reported with the slave
 * name. Every exception is caught and only logged.
 */
using System;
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

using System.Xml;

namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    public class LoadManageFmmuInputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LoadManageFmmuInputCommand));

        /// <summary>
        /// Set at the start of Execute and read by GetDeviceParameter, so the helpers work only
        /// during an Execute call.
        /// </summary>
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

                if (_model == null) 
                {
                    Log.Error(" ManageUserInitModel == null");
                    return;
                }
                // The explicit cast throws if SettingsModel is of another type; the outer catch
                // then only logs it.
                EtherCATConfigToolSettingsModel settingsModel = (EtherCATConfigToolSettingsModel)_model.EtherCATConfigToolModel.SettingsModel;

                if (settingsModel == null) 
                {
                    Log.Error(" EtherCATConfigToolSettingsModel == null");
                    return;
                }

                string ext = ".tmi";
                OpenFileDialog openFileDialog = new OpenFileDialog()
                {
                    Filter = string.Format(Resources.Fmmu_Input_file, ext, ext),
                    CheckFileExists = true,
                    Title = Resources.Load_Template_Fmmu_Input_Files,
                    InitialDirectory = settingsModel.FmmuTemplatePath,
                };

                if (openFileDialog.ShowDialog() != DialogResult.OK)
                    return;

                // The folder is remembered as soon as the user confirms, even if the import is
                // later rejected.
                settingsModel.FmmuTemplatePath = Path.GetDirectoryName(openFileDialog.FileName);

                string pp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "EtherCATTemplates");
                if (!Directory.Exists(pp))
                {
                    // Both template folders are created on demand so the copy below has a
                    // destination.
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
                string file_newpath = Path.Combine(pt, fileName);

                // Existing templates are never overwritten; the check compares the full file name
                // including its extension.
                if (File.Exists(file_newpath))
                {
                    string message = string.Format(Resources.File__0__exists, fileName);
                    MessagePanel.ShowErrorMessagePanel(Resources.Load_Fmmu_Input_File, message, MessageBoxButtons.OK);
                    return;
                }

                // NameList holds names without extension, e.g. "C:\t\Drive1.tmi" becomes "Drive1",
                // the form from which the delete commands rebuild "<name>.tmi".
                fileName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                if (TestDeviceParameter(openFileDialog.FileName))
                {
                    FileSystemUtil.Copy(openFileDialog.FileName, file_newpath);
                    _model.NameList.Add(fileName);
                    // Assigning the list to itself runs the NameList setter again, so the model
                    // sees an assignment after only its contents changed.
                    _model.NameList = _model.NameList;
                }
                else
                {
                    SlaveConfig slaveConfig = _model.EtherCATConfigToolModel.SelectedSlaveConfig;
                    string message = string.Format(Resources.Vendor_Product_Revision_in_file__0__does_not_satisfy_these_parameters_in_the_selected_slave__1_, fileName, slaveConfig.SlaveMain.SlaveName);

                    MessagePanel.ShowErrorMessagePanel(Resources.Load_Fmmu_Input_File, message, MessageBoxButtons.OK);

                }

            }
            catch (Exception ex)
            {
                Log.Error("Exception ", ex);
            }
        }

        /// <summary>
        /// Check that the selected file match the Slave device
        /// </summary>
        /// <param name="filePath">Selected template file</param>
        /// <returns></returns>
        bool TestDeviceParameter(String filePath)
        {
            // A template whose root node cannot be found carries no device restriction and is
            // accepted as is.
            InitUserTemplateXml xml1 = new InitUserTemplateXml(filePath);

            XmlNode node1 = xml1.SelectSingleNode(xml1.RootString);
            if (node1 == null)
                return true;

            xml1.FromXml(node1);

            DeviceParameter param = GetDeviceParameter();
            return DeviceInList(xml1.DeviceParameterList, param);

        }


        /// <summary>
        /// Convert the current slave to device parameter
        /// </summary>
        /// <returns></returns>
        DeviceParameter GetDeviceParameter()
        {
            // Assumes a slave is selected; a null SelectedSlaveConfig throws, and the exception
            // ends in Execute's catch.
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
        /// Check if there is a match between Vendor, ProductCode, RevisionNo in the InitUserTemplate
        /// with the Vendor, ProductCode, RevisionNo of the selected Slave
        /// </summary>
        /// <param name="deviceParameterList">list of Vendor,ProductCode,RevisionNo that are stored in the InitUserTemplate</param>
        /// <param name="param">The Vendor,ProductCode,RevisionNo of the selected Slave</param>
        /// <returns></returns>
        Boolean DeviceInList(System.Collections.Generic.List<DeviceParameter> deviceParameterList, DeviceParameter param)
        {
            // Returns true at the first entry whose product code, revision number and vendor name
            // all equal the slave's; an empty list returns false. Example: an entry (vendor V,
            // product 0x10, revision 2) matches a slave (V, 0x10, 2) but not (V, 0x10, 3). Vendor
            // names are compared with case-sensitive string equality.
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
