/*
 * Runs the save-as form of the GMAS parameters save. Execute(ParametersExplorerModel) gets the
 * registered SaveGmasParametersToFileAction from the actions repository and calls it with the
 * save-as flag set. All file choosing and writing stays in that one action.
 */
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Tools.Model.ParametersExplorer;

namespace SyreLio.Tools.Action.GmasParameterExplorer
{
    /// <summary>
    /// This action save Gmas parameters file.
    /// </summary>
    [Action(Id = (int)ParametersExplorerActions.SaveAsGmasParametersFile,
        Name = "Save GMAS parameters file as...",
        Description = "Save GMAS parameters file as...",
        Type = typeof(ParametersExplorerModel),
        ImagePath = Constants.ACTIONS_IMAGES_FILE + "SaveParams.png",
        IsHidden = true)]
    public class SaveAsGmasParametersToFileAction : IActionBase
    {
        public void Execute(ParametersExplorerModel parameters)
        {
            SaveGmasParametersToFileAction action =
                ActionsRepository.Instance.GetIAction(typeof(SaveGmasParametersToFileAction))
                as SaveGmasParametersToFileAction;
            // Passing true as isSaveAs selects the save-as path of the shared routine; the model
            // is passed on unchanged.
            action.Execute(parameters, true);
        }

        /// <summary>
        /// The parameterless Execute is empty; only the model overload does any work.
        /// </summary>
        public void Execute()
        {

        }
    }
}
