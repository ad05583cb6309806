/*
 * Runs when the parameter explorer switches targets, offering to save unsaved edits of the current
 * model before showing the model of the newly selected target. Execute passes the current model to
 * ChangeDeviceModel, which may prompt and save. It then calls SetSelectedModel, which reuses or
 * creates the target's model, and SetSelectedModelIsValid, which checks the firmware version of
 * Gmas models. Models are cached in ParametersCollection by target, so switching back shows the
 * same instance with its edits. Cancel leaves SelectedModel unchanged.
 */
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Tools.Action.GmasParameterExplorer;
using SyreLio.Tools.Action.ParameterExplorer;
using SyreLio.Tools.Model.GmasParameterExplorer;
using System;
using System.Windows.Input;

namespace SyreLio.Tools.Command.ParameterExplorer 
{
    public class ChangeToSelectedTargetCommand : ICommand
    {
        /// <summary>
        /// Execute the changing of selected model, if the data of the model was changed and not yet saved, 
        /// Ask the user if he wants to save that model.
        /// </summary>
        private void ChangeDeviceModel(FileParametersModel model, ParametersExplorerModel toolModel)
        {
            if (model != null)
            {
                if (model.Edited)
                {
                    // Answering No switches targets without saving, but the edited model stays
                    // cached in ParametersCollection.
                    System.Windows.Forms.DialogResult messageResult = Core.UI.DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Properties.Resources.AutoSaveCaption, Properties.Resources.AutoSaveQuestion,
                                                                                                    System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                    if (messageResult == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                    if (messageResult == System.Windows.Forms.DialogResult.Yes)
                    {
                        // SelectedModel is still the previous target's model here, because
                        // SetSelectedModel runs afterwards, so the save applies to the model being
                        // left.
                        if (toolModel.SelectedModel.IsGmasTarget)
                        {
                            SaveGmasParametersToFileAction action = ActionsRepository.Instance.GetIAction(typeof(SaveGmasParametersToFileAction)) as SaveGmasParametersToFileAction;
                            action.Execute(toolModel, isSaveAs: false);
                        }
                        else
                        {
                            SaveDriveParametersAction action = ActionsRepository.Instance.GetIAction(typeof(SaveDriveParametersAction)) as SaveDriveParametersAction;
                            action.Execute(toolModel);
                        }
                    }
                }
            }
            // Reached after a save, after No, for an unedited model, or when the current model is
            // null.
            SetSelectedModel(toolModel);
        }

        /// <summary>
        /// Set the selected target to the tool model, and change the model to fit the selected target.
        /// </summary>
        private void SetSelectedModel(ParametersExplorerModel toolModel)
        {
            // With no target selected, the model is cleared and no validity check runs.
            if (toolModel.SelectedTarget == null)
            {
                toolModel.SelectedModel = null;
                return;
            }

            if (!toolModel.ParametersCollection.ContainsKey(toolModel.SelectedTarget))
            {
                // Maestro targets get a Gmas model. Every other target gets a drive model built
                // from the target cast to SingleAxisTargetModel.
                if (toolModel.SelectedTarget.IsMaestro())
                {
                    toolModel.ParametersCollection.Add(toolModel.SelectedTarget, new GmasParametersModel(toolModel.SelectedTarget as Target.Model.TargetDevices.MaestroTargetModel));
                }
                else
                {
                    toolModel.ParametersCollection.Add(toolModel.SelectedTarget, new DriveParametersModel(toolModel.SelectedTarget as Target.Model.TargetDevices.SingleAxisTargetModel));
                }
            }

            // The entry was added above if missing, so this indexer lookup cannot miss.
            toolModel.SelectedModel = toolModel.ParametersCollection[toolModel.SelectedTarget];
            SetSelectedModelIsValid(toolModel);
        }

        /// <summary>
        /// Check fwVerNum validity to the selected target.
        /// </summary>
        /// <param name="toolModel">Tool model.</param>
        private void SetSelectedModelIsValid(ParametersExplorerModel toolModel)
        {
            GmasParametersModel gmasModel = toolModel.SelectedModel as GmasParametersModel;
            if (gmasModel != null)
            {
                // Only connected targets are version-checked, so a disconnected Gmas target is
                // always marked valid.
                if (gmasModel.Target.Connected && !Action.ParameterExplorer.CommonFunctions.CheckNumVersion(gmasModel.Target.Version))
                {
                    gmasModel.IsValid = false;
                    // Shows the error keyed "InvalidGmas" under the Compiler category, and the
                    // model stays selected but is marked invalid.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Compiler, false, "InvalidGmas");
                    return;
                }
                gmasModel.IsValid = true;
            }
        }

        #region Implementation of ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            ParametersExplorerModel model = parameter as ParametersExplorerModel;
            // A current model that is not a FileParametersModel is passed as null, which skips the
            // save prompt and goes straight to switching.
            ChangeDeviceModel(model.SelectedModel as FileParametersModel, model);
        }
        #endregion
    }
}
