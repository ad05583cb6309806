/*
 * Specializes the run command for automated identification. It builds the runtime model, supplies
 * a new experiment thread for each run, checks the settings before a run and decides where a
 * paused run continues. Whether the command can run is recalculated when the tool view model
 * reports a relevant property change or when the process raises SingleExperimentRunningChanged.
 * The change handlers move these subscriptions from the old object to the new one, so only the
 * current tool model and process drive it. On resume, a stop during a run clears the resume step,
 * while other paused states continue from either the current step or a step the user selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.Model.ExperimentProcess;
using SyreLio.AutomatedIdentification.ViewModel.ExperimentProcess;
using SyreLio.AutomatedIdentification.ViewModel.Properties;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.ExperimentBaseTool.ViewModel.Commands;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Core.UI.DynamicDialog;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands
{
    public class AutomatedIdentificationExperimentRunCommand :ExperimentRunCommand
    {
        public void ContinueRunFromRow(ExpStepResultModel selectedRow)
        {
            // Passing false skips the question dialog, so a selected step that differs from the
            // current step becomes the resume point at once.
            ContinueRunningAfterPause(false);
        }

        protected override void UpdateCanExecute()
        {
            base.UpdateCanExecute();
            // Running needs three things: the base conditions, valid experiment parameters and no
            // single experiment in progress. The casts assume the tool model and process are the
            // automated identification types.
            CanExecuteProp = CanExecuteProp && ((AutomatedIdentificationToolViewModel) toolModel).ExperimentParametersValid &&
                             !((AutomatedIdentificationExperimentProcessModel) toolModel.Model.ExperimentProcess).SingleExperimentRunning;
        }

        protected override ExperimentRuntimeModel GetRuntimeModel()
        {
            // The session name is the selected target's settings file name without its extension.
            // It serves as the experiment name and as the prefix of the plant data file.
            var sessionName = toolModel.SelectedTargetVM.SettingsFilePathModel.FileNameWithoutExtension;

            // For a session named MotorA, the plant file is MotorA_PlantData_ followed by the
            // timestamp and .MatWV, placed under ExperimentPath. The hh in the timestamp format is
            // the 12-hour clock hour.
            return new AutomatedIdentificationExperimentRuntimeModel
            {
                ExperimentModel = toolModel.Model,
                SelectedTarget = toolModel.SelectedTarget,
                SelectedMaestro = ((AutomatedIdentificationToolViewModel)toolModel).SelectedMaestro,
                AvailableTargets = toolModel.AvailableTargets,
                ExperimentAxesPositions = toolModel.ExperimentAxesPositions,
                ExperimentName = sessionName,
                ExperimentPlantsFilePath =  Path.Combine(toolModel.Model.ExperimentSettings.ExperimentPath, string.Format("{0}_PlantData_{1}{2}", sessionName, DateTime.Now.ToString("yyyy-MM-dd hh_mm_ss", CultureInfo.InvariantCulture), ".MatWV"))
            };
        }

        protected override ExperimentThread GetThreadInstance()
        {
            // Each call returns a fresh thread object, so no thread state carries over between
            // runs.
            return new AutomatedIdentificationExperimentThread();
        }

        protected override void OnToolModelChanged(ExperimentBaseToolViewModel oldToolModel, ExperimentBaseToolViewModel newToolModel)
        {
            base.OnToolModelChanged(oldToolModel, newToolModel);

            // Unhooking the old tool model stops its property changes from updating this command
            // once it is replaced.
            if (oldToolModel != null)
            {
                 oldToolModel.PropertyChanged -= ToolModel_PropertyChanged;
            }


            if (newToolModel != null)
            {
                newToolModel.PropertyChanged += ToolModel_PropertyChanged;
                
            }
        }

        protected override void OnExperimentProcessModelChanged(ExperimentProcessModel oldExperimentProcess, ExperimentProcessModel newExperimentProcess)
        {
            base.OnExperimentProcessModelChanged(oldExperimentProcess, newExperimentProcess);

            // The handler moves with the process, so only the current process's single-experiment
            // state affects whether the command is enabled.
            if (oldExperimentProcess != null)
            {
                ((AutomatedIdentificationExperimentProcessModel) oldExperimentProcess).SingleExperimentRunningChanged -= ExperimentProcess_SingleExperimentRunningChanged;
               
            }


            if (newExperimentProcess != null)
            {
                ((AutomatedIdentificationExperimentProcessModel)newExperimentProcess).SingleExperimentRunningChanged += ExperimentProcess_SingleExperimentRunningChanged;
                
            }
        }

        private void ExperimentProcess_SingleExperimentRunningChanged(object sender, EventArgs e)
        {
            UpdateCanExecute();
        }

        private void ToolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these property names can change run availability; any other property name is
            // ignored.
            switch (e.PropertyName)
            {
                case "SelectedDrive":
                case "FastIdentificationEnabled":
                case "SineSweepIdentificationEnabled":
                case "BodeVerificationEnabled":
                case "ExperimentParametersValid":
                    UpdateCanExecute();
                    break;
            }
        }

        protected override void ResumeRunningAfterPause()
        {
           ExperimentState state = GetExperimentState();

            // After a stop during a run, the resume step is cleared before the base resume. Every
            // other state goes through ContinueRunningAfterPause with the dialog.
            if (state==ExperimentState.StoppedOnRun)
            {
                RunTimeModel.FirstExperimentStepOnResume = null;
                base.ResumeRunningAfterPause();
            }
            else
            {
                ContinueRunningAfterPause(true);
            }
        }

        private void ContinueRunningAfterPause(bool showQuestionDialog)
        {
            ExpStepResultModel selectedStepResult = ((AutomatedIdentificationToolViewModel)toolModel).SelectedStepResult;
            
            // A selection only matters if it exists and is not already the current step. Otherwise
            // the run simply continues from the current step.
            if (selectedStepResult != null && RunTimeModel.CurrentExperimentStep !=selectedStepResult)
            {
                // With no dialog, the selection wins. With the dialog, only the Selected Point
                // button (No) picks it, and Last Point (Yes) or any other result falls through to
                // the current step.
                if (!showQuestionDialog ||  MessagePanel.ShowQuestionMessagePanel(Resources.ContinueRunningCaption, Resources.ContinueRunningMessage, new DialogButtonModel { Text = Resources.LastPoint, DialogResult = DialogResult.Yes },
                    new DialogButtonModel { Text = Resources.SelectedPoint, DialogResult = DialogResult.No } ) == DialogResult.No)  
                {
                    RunTimeModel.FirstExperimentStepOnResume = selectedStepResult;
                    // On this path the base resume is not called. The state changes to
                    // StoppedOnRunWithAPointSelected and the chosen step is stored for a later
                    // start.
                    SetExperimentState(ExperimentState.StoppedOnRunWithAPointSelected);
                    return;
                }
            }
            // Default path: the run continues from the step that was current when it paused.
            RunTimeModel.FirstExperimentStepOnResume = RunTimeModel.CurrentExperimentStep;
            base.ResumeRunningAfterPause();
        }
        

        protected override bool Validate()
        {
            // The checks run in order and the first failure returns false. An empty BaseTargets
            // list is reported here as the "NoBaseTargets" error.
            AutomatedIdentificationExperimentSettingsModel settings = (AutomatedIdentificationExperimentSettingsModel) toolModel.Model.ExperimentSettings;

            if (settings.BaseTargets.Count == 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "NoBaseTargets");
                return false;
            }

            if (!AutomatedIdentificationCommandUtils.ValidateDrive(settings))
            {
                return false;
            }

            if (!AutomatedIdentificationCommandUtils.ValidateAIExperimentTargets(settings, true))
            {
                return false;
            }

            if (!ValidateExperimentSteps())
            {
                return false;
            }

            if (!ValidateFilePath())
            {
                return false;
            }

            return true;
        }
    }
}
