/*
 * Overwrites the file that a file-loaded parameters model came from with its current drive
 * parameter values, using the model's stored FileName; unlike the save-as action it shows no
 * dialog and changes no settings or header text.
 */
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Tools.Model.ParametersExplorer;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    /// <summary>
    /// This action add for preserver after or before item that it`s different
    /// </summary>
    [Action(Id = (int)ParametersExplorerActions.SaveDriveParametersAction,
        Name ="Save drive parameters",
        Description = "Save drive parameters",
        Type = typeof(ParametersExplorerModel),
        ImagePath = Constants.ACTIONS_IMAGES_FILE + "SaveParams.png",
        IsHidden = true)]
    public class SaveDriveParametersAction : IActionBaseExt<ParametersExplorerModel>
    {

        public void Execute(ParametersExplorerModel param)
        {
            // The selected model is treated as a FileParametersModel whose FileName is already
            // set.
            FileParametersModel fileParametersModel = param.SelectedModel as FileParametersModel;
            CommonFunctions.WriteResponsesToFile(fileParametersModel.FileName, fileParametersModel.DriveParametersValue);

        }

        public void Execute()
        {
        }
    }
}
