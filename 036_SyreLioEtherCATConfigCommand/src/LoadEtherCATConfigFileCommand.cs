/*
 * Loads an EtherCAT configuration from an XML file the user picks. Execute opens a file dialog,
 * calls StartClientAndMaster(false), parses the file into the tool model's main configuration,
 * initializes the model data and each slave, then raises the tree-update and selection-changed
 * events. The command is available only while the master is not online, and CanExecute also stores
 * the parameter in the inherited EtherCATToolModel property. Any failed step stops the sequence
 * before the events fire.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;


namespace SyreLio.EtherCATConfig.Command
{
    public class LoadEtherCATConfigFileCommand : EtherCATConfigCommand, ICommand
    {

        public bool CanExecute(object parameter)
        {
            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
                return (false);

            return (!EtherCATToolModel.OnlineMaster);
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            EtherCATToolModel = parameter as EtherCATConfigToolModel;
            if (EtherCATToolModel == null)
                return;

            string fileCofig = OpenDialog();

            // A cancelled dialog returns null, which File.Exists treats as false, so nothing
            // happens.
            if (File.Exists(fileCofig))
            {
                if (!StartClientAndMaster(false))
                    return;

                // NewConfigurationMode is cleared before parsing, so it stays false even if
                // parsing fails.
                EtherCATToolModel.NewConfigurationMode = false;
                if (!NewConfigXml(EtherCATToolModel.SelectedTarget, fileCofig))
                {
                    return;
                }
                EtherCATToolModel.InvokeUpdateTreeEvent(new EventArgs());
                EtherCATToolModel.OnSelectionNodeChanged(new EventArgs());
            }
        }

        private string OpenDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = Resources.Open_Configuration_file,
                InitialDirectory = EtherCATToolModel.SettingsModel.LoadSavePath,

                Filter = Resources.Configuration_file____xml____xml
            };

            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return null;

            return openFileDialog.FileName;
        }

        public bool NewConfigXml(TargetModel target, string fileCofig)
        {
            // This check matters when NewConfigXml is called directly. A missing file shows a
            // ConfigurationFileNotFound error naming the target.
            if (File.Exists(fileCofig)) // check flie...
            {
                // Settings are refreshed before parsing, and the target's IsPMAS result is passed
                // to the parser.
                EtherCATToolModel.UpdateSettingsModel();

                if (!EtherCATToolModel.ConfigMain.FromXML(target.IsPMAS(), fileCofig))
                {
                    return false;
                }
            }
            else
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(
                    MessageCategoryEnum.Error,
                    true,
                    "ConfigurationFileNotFound",
                    new[] { target.Name });

                return false;
            }

            EtherCATToolModel.InitializationData();


            foreach (SlaveConfig slaveConfig in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                EtherCATToolModel.EditSlaveConfigDate(slaveConfig);
            }
            return true;
        }
    }
}
