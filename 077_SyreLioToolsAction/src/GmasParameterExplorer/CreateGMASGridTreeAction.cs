/*
 * Builds the parameter grid for a GMAS target. It takes the selected target's parameter container
 * and looks up the GMAS personality that matches the target's version. It merges the two into the
 * selected model's data through CommonFunctions.UpdateParameters, then fills the device-mode info
 * header.
 */
using SyreLio.Controller.Action;
using SyreLio.Core.UI;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.ParameterExplorer;
using SyreLio.Tools.Model.GmasParameterExplorer;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System;

namespace SyreLio.Tools.Action.GmasParameterExplorer
{
    public class CreateGMASGridTreeAction : IActionBaseExt<ParametersExplorerModel>
    {
        public void Execute(ParametersExplorerModel toolModel)
        {
            if (toolModel == null || toolModel.SelectedTarget == null)
                return;

            var target = toolModel.SelectedTarget as MaestroTargetModel;
            if (target == null || target.ParameterContainer == null)
                return;

            GMASParametersContainer container = target.ParameterContainer;

            // The personality is looked up by the target's version. If no MaestroPersonality is
            // found, the grid is left untouched.
            var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Gmas, toolModel.SelectedTarget.Version) as MaestroPersonality;
            if (personality == null)
                return;

            CommonFunctions.UpdateParameters(toolModel, container, personality, toolModel.SelectedModel.Data, false, null);
            CommonFunctions.InitDeviceModeInfoHeader(toolModel, toolModel.SelectedTarget.Version);
            DeviceParametersModel parametersModel = toolModel.SelectedModel as DeviceParametersModel;
            // Records which personality version the grid was built from.
            parametersModel.LastUploadVersion = personality.Version;
        }

        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
