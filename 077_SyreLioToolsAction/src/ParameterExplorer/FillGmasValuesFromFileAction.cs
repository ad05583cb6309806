/*
 * Loads GMAS parameter values from a parameter file into a file-based parameter model. Execute
 * gives the model a new parameter container and parses the file through FillContainer. It then
 * picks the GMAS personality from the model's personality path, using the default personality when
 * none matches. Rows are built with CommonFunctions.UpdateParameters, and the info section is
 * filled through GmasInfo. The protected virtual methods are the hooks that
 * FillGmasSystemValuesFromFileAction overrides to load into a per-system header.
 */
using System;
using SyreLio.Core.UI;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents;
using SyreLio.ErrorProcessing;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class FillGmasValuesFromFileAction : IActionBaseExt<ParametersExplorerModel>
    {
        public void Execute(ParametersExplorerModel param)
        {
            GMASParametersContainer container = new GMASParametersContainer();
            FileParametersModel model = GetFileParametersModel(param);
            model.GMASParametersContainer = container;
            try
            {
                // FillContainer must run before the personality lookup because it may replace
                // PersonalityPath with the version read from the file.
                FillContainer(param, model.GMASParametersContainerW, model.FileName);

                var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Gmas, model.PersonalityPath) as MaestroPersonality;
                if (personality == null)
                    personality = (PersonalitiesRepository.Instance.GetDefaultPersonality(DeviceType.Gmas) as MaestroPersonality);

                CommonFunctions.UpdateParameters(param, container, personality, model.Data, true, GetParent(param));
                GmasInfo(param, container, personality, (GmasRow row, object val) => { row.Value = val; row.IsReadOnly = false; });
                // The translation node is cleared only when loading succeeds; after a failure it
                // stays set.
                param.CurrentDocumentForTranslate = null;
            }
            catch
            {
                // Any exception from parsing or building is reported as a failedToLoadParameters
                // message that names the file. The new container stays on the model.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ModelValidation, true, "failedToLoadParameters", model.FileName);
            }
        }

        protected virtual IParentContainer GetParent(ParametersExplorerModel param)
        {
            return null;
        }

        protected virtual void GmasInfo(ParametersExplorerModel param, GMASParametersContainer container, PersonalityBase personality, System.Action<GmasRow, object> setAction)
        {
            CommonFunctions.MaestroInfo(param, container, personality, (param.SelectedModel as FileParametersModel).FileName, setAction);
        }

        protected virtual void FillContainer(ParametersExplorerModel param, GMASParametersContainerWrraper containerW, string fileName)
        {
            GMASParametersContainer container = containerW.GetParametersContainer();
            CommonFunctions.ParseXML((param.SelectedModel as FileParametersModel).FileName, containerW, fileName, (param.SelectedModel as FileParametersModel).PersonalityPath);
            // If the file has a non-default version, that version becomes the personality path.
            // Otherwise the model is flagged IsDefualt and its path is kept.
            if (!container.IsDefualtVersion)
                (param.SelectedModel as FileParametersModel).PersonalityPath = container.Version;
            else
                (param.SelectedModel as FileParametersModel).IsDefualt = true;
        }

        protected virtual FileParametersModel GetFileParametersModel(ParametersExplorerModel param)
        {
            return param.SelectedModel as FileParametersModel;
        }



        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
