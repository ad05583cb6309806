namespace SyreLio.MoveAndSettle.ViewModel.Commands
{
    using SyreLio.ExperimentBaseTool.Model;
    using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
    using SyreLio.ExperimentBaseTool.ViewModel;
    using SyreLio.ExperimentBaseTool.ViewModel.Commands;
    using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
    using SyreLio.MoveAndSettle.Model;
    using SyreLio.MoveAndSettle.Model.ExperimentProcess;
    using SyreLio.MoveAndSettle.ViewModel.ExperimentProcess;
    using SyreLio.MoveAndSettle.ViewModel.Properties;
    using SyreLio.Target.Model;
    using System.Collections.Generic;
    using System.Linq;
    using System;

    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.ErrorProcessing;
    using System.Windows.Forms;
    using System.Linq.Expressions;
    using SyreLio.Target.Model.UserUnits;
    using SyreLio.Core.UI.WPF;
    using SyreLio.Core.UI.WPF.UserUnits;
    using SyreLio.Core.Base.Elements;
    using SyreLio.Core.UI.DynamicDialog;

    /// <summary>
    /// Represents an experiment runner by Move And Settle concept.
    /// </summary>
    public class MoveAndSettleExperimentRunCommand : ExperimentRunCommand
    {
        /// <summary>
        /// The mask for outer text of Unit Units values
        /// </summary>
        private const string UUOuterMask = "[{0}]";

        /// <summary>
        /// The mask for inner text of Unit Units values
        /// </summary>
        private const string UUMask = "*";

        /// <summary>
        /// Gets runtimeModel as INTERFACE needed for running experiment
        /// </summary>
        /// <returns> running object</returns>
        protected override ExperimentRuntimeModel GetRuntimeModel()
        {
            ExperimentRuntimeModel experimentRuntimeModel = new MoveAndSettleExperimentRuntimeModel()
            {
                ExperimentModel = this.toolModel.Model,
                SelectedTarget = this.toolModel.SelectedTarget,
                SelectedMaestro = this.toolModel.SelectedTarget as MaestroTargetModel,
                RecorderToolModel = (this.toolModel as MoveAndSettleToolViewModel).RecorderToolModel,
                AvailableTargets = this.toolModel.AvailableTargets,
                ExperimentAxesPositions = this.toolModel.ExperimentAxesPositions,

                ExperimentName = this.toolModel.SelectedTargetVM.SettingsFilePathModel.FileNameWithoutExtension
            };

            return experimentRuntimeModel;
        }

        /// <summary>
        /// Gets Thread needed for running experiment
        /// </summary>
        /// <returns> running object</returns>
        protected override ExperimentThread GetThreadInstance()
        {
            return new MoveAndSettleExperimentThread();
        }

        /// <summary>
        /// Validates that all the experiment settings are valid
        /// </summary>
        /// <returns>true if all the experiment settings are valid</returns>
        protected override bool Validate()
        {
            // Runs first because it may stop an active recording; a later check that fails still
            // leaves the recorder stopped.
            if (!this.ValidateRecorder())
            {
                return false;
            }

            if (!ExperimentBaseUtils.ValidateMaestro(this.toolModel.SelectedMaestro))
            {
                return false;
            }

            if (!ExperimentBaseUtils.ValidateAxesMotionParams(this.toolModel.Model.ExperimentSettings))
            {
                return false;
            }

            if (!this.ValidateExperimentSteps())
            {
                return false;
            }

            if (!this.ValidateExperimentTests())
            {
                return false;
            }

            // It is invalid for the same target to have different display UU on other Experiment Steps
            // It is valid for the same target to have different display UU on individual Tests
            if (!this.ValidateUserUnits())
            {
                return false;
            }

            // Runs last, so the user may already have confirmed a units mismatch before a file
            // path problem aborts the run.
            if (!this.ValidateFilePath())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates that recorder is not in recording mode, and can be used by the experiment
        /// </summary>
        /// <returns>true if recorder is valid</returns>
        private bool ValidateRecorder()
        {
            MoveAndSettleExperimentSettingsModel experimentSettings = this.toolModel.Model.ExperimentSettings as MoveAndSettleExperimentSettingsModel;
            // When tests are not recorded the recorder state does not matter, so no prompt is
            // shown.
            if (!experimentSettings.RecordTests)
            {
                return true;
            }

            MaestroTargetModel maestro = this.toolModel.SelectedTarget as MaestroTargetModel;
            if (maestro.IsInRecordingMode)
            {
                // Cancel aborts the run and leaves the recording untouched; OK goes on to stop it.
                if (MessagePanel.ShowQuestionMessagePanel(Resources.RecorderIsaRunningTitle, Resources.StopRecorderQuestion, System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                {
                    return false;
                }

                // Asks the target to stop recording rather than stopping it directly, so the
                // following wait is needed before the recorder can be reused.
                maestro.StopRecordingFlag = true;

                bool result;
                // Polls until the maestro leaves recording mode; if the wait reports failure the
                // experiment does not start, even though the stop flag stays set.
                if (!ExperimentUtils.WaitWhileCondition(() => maestro.IsInRecordingMode, out result, 100, 0))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates that all tests have the right user unintes to current steps
        /// </summary>
        /// <returns>if all test uu match the steps uu or user does not mind Calculation and Drive values in this situation</returns>
        private bool ValidateUserUnits()
        {
            bool result = true;

            IList<ExpStepModel> invalidPositionUUSteps = new List<ExpStepModel>();
            IList<ExpStepModel> invalidVelocityUUSteps = new List<ExpStepModel>();

            IList<ExpStepModel> experimentSteps = this.toolModel.Model.ExperimentSettings.ExperimentSteps;
            if (experimentSteps != null)
            {
                // Only steps on GMAS network targets can be flagged, because the unit checks pass
                // every other target type.
                foreach (MoveAndSettleExpStepModel experimentStep in experimentSteps)
                {
                    var test = experimentStep.SingleTestModel as MoveAndSettleSingleTestModel;

                    var positionUU = test.PositionUserUnit;
                    if (!this.ValidatePositionUserUnits(experimentStep.Target, positionUU, experimentStep))
                    {
                        invalidPositionUUSteps.Add(experimentStep);
                    }

                    var velocityUU = test.VelocityUserUnit;
                    if (!this.ValidateVelocityUserUnits(experimentStep.Target, velocityUU, experimentStep))
                    {
                        invalidVelocityUUSteps.Add(experimentStep);
                    }
                }

                // The user is prompted once for all mismatches together; with none found the run
                // goes ahead silently.
                if (invalidPositionUUSteps.Count > 0 || invalidVelocityUUSteps.Count > 0)
                {
                    result = this.NotifyInvalidUserUnits(invalidPositionUUSteps, invalidVelocityUUSteps);
                }
            }

            return result;
        }

        /// <summary>
        /// Validates the test parameters against the parameters defined and associated to the experiment
        /// </summary>
        /// <returns>if tests are valid</returns>
        private bool ValidateExperimentTests()
        {
            bool result = true;
            ExperimentSettingsModel experimentSettings = this.toolModel.Model.ExperimentSettings;

            if (experimentSettings != null)
            {
                // Distinct tests only, so a test shared by several steps is validated and reported
                // once.
                IList<SingleTestModel> tests = this.GetTestsInUse(experimentSettings.ExperimentSteps);
                // The loop stops at the first invalid test and shows only that one error.
                foreach (MoveAndSettleSingleTestModel test in tests)
                {
                    if (test != null)
                    {
                        AxisMotionParams axisMotionParams = new AxisMotionParams(test.Acceleration, test.Deceleration, test.Velocity, test.Jerk);
                        if (!ExperimentBaseUtils.ValidateExperimentAxisMotionParams(axisMotionParams, test.TestName, false, "TestParameterIsInavlid"))
                        {
                            return false;
                        }

                        if (test.Repetitions < 1)
                        {
                            ExperimentBaseUtils.DisplayParameterInvalidError(Resources.Repetitions, test.TestName, "TestParameterIsInavlid");
                            return false;
                        }

                        // Both bounds are exclusive: a target time of 0 or of 999999 is rejected.
                        if (test.TargetTime <= 0 || test.TargetTime >= 999999d)
                        {
                            ExperimentBaseUtils.DisplayParameterInvalidError(Resources.TargetTime, test.TestName, "TestParameterIsInavlid");
                            return false;
                        }

                        // A group target needs at least one non-zero distance and a group
                        // dimension of 2 or more; a single target needs a non-zero relative
                        // position instead.
                        if (test.IsGroupTarget)
                        {
                            // A null distance list fails here the same way as an all-zero one.
                            bool isRelativePosSet = test.Distance != null && test.Distance.Any(distance => distance != 0);
                            if (!isRelativePosSet)
                            {
                                ExperimentBaseUtils.DisplayParameterInvalidError(Resources.RelativePosition, test.TestName, "TestParameterIsInavlid");
                                return false;
                            }

                            if (test.GroupDimension <= 1)
                            {
                                ExperimentBaseUtils.DisplayParameterInvalidError(Resources.GroupDimension, test.TestName, "TestParameterIsInavlid");
                                return false;
                            }
                        }
                        else if (test.RelativePosition == 0)
                        {
                            ExperimentBaseUtils.DisplayParameterInvalidError(Resources.RelativePosition, test.TestName, "TestParameterIsInavlid");
                            return false;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Validates that all the steps have valid targets and tests
        /// </summary>
        /// <returns>all steps have valid targets and tests</returns>
        protected override bool ValidateExperimentSteps()
        {
            if (!base.ValidateExperimentSteps())
            {
                return false;
            }

            // Base validation has already passed; each step is cast to MoveAndSettleExpStepModel
            // and null entries are skipped.
            foreach (MoveAndSettleExpStepModel expStep in this.toolModel.Model.ExperimentSettings.ExperimentSteps)
            {
                if (expStep == null)
                {
                    continue;
                }

                string stepIndex = string.Format(Resources.ExperimentStepTargetError, expStep.Index);
                // An ID of -1 or lower is treated as no target selected.
                if (!(expStep.Target != null && expStep.Target.ID > -1))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "ParameterIsInavlid", new[] { string.Format(Resources.TargetParameterIsinValid, stepIndex) });
                    return false;
                }

                var testModel = expStep.SingleTestModel as MoveAndSettleSingleTestModel;
                // Also fails when the step's test is not a MoveAndSettleSingleTestModel, because
                // the cast yields null.
                if (!(testModel != null && testModel.TestID > -1))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "ParameterIsInavlid", new[] { string.Format(Resources.TestParameterIsinValid, stepIndex) });
                    return false;
                }

                // Valdiate recording, encoders, and analog readings base points
                if (!this.ValidateExpStepBasePoints(expStep))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates that experiment step properties (enable Recording, encoders list, analog list, etc.) are valid and can run
        /// </summary>
        /// <param name="expStepModel">model of step</param>
        /// <returns>true if valid</returns>
        private bool ValidateExpStepBasePoints(ExpStepModel expStepModel)
        {
            // Always returns true whatever the step values hold.
            foreach (var item in expStepModel.Values)
            {
            }

            return true;
        }

        /// <summary>
        /// Validates that position UU associated to the test actually match the one associated with target
        /// </summary>
        /// <param name="experimentStepTarget">target related to test and is part of an experiment step</param>
        /// <param name="positionUU">the UU that is being checked</param>
        /// <param name="experimentStep">the experiment step the test belongs to</param>
        /// <returns>if the position UU match those of target</returns>
        private bool ValidatePositionUserUnits(TargetModel experimentStepTarget, PositionDisplayUnits positionUU, ExpStepModel experimentStep)
        {
            bool result = true;

            var gmasTarget = experimentStepTarget as GMASNetworkTargetModel;
            // A non-GMAS or null target counts as matching, so only GMAS network targets can
            // produce a mismatch.
            if (gmasTarget != null && gmasTarget.PositionDisplayUnits != positionUU)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Validates that velocity UU associated to the test actually match the one associated with target
        /// </summary>
        /// <param name="experimentStepTarget">target related to test and is part of an experiment step</param>
        /// <param name="velocityUU">the UU that is being checked</param>
        /// <param name="experimentStep">the experiment step the test belongs to</param>
        /// <returns>if the velocity UU match those of target</returns>
        private bool ValidateVelocityUserUnits(TargetModel experimentStepTarget, VelocityDisplayUnits velocityUU, ExpStepModel experimentStep)
        {
            bool result = true;

            var gmasTarget = experimentStepTarget as GMASNetworkTargetModel;
            // Same rule as for position units: only GMAS network targets are compared.
            if (gmasTarget != null && gmasTarget.VelocityDisplayUnits != velocityUU)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Notifies if there any the UU mismatches and ask the user whether he wants to proceed 
        /// despite these mismatches that may result errors during experiment
        /// </summary>
        /// <param name="invalidPositionUUSteps">the steps with wrong position UU</param>
        /// <param name="invalidVelocityUUSteps">the steps with wrong velocity UU</param>
        /// <returns>whether to proceed despite the mismatches</returns>
        private bool NotifyInvalidUserUnits(IList<ExpStepModel> invalidPositionUUSteps, IList<ExpStepModel> invalidVelocityUUSteps)
        {
            bool result = true;
            // A single detailed dialog that names both unit values is shown only when exactly one
            // step mismatches in exactly one unit type; every other mix uses the summary dialog.
            bool isPositionMismatchOnly = (invalidPositionUUSteps.Count == 1 && invalidVelocityUUSteps.Count == 0);
            if (isPositionMismatchOnly)
            {
                var step = (MoveAndSettleExpStepModel)invalidPositionUUSteps[0];
                GMASNetworkTargetModel target = step.Target as GMASNetworkTargetModel;
                // If the step's target is not a GMAS target, no dialog is shown and the run goes
                // ahead.
                if (target != null)
                {
                    var positionUU = step.SingleTestModel.PositionUserUnit;
                    var requiredPositionUU = target.PositionDisplayUnits;
                    result = this.NotifyInvalidStepUserUnits(step, positionUU, requiredPositionUU, Resources.PositionDisplayUnits_Name, Resources.PositionDisplayUnits_NameLowercase, DispalyUnitsType.Position);
                }
            }
            else
            {
                bool isVelocityMismatchOnly = (invalidPositionUUSteps.Count == 0 && invalidVelocityUUSteps.Count == 1);
                if (isVelocityMismatchOnly)
                {
                    var step = (MoveAndSettleExpStepModel)invalidVelocityUUSteps[0];
                    GMASNetworkTargetModel target = step.Target as GMASNetworkTargetModel;
                    if (target != null)
                    {
                        var velocityUU = step.SingleTestModel.VelocityUserUnit;
                        var requiredVelocityUU = target.VelocityDisplayUnits;
                        result = this.NotifyInvalidStepUserUnits(step, velocityUU, requiredVelocityUU, Resources.VelocityDisplayUnits_Name, Resources.VelocityDisplayUnits_NameLowercase, DispalyUnitsType.Velocity);
                    }
                }
                else
                {
                    // Multiple steps in use and UU mismatched
                    result = this.NotifyInvalidStepsUserUnits(invalidPositionUUSteps, invalidVelocityUUSteps);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets details of a mismatch in a single UU in a single or multiple steps
        /// </summary>
        /// <param name="invalidSteps">the steps with a mismatch of this UU</param>
        /// <param name="UUDescription">the description of the UU that is mismatched</param>
        /// <returns>details of a single UU mismatch</returns>
        private string GetUUMismatchDetailsForSingleUU(IList<ExpStepModel> invalidSteps, string UUDescription)
        {
            string result;

            // Picks a one-step or many-steps message; for example, steps 2 and 5 are listed as
            // "2,5".
            string uuStringMask = invalidSteps.Count == 1 ? Resources.UUOneStepMismatchDetails : Resources.UUMultiStepsMismatchDetails;
            string steps;
            if (invalidSteps.Count == 1)
            {
                uuStringMask = Resources.UUOneStepMismatchDetails;
                steps = invalidSteps[0].Index.ToString();
            }
            else
            {
                uuStringMask = Resources.UUMultiStepsMismatchDetails;
                steps = string.Join(",", invalidSteps.Select(step => step.Index));
            }

            result = string.Format(uuStringMask, steps, UUDescription);

            return result;
        }

        /// <summary>
        /// Notifies of UU mismatches in multiple steps in respect to their tests
        /// </summary>
        /// <param name="invalidPositionUUSteps">the steps with mismatch in position units</param>
        /// <param name="invalidVelocityUUSteps">the steps with mismatch in velocity units</param>
        /// <returns>any mismatch and ask the user whether he wants to proceed or abort due to that</returns>
        private bool NotifyInvalidStepsUserUnits(IList<ExpStepModel> invalidPositionUUSteps, IList<ExpStepModel> invalidVelocityUUSteps)
        {
            bool result = true;

            string title = Resources.UUMultiStepsMismatchError;
            string details = string.Empty;

            // Position mismatches handling
            if (invalidPositionUUSteps.Count > 0)
            {
                details = GetUUMismatchDetailsForSingleUU(invalidPositionUUSteps, Resources.PositionDisplayUnits_NameLowercase);
            }

            // Velocity mismatches handling
            if (invalidVelocityUUSteps.Count > 0)
            {
                // Puts the velocity details on their own line only when position details already
                // came before them.
                if (!string.IsNullOrEmpty(details))
                {
                    details += "\n";
                }

                details += GetUUMismatchDetailsForSingleUU(invalidVelocityUUSteps, Resources.VelocityDisplayUnits_NameLowercase);
            }

            details += "\n\n" + Resources.AskUserIfContinte;
            // The resource text holds a literal backslash-n, which is swapped here for real line
            // breaks.
            details = details.Replace(@"\n", Environment.NewLine);

            DialogResult dr = MessagePanel.ShowWarningMessagePanel(title, details, System.Windows.Forms.MessageBoxButtons.OKCancel);
            // Closing the dialog any way other than OK aborts the run.
            if (dr != DialogResult.OK)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Notifies of a single step UU mismatch in respect to its test
        /// </summary>
        /// <param name="experimentStep">the step with the mismatch</param>
        /// <param name="testUU">UU of the current test</param>
        /// <param name="targetUU">UU of the target associated with this test</param>
        /// <param name="UUDescription">decription of the UU type detecting the mismatch</param>
        /// <param name="UUDescriptionLowercase">lowercase decription of the UU type detecting the mismatch</param>
        /// <param name="unitsType">position/velocity etc to get UU name from</param>
        /// <returns>whether the mismatch is intended or not</returns>
        private bool NotifyInvalidStepUserUnits(MoveAndSettleExpStepModel experimentStep, Enum testUU, Enum targetUU, string UUDescription, string UUDescriptionLowercase, DispalyUnitsType unitsType)
        {
            bool result = true;

            var targetName = experimentStep.Target.Name;
            // Builds unit names in the "[*]" form from UUOuterMask and UUMask.
            string testUUName = UU_Utils.GetUnitNameText(testUU, unitsType, string.Format(UUOuterMask, UUMask), UUMask, false);
            string targetUUName = UU_Utils.GetUnitNameText(targetUU, unitsType, string.Format(UUOuterMask, UUMask), UUMask, false);

            var title = string.Format(Resources.UUMismatchError, UUDescription);
            var details = string.Format((Resources.UUMismatchDetails).Replace(@"\n", Environment.NewLine), experimentStep.Index.ToString(), targetName, testUUName, targetUUName, UUDescriptionLowercase);

            DialogResult dr = MessagePanel.ShowWarningMessagePanel(title, details, System.Windows.Forms.MessageBoxButtons.OKCancel);
            if (dr != DialogResult.OK)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Get the list of tests to be used by a given experiment steps list
        /// </summary>
        /// <param name="expStepModels">experiment steps needing to be evaluated</param>
        /// <returns>list of tests in use in a given experiment steps list</returns>
        private IList<SingleTestModel> GetTestsInUse(IList<ExpStepModel> expStepModels)
        {
            IList<SingleTestModel> result = null;

            if (expStepModels != null)
            {
                // Distinct works on reference equality unless the test model overrides Equals; a
                // null list gives a null result, which would throw in the foreach above.
                result = expStepModels.Select(expStep => ((MoveAndSettleExpStepModel)expStep).SingleTestModel).Distinct().ToList();
            }

            return result;
        }
    }
}
