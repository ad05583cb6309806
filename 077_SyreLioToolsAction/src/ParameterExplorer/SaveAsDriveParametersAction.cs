/*
 * Saves drive parameters to a file chosen in a save dialog. For a model loaded from a file it
 * writes the model's stored parameter values directly, then points the model and the header info
 * at the new file. For a live single-axis target it refuses while parameters are not all loaded,
 * and otherwise delegates the writing to WriteDriveCommandsToFileAction with the target and the
 * chosen path. SaveDialog picks the starting folder and filter by device type and remembers the
 * chosen file, keeping separate paths for drives and other devices.
 */
using System.IO;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Target.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Tools.Model.ParametersExplorer;
using SyreLio.Tools.Action.Drive;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Action;
using SyreLio.Settings.Model.ToolSettings;


namespace SyreLio.Tools.Action.ParameterExplorer
{
    /// <summary>
    /// This action for open dialog that open  selection for excepted xml files
    /// </summary>
    [Action(Id = (int)ParametersExplorerActions.SaveAsDriveParametersAction,
        Name = "Save drive parameters as...",
        Description = "Save drive parameters as...",
        Type = typeof(ParametersExplorerModel),
        ImagePath = Constants.ACTIONS_IMAGES_FILE + "SaveParams.png",
        IsHidden = true)]
    public class SaveAsDriveParametersAction : IActionBaseExt<ParametersExplorerModel>
    {
        public void Execute(ParametersExplorerModel param)
        {
            // The file branch treats the selected model as a FileParametersModel and uses its
            // device type to pick the dialog settings.
            if (param.SelectedModel.IsFromFile)
            {
                FileParametersModel fileParametersModel = param.SelectedModel as FileParametersModel;
                string path = SaveDialog(fileParametersModel.DeviceType, param.SettingsModel as ParametersExplorerToolSettingModel);
                // An empty path means the dialog was cancelled, so nothing is written and no state
                // changes.
                if(!string.IsNullOrEmpty(path))
                {
                   CommonFunctions.WriteResponsesToFile(path, fileParametersModel.DriveParametersValue);
                    fileParametersModel.FileName = path;
                    // Header info shows the file name after the last backslash, and the tooltip
                    // shows the full path.
                    param.ExtraInfo = SyreLio.Tools.Action.Properties.Resource.ParametersExplorerMode_File + ":" + path.Substring(path.LastIndexOf('\\') + 1);
                    param.ExtraInfoTooltip = path;
                }
            }
            else
            {
                // The live branch treats the selected target as a SingleAxisTargetModel; saving is
                // refused with the CannotSave message until its container reports every parameter
                // loaded.
                SingleAxisTargetModel tager = param.SelectedTarget as SingleAxisTargetModel;
                if (!tager.UpToDateParamsContainer.AllLoaded)
                {
                    ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(ErrorProcessing.MessageCategoryEnum.Error, false, "CannotSave");
                    return;
                }
                string path = SaveDialog(tager.GetTargetDeviceType(), param.SettingsModel as ParametersExplorerToolSettingModel);
                if (!string.IsNullOrEmpty(path))
                {
                    // The writing action receives the target and destination together in one
                    // properties object.
                    UploadSingleAxisParametersProperties prop = new UploadSingleAxisParametersProperties()
                    {
                        TargetModel = param.SelectedTarget,
                        Path = path   
                    };
                    WriteDriveCommandsToFileAction action = ActionsRepository.Instance.GetIAction(typeof(WriteDriveCommandsToFileAction)) as WriteDriveCommandsToFileAction;
                    action.Execute(prop);

                }
            }

        }

        /// <summary>
        /// Shows a save dialog and returns the chosen file name, or an empty string on cancel.
        /// Drive and TitanDrive use the drive save path and the parameters filter; every other
        /// device type uses the SimplIQ path and filter. The chosen name is stored back as the
        /// remembered path.
        /// </summary>
        private string SaveDialog(DeviceType type,  ParametersExplorerToolSettingModel settingModel)    
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            string path = null;
            if (type == DeviceType.Drive || type == DeviceType.TitanDrive)
            {
                path = settingModel.LoadDriveSavePath;
            }
            else
            {
                path = settingModel.LoadDriveSimpliqSavePath;
            }
            // The remembered value is a full file path, so its folder becomes the dialog's
            // starting directory.
            saveFileDialog.InitialDirectory = Path.GetDirectoryName(path);
            if (type == DeviceType.Drive || type == DeviceType.TitanDrive)
            {
                saveFileDialog.Filter = SyreLio.Tools.Action.Properties.Resource.ParametersFileFilter;
            }
            else
            {
                saveFileDialog.Filter = SyreLio.Tools.Action.Properties.Resource.SimpliqFilter;

            }
            // Settings are updated only when the user confirms with OK.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (type == DeviceType.Drive || type == DeviceType.TitanDrive)
                {
                    settingModel.LoadDriveSavePath = saveFileDialog.FileName;
                }
                else
                {
                    settingModel.LoadDriveSimpliqSavePath = saveFileDialog.FileName;
                }
                return saveFileDialog.FileName;
            }
            return string.Empty;
        }




        public void Execute()
        {
        }
    }
}
