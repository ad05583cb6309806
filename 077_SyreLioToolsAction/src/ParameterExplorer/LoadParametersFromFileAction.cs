/*
 * Shows the load-parameters dialog, preset with the last used paths and the selected target's
 * device type, and loads the chosen file after the user confirms. The dialog is owned by the main
 * window through its Win32 handle. For GMAS, drive and machine controller files, the chosen path
 * is saved to the matching setting, SelectedModel is replaced with a file-backed model, and a fill
 * action resolved from ActionsRepository populates it. For system manager files, each section is
 * passed through CurrentDocumentForTranslate to the GMAS or drive system fill action.
 */
using System;
using System.Windows.Interop;

using System.Windows.Forms;
using System.Xml;
using SyreLio.Controller.Action;
using SyreLio.Core.UI;
using SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Target.Model;
using SyreLio.Tools.Model.ParameterExplorer;

using SyreLio.Settings.Model.ToolSettings;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class LoadParametersFromFileAction : IActionBaseExt<ParametersExplorerModel>
    {
        #region IActionBase
        public void Execute(ParametersExplorerModel param)
        {

            LoadParametersDialog dialog = new LoadParametersDialog();
            // The drive paths exist only on ParametersExplorerToolSettingModel, while the GMAS
            // path is on the base settings model.
            dialog.LoadParametersModel.DefaultDriveParametersPath = (param.SettingsModel as ParametersExplorerToolSettingModel).LoadDriveSavePath;
            dialog.LoadParametersModel.DefaultDriveSimpliqParametersPath = (param.SettingsModel as ParametersExplorerToolSettingModel).LoadDriveSimpliqSavePath;

            dialog.LoadParametersModel.DefaultGmasParametersPath = param.SettingsModel.LoadSavePath;
            // With no selected target the dialog keeps its own default device type. Otherwise
            // DeviceTypeChangedExecute updates the view model for that type.
            if (param.SelectedTarget != null)
            {
                dialog.LoadParametersModel.DeviceType = Target.Model.PersonalityUtils.GetTargetDeviceType(param.SelectedTarget);
                dialog.ViewModel.DeviceTypeChangedExecute(dialog.LoadParametersModel.DeviceType);
            }

            IntPtr mainWindowHandler = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;

            // Setting Owner to the main window's handle makes the dialog owned by that window.
            var window = new WindowInteropHelper(dialog);
            window.Owner = mainWindowHandler;

            bool? result = dialog.ShowDialog();
            // Only a true result loads anything; cancel or close returns without changes.
            if (result == true && result != null)
            {
                LoadParametersModel load = dialog.LoadParametersModel;
                // Device types without a case here load nothing.
                switch (load.DeviceType)
                {
                    case DeviceType.GMAS:
                        param.SettingsModel.LoadSavePath = load.ParametersPath;
                        // GMAS files get a FileParametersModel created with true, while
                        // ChangeModel passes false. The model is filled by
                        // FillGmasValuesFromFileAction.
                        param.SelectedModel = new FileParametersModel(load.ParametersPath, true)
                        {
                            PersonalityPath = load.PersonalityPath,
                            DeviceType = load.DeviceType
                        };
                        IActionBaseExt<ParametersExplorerModel> fillModelAction = ActionsRepository.Instance.GetIAction(typeof(FillGmasValuesFromFileAction)) as FillGmasValuesFromFileAction;
                        fillModelAction.Execute(param);
                        break;

                    // DRIVE and MACHINE_CONTROLLER share one saved path, and DRIVE_SIMPLIQ keeps
                    // its own. All three are loaded through ChangeModel.
                    case DeviceType.DRIVE:
                    case DeviceType.MACHINE_CONTROLLER:
                        (param.SettingsModel as ParametersExplorerToolSettingModel).LoadDriveSavePath = load.ParametersPath;
                        ChangeModel(param, load);
                        break;
                        
                    case DeviceType.DRIVE_SIMPLIQ:
                        (param.SettingsModel as ParametersExplorerToolSettingModel).LoadDriveSimpliqSavePath = load.ParametersPath;
                        ChangeModel(param, load);
                        break;


                    case DeviceType.SYSTEM_MANAGER://System Manager:
                        XmlDocument doc = new XmlDocument();
                        doc.Load(load.ParametersPath);

                        // One SystemFileParametersModel receives every section of the file.
                        param.SelectedModel = new SystemFileParametersModel(load.ParametersPath);
                        // Only the children of the first Parameters-file element are processed.
                        XmlNodeList annotationsList = doc.GetElementsByTagName("Parameters-file")[0].ChildNodes;
                        foreach (XmlNode item in annotationsList)
                        {
                            // Each section needs a Type attribute; without one, reading InnerText
                            // throws. Sections of type GMAS go to
                            // FillGmasSystemValuesFromFileAction and all others go to
                            // FillSystemDriveValuesFromFileAction. CurrentDocumentForTranslate is
                            // set to the section before each call.
                            if (item.Attributes["Type"].InnerText == "GMAS")
                            {
                                param.CurrentDocumentForTranslate = item;
                                fillModelAction = ActionsRepository.Instance.GetIAction(typeof(FillGmasSystemValuesFromFileAction)) as FillGmasSystemValuesFromFileAction;
                                fillModelAction.Execute(param);
                                continue;
                            }
                            param.CurrentDocumentForTranslate = item;
                            fillModelAction = ActionsRepository.Instance.GetIAction(typeof(FillSystemDriveValuesFromFileAction)) as FillSystemDriveValuesFromFileAction;
                            fillModelAction.Execute(param);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces SelectedModel with a drive file model for the chosen path and personality, then
        /// fills it with FillDriveValuesFromFileAction.
        /// </summary>
        private static void ChangeModel(ParametersExplorerModel param, LoadParametersModel model)
        {
            param.SelectedModel = new FileParametersModel(model.ParametersPath, false)
            {
                PersonalityPath = model.PersonalityPath,
                DeviceType = model.DeviceType
            };
            IActionBaseExt<ParametersExplorerModel> fillModelAction = ActionsRepository.Instance.GetIAction(typeof(FillDriveValuesFromFileAction)) as FillDriveValuesFromFileAction;
            fillModelAction.Execute(param);
        }
        public void Execute()
        {
        }
        #endregion
    }
}
