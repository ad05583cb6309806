/*
 * Saves the selected slave's input PDO layout as a named .tmi template under the user's local
 * application data. Execute keeps the tool model and its selected slave configuration in fields
 * and then calls SaveTemplate. SaveTemplate prepares the template folders, lets the user pick a
 * name in a dialog that lists existing templates, confirms any overwrite, collects the PDOs and
 * their entry names, and writes them through FmmuTemplateXml. Any exception along the way is
 * logged and shown in a message panel instead of being thrown.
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
    public class FmmuSaveInputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FmmuSaveInputCommand));
        /// <summary>
        /// Both fields are written on every Execute, and SaveTemplate reads only _slaveConfig, so
        /// Execute must set it before the call.
        /// </summary>
        private EtherCATConfigToolModel _etherCATToolModel;
        private SlaveConfig _slaveConfig;

        public bool CanExecute(object parameter)
        {
         return true;
        }
        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
            // A null or non-model parameter returns before any folder or dialog work.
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
                // Each missing folder level is created first, so GetFiles below does not fail on a
                // fresh profile.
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
                // Input and output templates share IOTemplates, so the dialog receives both kinds
                // of names; full paths ending in a.tmi and b.tmo become a.tmi and b.tmo.
                string[] files = Directory.GetFiles(path2);
                List<string> names = new List<string>();
                foreach (string item in files)
                {
                    names.Add(Path.GetFileName(item));
                }
                var ss = new SaveRecorderPresetNameViewModel 
                               {
                                   Files = names.ToArray(),
                                   Id = "EtherCATConfigToolModel_Contextua_lRibbon_Tabs",

                               };

                ss.SaveText(Resources.Save_Input_template, Resources.Please_choose_Input_template_name_);

                var ddd = new SaveRecorderPresetNameView(ss);
                // ShowDialog blocks until the dialog closes; afterwards DialogResult and
                // NameTextBox hold the user's choice.
                ddd.ShowDialog();

                if (ss.DialogResult)
                {
                    // The extension is appended here, so an entered name Motor1 becomes Motor1.tmi
                    // inside IOTemplates.
                    presetPath = Path.Combine(path2, ss.NameTextBox + ".tmi");
                }
                else
                {
                    // Cancelling ends the save with no file touched.
                    return;
                }

                // The old file is replaced only after a Yes; the new one is then written in its
                // place.
                if (File.Exists(presetPath))
                {
                    DialogResult overWriteResult = MessagePanel.ShowMessagePanel(Resources.EtherCAT_Configuration, 
                                                          string.Format(Resources.SaveTemplate_,ss.NameTextBox+ ".tmi"), MessageBoxButtons.YesNo, 
                                                                                   MessageBoxIcon.Exclamation);

                    if (overWriteResult != DialogResult.Yes)
                        return;
                }
                var device = _slaveConfig.SlaveMain.Device;
                // Each listed PDO is resolved against the device's PDO list, and one that GetPDO
                // cannot find is skipped rather than failing the save.
                var pdoList = Utility.GetProcessImageList(_slaveConfig, "0x1C13:0");
                var variableList = new List<string>();

                var rxpdoList = device.TxPdoList;
                foreach (var pdo in pdoList)
                {
                    var MyPdo = ConfigurationFile.SlaveMain.GetPDO(pdo, device, rxpdoList);
                    if (MyPdo == null)
                    {
                        continue;
                    }
                    // Names are added in PDO order and then entry order, so a PDO with entries A
                    // and B followed by one with C gives A, B, C.
                    foreach (var temPdo in MyPdo.EntryList)
                    {
                        variableList.Add(temPdo.Value.Name);
                    }
                }
                var vendorName =  _slaveConfig.SlaveMain.VendorName;
                // The old file is removed only once the new content is gathered, because the
                // wrapper would load and extend a file that still exists.
                if (File.Exists(presetPath))
                    File.Delete(presetPath);
                var inputFmmu = new FmmuTemplateXml(presetPath);
                // InOutputType.Input marks the content as an input template, matching the .tmi
                // extension.
                inputFmmu.ToXML(pdoList, variableList, device, InOutputType.Input, vendorName);
                
                inputFmmu.Save();
            }
            catch (Exception ex)
            {
                // The log keeps the full exception text while the user sees only its message.
                Log.Error(string.Format("exception in saving preset exception= {0}", ex));
                MessagePanel.ShowMessagePanel(Resources.EtherCAT_Configuration, ex.Message,
                                              MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
