/*
 * Loads the GMAS values of one system from a parameter file into that system's own header within
 * the selected model. It reuses the base file-loading flow but reads from the XML node in
 * CurrentDocumentForTranslate. The node's Name attribute selects or creates a
 * SystemParametersExplorerHeader. That header's own FileParametersModel receives the parsed
 * container, and its children become the parent of the built rows. CurrentDocumentForTranslate
 * must be set before Execute, because every override reads it.
 */
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using DraleLix.Common.EASComponents;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class FillGmasSystemValuesFromFileAction : FillGmasValuesFromFileAction
    {
        protected override void FillContainer(Model.GmasParameterExplorer.ParametersExplorerModel param, Model.GmasParameterExplorer.GMASParametersContainerWrraper containerW, string fileName)
        {
            var fileParameters = GetFileParametersModel(param);
            // Parsing starts from the node's first child and uses the per-system model's
            // personality path.
            CommonFunctions.ParseFromRoot(param.CurrentDocumentForTranslate.ChildNodes[0], containerW, fileName, fileParameters.PersonalityPath);
        }

        protected override void GmasInfo(Model.GmasParameterExplorer.ParametersExplorerModel param, GMASParametersContainer container, PersonalityBase personality, System.Action<Model.GmasParameterExplorer.GmasRow, object> setAction)
        {
            CommonFunctions.MaestroInfoFromRoot(param, container, personality, setAction, param.CurrentDocumentForTranslate.ChildNodes[0], GetHeader(param).Children as IList<IChildrenContainer>, GetParent(param));
        }

        protected override IParentContainer GetParent(Model.GmasParameterExplorer.ParametersExplorerModel param)
        {
            return GetHeader(param) as IParentContainer;
        }

        private IChildrenContainer GetHeader(Model.GmasParameterExplorer.ParametersExplorerModel param)
        {
            string name = param.CurrentDocumentForTranslate.Attributes["Name"].InnerText;
            // An existing item with the same name is reused, so loading the same system again does
            // not add a second header.
            IChildrenContainer item = param.SelectedModel.Data.FirstOrDefault(c => c.Name == name);
            if (item == null)
            {
                // A new header starts as Loaded and carries a GMAS file model built from the
                // selected model's file name.
                item = new SystemParametersExplorerHeader() { Loaded = true, Name = name, Model = new FileParametersModel((param.SelectedModel as FileBaseParametersModel).FileName, true) { DeviceType = DeviceType.Gmas } };
                param.SelectedModel.Data.Add(item);
            }
            return item;
        }

        protected override Model.GmasParameterExplorer.FileParametersModel GetFileParametersModel(Model.GmasParameterExplorer.ParametersExplorerModel param)
        {
            var header = GetHeader(param) as SystemParametersExplorerHeader;
            return header.Model;
        }
    }
}
