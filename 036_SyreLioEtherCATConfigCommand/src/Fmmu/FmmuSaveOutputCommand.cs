/*
 * Writes the selected slave's output PDO layout to a named .tmo template file. Execute stores the
 * tool model and its selected slave configuration, then calls SaveTemplate. SaveTemplate creates
 * the template folders if needed, shows a naming dialog seeded with the existing file names and
 * confirms before replacing an existing file. It then gathers the PDOs with their entry names and
 * saves them through FmmuTemplateXml marked as output. Failures anywhere in the save are logged
 * and reported in a message panel.
 */
using Common.Logging;
using SyreLio.Core.Controls.Tools;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.EtherCAT;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using ConfigurationFile = SyreLio.EtherCAT.ConfigurationFile;

namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    public class FmmuSaveOutputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FmmuSaveInputCommand));
        private EtherCATConfigToolModel _etherCATToolModel;
        /// <summary>
        /// SaveTemplate reads _slaveConfig, so Execute has to assign it before the call; both
        /// fields are replaced on every run.
        /// </summary>
        private SlaveConfig _slaveConfig;

        public bool CanExecute(object parameter)
        {
         return true;
        }
        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
            // Returns at once when the parameter is not a tool model, so no folder is created.
            _etherCATToolModel = parameter as EtherCATConfigToolModel;
            if (_etherCATToolModel == null)
            {
                return;
            }
            // SelectedSlaveConfig is not checked here; if it is null, the dereference below throws
            // and is logged and shown.
            _slaveConfig = _etherCATToolModel.SelectedSlaveConfig;
            SaveTemplate();
        }

        private void SaveTemplate()
        {
            string presetPath = null;
            try
            {
                // Folders are created level by level, root first, so IOTemplates has an existing
                // parent when it is created.
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                        "SyreLio\\Application Studio\\", "EtherCATTemplates");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                var path2 = Path.Combine(path, "IOTemplates");

                if (!Directory.Exists(path2))
                {
                    Directory.CreateDirectory(path2);
                }
                // Only bare file names reach the dialog; because output and input templates share
                // this folder, both .tmo and .tmi names appear.
                string[] files = Directory.GetFiles(path2);
                List<string> names = new List<string>();
                foreach (string item in files)
                {
                    names.Add(Path.GetFileName(item));
                }
                var ss = new SaveRecorderPresetNameViewModel 
                               {
                                   Files = names.ToArray()
                    
                               };

                ss.SaveText(Resources.Save_Output_template, Resources.Please_choose_Output_template_name_);

                var ddd = new SaveRecorderPresetNameView(ss);
                // Execution waits here until the user closes the dialog.
                ddd.ShowDialog();

                if (ss.DialogResult)
                {
                    // A name entered as Axis2 yields IOTemplates\Axis2.tmo.
                    presetPath = Path.Combine(path2, ss.NameTextBox + ".tmo");
                }
                else
                {
                    // A cancelled dialog leaves the folder unchanged.
                    return;
                }

                // An existing template is replaced only after the user answers Yes; any other
                // answer keeps it and stops the save.
                if (File.Exists(presetPath))
                {
                    DialogResult overWriteResult = MessagePanel.ShowMessagePanel(Resources.EtherCAT_Configuration, 
                                                          string.Format(Resources.SaveTemplate_,ss.NameTextBox+ ".tmo"), MessageBoxButtons.YesNo, 
                                                                                   MessageBoxIcon.Exclamation);

                    if (overWriteResult != DialogResult.Yes)
                        return;
                }
                var device = _slaveConfig.SlaveMain.Device;
                // The PDO list is taken from the slave configuration under the given object key,
                // and each PDO is then resolved against the device's RxPdoList.
                var pdoList = Utility.GetProcessImageList(_slaveConfig, "0x1C12:0");
                var variableList = new List<string>();

                var rxpdoList = device.RxPdoList;
                foreach (var pdo in pdoList)
                {
                    var MyPdo = ConfigurationFile.SlaveMain.GetPDO(pdo, device, rxpdoList);
                    if (MyPdo == null)
                    {
                        // A PDO that GetPDO cannot resolve contributes no names but does not stop
                        // the save.
                        continue;
                    }
                    foreach (var temPdo in MyPdo.EntryList)
                    {
                        // Entry names are flattened in order: PDO X with entries A and B and PDO Y
                        // with entry C give A, B, C.
                        variableList.Add(temPdo.Value.Name);
                    }
                }
                var vendorName =  _slaveConfig.SlaveMain.VendorName;
                // The old file is removed only once the new content is gathered, because the
                // wrapper would load and extend a file that still exists.
                if (File.Exists(presetPath))
                    File.Delete(presetPath);
                var outputFmmu = new FmmuTemplateXml(presetPath);
                // InOutputType.Output tags the written content as an output template.
                outputFmmu.ToXML(pdoList, variableList, device, InOutputType.Output, vendorName);
                outputFmmu.Save();
            }
            catch (Exception ex)
            {
                // The log gets the full exception, and the user gets only the message text.
                Log.Error(string.Format("exception in saving preset exception= {0}", ex));
                MessagePanel.ShowMessagePanel(Resources.EtherCAT_Configuration, ex.Message,
                                              MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

    }
}
