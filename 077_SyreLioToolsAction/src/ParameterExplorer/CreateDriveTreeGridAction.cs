/*
 * Rebuilds the drive parameter tree for a single-axis target and indexes its rows by name. Execute
 * clears the model's tree and name index, then rebuilds the tree from the drive personality that
 * matches the target's firmware. It then walks the new tree to fill the index. If the target's
 * up-to-date parameter container reports that everything is loaded, values are filled straight
 * away through FillDriveValuesAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SyreLio.Core.UI;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using DraleLix.Drive.EASComponents.Personality;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class CreateDriveTreeGridAction : IActionBaseExt<ParametersExplorerModel>
    {

        public void Execute(ParametersExplorerModel param)
        {
            var deviceType = PersonalityUtils.GetTargetDeviceType(param.SelectedTarget);
            DriveParametersModel model = param.SelectedModel as DriveParametersModel;
            // Both collections are cleared before rebuilding because LoadParametersDictionary uses
            // Dictionary.Add, which throws on a name that is already present.
            model.Data.Clear();
            model.Parameters.Clear();
            UpdateDriveDataInModel(param, deviceType);
            LoadParametersDictionary(model.Data, model.Parameters);
        }

        /// <summary>
        /// Walks the tree recursively. Rows are indexed under their Name, and any other item is
        /// treated as a group whose Children are walked. Two rows with the same name anywhere in
        /// the tree make Add throw.
        /// </summary>
        private void LoadParametersDictionary(IList children, Dictionary<string, TargetRow> Parameters)
        {
            foreach (IChildrenContainer item in children)
            {
                TargetRow param = item as TargetRow;
                if (param != null)
                {
                    Parameters.Add(param.Name, param);
                }
                else
                {
                    LoadParametersDictionary(item.Children, Parameters);
                }
            }
        }


        private void UpdateDriveDataInModel(ParametersExplorerModel toolModel, DraleLix.Common.EASComponents.Personality.DeviceType deviceType)
        {
            toolModel.Data = new List<IChildrenContainer>();
            var SelectedTarget = (toolModel.SelectedTarget as SingleAxisTargetModel);
            if (SelectedTarget == null)
                return;

            string firmwareVer = SelectedTarget.FirmwareVersion;
            // An empty or missing firmware version falls back to the personality stored under
            // "Default".
            if (string.IsNullOrEmpty(firmwareVer))
                firmwareVer = "Default";
            DrivePersonalityModel driveModel = PersonalitiesRepository.Instance.GetPersonality(deviceType, firmwareVer) as DrivePersonalityModel;

            if (driveModel == null)
                return;

            // SelectedModel is the same object the caller cast to model, so model.Data sees this
            // new tree.
            toolModel.SelectedModel.Data = CommonFunctions.AddGroupsToGrid(driveModel, SelectedTarget, null);
            CommonFunctions.InitDeviceModeInfoHeader(toolModel, toolModel.SelectedTarget.Version);
            DeviceParametersModel target = toolModel.SelectedModel as DeviceParametersModel;
            target.LastUploadVersion = driveModel.Version;
            if (SelectedTarget.UpToDateParamsContainer.AllLoaded)
            {
                (ActionsRepository.Instance.GetIAction(typeof(FillDriveValuesAction)) as FillDriveValuesAction).Execute(toolModel);
            }
        }


        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
