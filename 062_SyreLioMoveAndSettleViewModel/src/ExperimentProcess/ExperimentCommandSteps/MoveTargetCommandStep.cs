/*
 * Runs a move-and-settle test on one motion target and records its timing results. ExecuteStep
 * picks either a single-axis or a group path, holds the starting absolute positions, and then
 * repeats a forward move and an equal backward move for the configured number of repetitions.
 * After each successful move, the controller is queried for the overall motion time and the
 * profile time. Those values feed the running min, max and average on the step result model, the
 * pass counter and one raw-data row. At the end, a pass percentage sets the step state and one
 * summary row goes to the experiment data file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Threading;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.Enums;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.MoveAndSettle.Model;
using SyreLio.MoveAndSettle.Model.ExperimentProcess;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;
using System.Windows;
using SyreLio.Target.Model;
using DraleLix.GMAS.MMCLibDotNET.InternalArgs;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.MoveAndSettle.ViewModel.Properties;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.GMAS;
using GalaSoft.MvvmLight.Messaging;

namespace SyreLio.MoveAndSettle.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    /// <summary>
    /// A command step that the experiment executor runs for the current experiment step; the
    /// target, distances and motion parameters are read from the step's single test model.
    /// </summary>
    public class MoveTargetCommandStep : CommandStep
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MoveTargetCommandStep));
        /// <summary>
        /// Counts moves whose motion time beat the target time, across every forward and backward
        /// move made through this instance; UpdateStepModelAfterTargetMove turns it into the pass
        /// percentage.
        /// </summary>
        private int _numberOfRepetitionsCompleted;

        /// <summary>
        /// Stores the repetition on the current experiment step result model rather than on this
        /// class, so the UI and the status message read the same value.
        /// </summary>
        public int CurrentRepetition
        {
            get
            {
                var currentExperimentStep =
                    this.RuntimeModel.CurrentExperimentStep as MoveAndSettleExpStepResultModel;
                return currentExperimentStep.CurrentRepetition;
            }
            set
            {
                var currentExperimentStep =
                this.RuntimeModel.CurrentExperimentStep as MoveAndSettleExpStepResultModel;
                currentExperimentStep.CurrentRepetition = value;
            }
        }

        /// <summary>
        /// Returns false as soon as enabling the group, a continue check or any move fails, and
        /// true after all repetitions and the closing steps succeed.
        /// </summary>
        protected override bool ExecuteStep()
        {

            var stepResultModel = this.RuntimeModel.CurrentExperimentStep as MoveAndSettleExpStepResultModel;
            var testModel = stepResultModel.ExpStepModel.SingleTestModel as MoveAndSettleSingleTestModel;

            List<double> motionTimeResults = new List<double>();
            var settlingTimeResults = new List<double>();

            var axisMotionParams = MoveAndSettleUtils.GetTestModelMotionParams(testModel);


            // The group path is taken only when the test asks for it and the step's target really
            // is a group target; otherwise the single-axis path is used.
            bool isGroupTarget = testModel.IsGroupTarget;
            var groupTarget = stepResultModel.ExpStepModel.Target as GMASGroupTargetModel;

            isGroupTarget = isGroupTarget && groupTarget != null;
            // The relative and absolute position arrays are sized by the distance count, so the
            // group's axes are matched by index to the entries of Distance.
            var relPositions = testModel.Distance.ToArray();
            var absPositions = new double[testModel.Distance.Count];
            double absPosition = 0;

            if (isGroupTarget)
            {
                // Starting positions are read before the group is powered on, and they are used
                // only in the summary row.
                this.HoldGroupAbsPositions(groupTarget, absPositions);
                if (!this.EnableGroup(groupTarget))
                {
                    return false;
                }
            }
            else
            {
                // For a single axis, only its one starting position is kept; absPositions stays
                // all zeros and is ignored by the summary writer in this case.
                absPosition = this.HoldAxisAbsPosition((stepResultModel.ExpStepModel.Target as GMASNetworkTargetModel));
            }

            // The repetitions are 1-based so that the first forward move of repetition 1 can be
            // recognised as the one that reads the profile time from the controller.
            for (int i = 1; i <= testModel.Repetitions; i++)
            {

                // Checked once per repetition; false ends the step with failure before any further
                // motion.
                if (!this.ExperimentExecutor.TryContinueProcess(this.RuntimeModel))
                {
                    return false;
                }

                // The loop variable is copied so the lambda run on the dispatcher captures this
                // repetition's number.
                int repetitionNo = i;
                DispatchService.Invoke(() => { this.CurrentRepetition = repetitionNo; });

                this.UpdateStatusMessage();

                // The progress text is formatted with the current repetition and the total
                // repetitions.
                this.ExperimentModel.ExperimentProcess.CurrentProcessProgress.Status =
                    string.Format(
                        Properties.Resources.ExecuteRepProgressMessage, this.CurrentRepetition,
                        stepResultModel.ExpStepModel.SingleTestModel.Repetitions);

            
                // Each repetition makes two moves, so a test with N repetitions makes up to 2N
                // moves.
                if (isGroupTarget)
                {
                    if (!this.MoveGroupBackAndForth(stepResultModel, testModel, axisMotionParams, motionTimeResults, settlingTimeResults, i))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!this.MoveAxisBackAndForth(stepResultModel, testModel, axisMotionParams, motionTimeResults, settlingTimeResults, i))
                    {
                        return false;
                    }
                }
            }

            // Runs synchronously on the dispatcher, so PassPercent and the step state are set
            // before the summary row reads PassPercent below.
            DispatchService.Invoke(() =>
            {
                this.UpdateStepModelAfterTargetMove(stepResultModel, motionTimeResults);
            });

            // If the process may no longer continue, the summary row is skipped but the group is
            // still disabled.
            if (this.ExperimentExecutor.TryContinueProcess(this.RuntimeModel))
            {
                this.WriteToExperimentDataFile(stepResultModel, settlingTimeResults, isGroupTarget, relPositions, absPositions, absPosition);
            }

            if (isGroupTarget)
            {
                if (!this.DisableGroup(groupTarget))
                {       
                    return false;
                }
            }

            return true;


        }


        /// <summary>
        /// Builds the status text from the target's name and the current repetition number.
        /// </summary>
        protected override string GetStatusMassage()
        {
            return String.Format(Resources.StatusMassage_MoveTarget,
                ((MoveAndSettleExpStepModel)this.RuntimeModel.CurrentExperimentStep.ExpStepModel).Target.Name, this.CurrentRepetition);
        }

        /// <summary>
        /// Moves the axis by the relative position and then by its negation, so the axis returns to
        /// its start; the second move is skipped if the first fails.
        /// </summary>
        private bool MoveAxisBackAndForth(MoveAndSettleExpStepResultModel stepResultModel, MoveAndSettleSingleTestModel testModel, AxisMotionParams axisMotionParams, List<double> motionTimeResults, List<double> settlingTimeResults, int repNumber)
        {
            {
                if (!this.MoveAxis(stepResultModel, testModel, axisMotionParams, motionTimeResults, settlingTimeResults, repNumber))
                {
                    return false;
                }
                if (!this.MoveAxis(stepResultModel, testModel, axisMotionParams, motionTimeResults, settlingTimeResults, repNumber, true))
                {   
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// This is the group version of the forward and backward pair; each axis moves by its
        /// Distance entry and then by the negated entry.
        /// </summary>
        private bool MoveGroupBackAndForth(MoveAndSettleExpStepResultModel stepModelResult, MoveAndSettleSingleTestModel testModel, AxisMotionParams axisMotionParams, List<double> motionTimeResults, List<double> settlingTimeResults, int repNumber)
        {
            {
                if (!this.MoveGroup(stepModelResult, testModel, axisMotionParams, motionTimeResults, settlingTimeResults, repNumber))
                {
                    return false;
                }
                if (!this.MoveGroup(stepModelResult, testModel, axisMotionParams, motionTimeResults, settlingTimeResults, repNumber, true))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Delegates powering on to a separate command step run through the executor; its success
        /// decides whether any motion starts.
        /// </summary>
        private bool EnableGroup(GMASGroupTargetModel groupTarget)
        {
            var enableGroupCommandStep = new PowerOnCommandStep(groupTarget);
            var execEnable = this.ExperimentExecutor.RunCommandStep(enableGroupCommandStep);

            return execEnable;
        }

        /// <summary>
        /// Runs a power-off command step for the group after all repetitions; a false result makes
        /// the whole step return false.
        /// </summary>
        private bool DisableGroup(GMASGroupTargetModel groupTarget)
        {
            var disableGroupCommandStep = new PowerOffCommandStep(groupTarget);
            var execDisable = this.ExperimentExecutor.RunCommandStep(disableGroupCommandStep);
            return execDisable;
        }


        /// <summary>
        /// Derives the pass percentage from passing moves over the possible 2 × Repetitions moves
        /// and maps it to a step state.
        /// </summary>
        private void UpdateStepModelAfterTargetMove(MoveAndSettleExpStepResultModel stepModel, IList<double> motionTimeResults)
        {
            if (stepModel != null)
            {
                // With no passing moves, the percentage is set to zero directly instead of being
                // computed.
                if (this._numberOfRepetitionsCompleted == 0)
                {
                    stepModel.PassPercent = 0;
                }
                else
                {
                    // The 2f factor makes this a floating-point division. For example, 3 passes
                    // out of 2 repetitions gives 3 / 4 = 0.75, which becomes 75 after multiplying
                    // by 100 and rounding.
                    stepModel.PassPercent =
                        Math.Round(
                            (this._numberOfRepetitionsCompleted /
                             (stepModel.ExpStepModel.SingleTestModel.Repetitions * 2f)) * 100f);
                }

                TestProcessState testState;
                // Below 25 is Failed, from 25 up to but not including 100 is PassWithWarning, and
                // 100 is Passed; so 75 gives PassWithWarning.
                if (stepModel.PassPercent < 25 && stepModel.PassPercent != null)
                {
                    testState = TestProcessState.Failed;
                }
                else
                {
                    if (stepModel.PassPercent >= 25 && stepModel.PassPercent != null && stepModel.PassPercent < 100)
                    {
                        testState = TestProcessState.PassWithWarning;
                    }
                    else
                    {
                        testState = TestProcessState.Passed;
                    }
                }

                this.SetStepState(stepModel, testState);

            }
        }
        /// <summary>
        /// Moves every axis of the group by its Distance entry, or by the negated entry when
        /// isBackDirection is set, and then records the timing for that move.
        /// </summary>
        private bool MoveGroup(MoveAndSettleExpStepResultModel stepModel, MoveAndSettleSingleTestModel testModel, AxisMotionParams axisMotionParams, List<double> motionTimeResults, List<double> settlingTimeResults, int repNumber, bool isBackDirection = false)
        {
            var runtimeModel = this.RuntimeModel.SelectedTarget;

            GMASGroupTargetModel groupTarget = stepModel.ExpStepModel.Target as GMASGroupTargetModel;

            // A fresh copy of the distances is taken on each call, so negating it for the backward
            // move leaves testModel.Distance unchanged. For example, [10, -5] becomes [-10, 5].
            var relPositions = testModel.Distance.ToArray();

            var absPositions = new double[testModel.Distance.Count];
            // Positions are read again before each move, so the raw row shows where this
            // particular move started.
            this.HoldGroupAbsPositions(groupTarget, absPositions);
            
            if (isBackDirection)
            {
                for (int i = 0; i < relPositions.Length; i++)
                {
                    var relPos = relPositions[i];
                    relPositions[i] = relPos*-1;
                }
            }

           
            ProgressBaseModel activityProgressItem = null;
            bool execMove = false;

            // Pause and stop are disabled while the controller executes the move and are
            // re-enabled after the timing has been processed.
            this.ExperimentExecutor.CanPause = false;
            this.ExperimentExecutor.CanStop = false;

            try
            {
                activityProgressItem =
                    this.ExperimentExecutor.ProcessProgressManager.UpdateActivityStart(groupTarget, ExperimentActivityType.TargetMotion, this.CurrentRepetition, isBackDirection);

                var moveCommandStep =
                    new SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps.MoveGroupCommandStep(relPositions,groupTarget, axisMotionParams, true)
                    {
                        ReferWarningAsError = true
                    };

                execMove = this.ExperimentExecutor.RunCommandStep(moveCommandStep);
            }
            catch (Exception exception)
            {

                throw exception;
            }
            finally
            {

                // The activity is ended in finally, so the progress entry is closed even when
                // running the move step throws.
                this.ExperimentExecutor.ProcessProgressManager.UpdateActivityEnd(activityProgressItem);
            }

            // Timing is read and recorded only when the move succeeded; a failed move adds nothing
            // to the result lists.
            if (execMove)
            {
                var overallMotionTime = this.GetDoubleParamFromMaestroGroup(groupTarget,
                    MMC_PARAMETER_LIST_ENUM.MCL_GRP_PARAM_GEN_MOTION_TIME);
                var profileTime = stepModel.ProfTime;
                // The profile time is read from the controller only on the first forward move.
                // Later moves reuse the ProfTime value that UpdateMotionTimResults stored on the
                // step model.
                if (repNumber == 1 && !isBackDirection)
                {
                    profileTime = this.GetDoubleParamFromMaestroGroup(groupTarget, MMC_PARAMETER_LIST_ENUM.MCL_GRP_PARAM_GEN_TARGET_TIME);
                }

                // Returns execMove alone, unlike MoveAxis, which also checks whether the
                // experiment was stopped.
                this.AfterGroupMoved(stepModel, motionTimeResults, settlingTimeResults, overallMotionTime, testModel.TargetTime, profileTime, repNumber, absPositions, relPositions);

            }

            this.ExperimentExecutor.CanPause = true;
            this.ExperimentExecutor.CanStop = true;

            return execMove;
        }

        /// <summary>
        /// Single-axis move that uses testModel.RelativePosition rather than the Distance list,
        /// negated for the backward move.
        /// </summary>
        private bool MoveAxis(MoveAndSettleExpStepResultModel stepResultModel, MoveAndSettleSingleTestModel testModel, AxisMotionParams axisMotionParams, List<double> motionTimeResults, List<double> settlingTimeResults, int repNumber, bool isBackDirection = false)
        {

            this.ExperimentExecutor.CanPause = false;
            this.ExperimentExecutor.CanStop = false;

            var runtimeModel = this.RuntimeModel.SelectedTarget;
            var axis = stepResultModel.ExpStepModel.Target as GMASNetworkTargetModel;
            // RelativePosition is converted to double here, because it is also written to the
            // summary row through its own ToString.
            var relPosition = Convert.ToDouble(testModel.RelativePosition);
            // Read before the move, so the raw row records this move's starting position.
            double absPosition = this.HoldAxisAbsPosition(axis);

            if (isBackDirection)
            {
                relPosition *= -1;
            }

            bool execMove = false;
            ProgressBaseModel activityProgressItem = null;

            try
            {
                activityProgressItem =
                    this.ExperimentExecutor.ProcessProgressManager.UpdateActivityStart(axis, ExperimentActivityType.TargetMotion, this.CurrentRepetition, isBackDirection);

                var moveCommandStep =
                    new MoveAxisCommandStep(relPosition, axis, axisMotionParams, true)
                    {
                        ReferWarningAsError = true
                    };

                execMove = this.ExperimentExecutor.RunCommandStep(moveCommandStep);
            }
            catch (Exception exception)
            {

                throw exception;
            }
            finally
            {

                this.ExperimentExecutor.ProcessProgressManager.UpdateActivityEnd(activityProgressItem);
            }

            if (execMove)
            {
                var overallMotionTime = this.GetDoubleParamFromMaestroAxis(axis,
                                        MMC_PARAMETER_LIST_ENUM.MCL_GRP_PARAM_GEN_MOTION_TIME);
                var profileTime = stepResultModel.ProfTime;
                if (repNumber == 1 && !isBackDirection)
                {
                    profileTime = this.GetDoubleParamFromMaestroAxis(axis, MMC_PARAMETER_LIST_ENUM.MCL_GRP_PARAM_GEN_TARGET_TIME);
                }
                this.AfterAxisMoved(stepResultModel, motionTimeResults, settlingTimeResults, overallMotionTime, testModel.TargetTime, profileTime, repNumber, absPosition, relPosition);
            }

            this.ExperimentExecutor.CanPause = true;
            this.ExperimentExecutor.CanStop = true;

            // A successful move still reports failure when the experiment has been stopped
            // meanwhile, which ends the repetition loop.
            return execMove && !ExperimentModel.ExperimentProcess.IsExperimentStopped;
        }

        /// <summary>
        /// Records one axis move: it updates the timing statistics, counts a pass and writes one
        /// raw-data row.
        /// </summary>
        private void AfterAxisMoved(MoveAndSettleExpStepResultModel stepResultModel, List<double> motionTimeResults, List<double> settlingTimeResults, double overallMotionTime, double targetTime, double profileTime, int repNumber, double absPosition, double relativePosition)
        {
            this.UpdateMotionTimResults(stepResultModel, motionTimeResults, settlingTimeResults, overallMotionTime, profileTime);

            bool passed = false;
            // A move passes only when its motion time is strictly below the target time; equal
            // counts as failed.
            if (overallMotionTime < targetTime)
            {
                passed = true;
                this._numberOfRepetitionsCompleted += 1;
            }

            // The raw row is written only when the process may continue, but the timing and the
            // pass count are updated either way.
            if (this.ExperimentExecutor.TryContinueProcess(this.RuntimeModel))
            {
                this.WriteToRawDataFile(stepResultModel, overallMotionTime, repNumber, absPosition.ToString(), relativePosition.ToString(), profileTime, passed);
            }
        }

        /// <summary>
        /// Same as AfterAxisMoved, except that the positions of all axes are written as one
        /// bracketed list per column.
        /// </summary>
        private void AfterGroupMoved(MoveAndSettleExpStepResultModel stepModel, List<double> motionTimeResults, List<double> settlingTimeResults, double overallMotionTime, double targetTime, double profileTime, int repNumber, double[] absPositions, double[] relativePositions)
        {
            this.UpdateMotionTimResults(stepModel, motionTimeResults, settlingTimeResults, overallMotionTime, profileTime);

            bool passed = false;
            if (overallMotionTime < targetTime)
            {
                passed = true;
                this._numberOfRepetitionsCompleted += 1;
            }

            var absPositionString = this.ConcatValues(absPositions);
            var relPositionString = this.ConcatValues(relativePositions);

            if (this.ExperimentExecutor.TryContinueProcess(this.RuntimeModel))
            {
                this.WriteToRawDataFile(stepModel, overallMotionTime, repNumber, absPositionString, relPositionString, profileTime, passed);
            }


        }

        /// <summary>
        /// Formats values as a bracketed comma-separated list. For example, {1.5, 2} becomes
        /// "[1.5,2]".
        /// </summary>
        private string ConcatValues(double[] values)
        {
            var strBuilder = new StringBuilder("[");
            foreach (double val in values)
            {
                strBuilder.Append(val).Append(",");
            }
            // Drops the comma after the last value before the closing bracket is added.
            strBuilder.Remove(strBuilder.Length - 1, 1);
            strBuilder.Append("]");

            return strBuilder.ToString();

        }

        /// <summary>
        /// Appends this move's motion and settling times, then publishes the running statistics to
        /// the step result model.
        /// </summary>
        private void UpdateMotionTimResults(MoveAndSettleExpStepResultModel stepResultModel, List<double> motionTimeResults, List<double> settlingTimeResults, double overallMotionTime, double profileTime)
        {
            motionTimeResults.Add(overallMotionTime);
            // Settling time is the part of the motion time beyond the planned profile. For
            // example, a motion time of 0.12 and a profile time of 0.10 give a settling time of
            // 0.02.
            var settlingTime = overallMotionTime - profileTime;
            settlingTimeResults.Add(settlingTime);

            // The average is computed on the calling thread, while min and max are computed inside
            // the queued UI action from the shared list.
            var avgMT = motionTimeResults.Average();
            stepResultModel.SettlingTime = settlingTime;
            // BeginInvoke queues these updates without waiting, so ProfTime on the model may not
            // yet hold this value when the next move reads it.
            DispatchService.BeginInvoke(new Action(() =>
            {
                stepResultModel.MinMT = motionTimeResults.Min();
                stepResultModel.MaxMT = motionTimeResults.Max();
                stepResultModel.AvgMT = avgMT;
                stepResultModel.ProfTime = profileTime;
            }));
        }

        /// <summary>
        /// Writes one tab-separated row per move, but only when the raw-data writer on the runtime
        /// model is open.
        /// </summary>
        private void WriteToRawDataFile(MoveAndSettleExpStepResultModel stepResultModel, double overallMotionTime, int repNumber, string absPosition, string relativePosition, double profileTime, bool passed)
        {
            if ((this.RuntimeModel as MoveAndSettleExperimentRuntimeModel).Is_RawData_Open)
            {
                // The columns are, in order: test index, name, target, repetition, absolute
                // position, relative position, velocity, acceleration, deceleration, target time,
                // profile time, settling time, motion time and a pass or fail label.
                const char Tab = '\t';
                var testModel = stepResultModel.ExpStepModel.SingleTestModel as MoveAndSettleSingleTestModel;
                (this.RuntimeModel as MoveAndSettleExperimentRuntimeModel).RawData_tw.WriteLine
                            (testModel.Index.ToString() + Tab +
                            testModel.TestName + Tab +
                            stepResultModel.ExpStepModel.Target.Name + Tab +
                            repNumber.ToString() + Tab +
                            absPosition + Tab +
                            relativePosition + Tab +
                            testModel.Velocity + Tab +
                            testModel.Acceleration + Tab +
                            testModel.Deceleration + Tab +
                            testModel.TargetTime + Tab +
                            profileTime + Tab +
                            stepResultModel.SettlingTime + Tab +
                            overallMotionTime + Tab +
                            (passed ? Resources.Pass : Resources.Failed));
            }
        }

        /// <summary>
        /// Writes one summary row per step with the min, max and average of motion and settling
        /// times and the pass percentage.
        /// </summary>
        private void WriteToExperimentDataFile(MoveAndSettleExpStepResultModel stepResultModel, List<double> settlingTimeResults, bool isGroupTarget, double[] relPositions, double[] absPositions, double absPosition)
        {
            var testModel = stepResultModel.ExpStepModel.SingleTestModel as MoveAndSettleSingleTestModel;

            // The single-axis defaults use the one held position and the test's RelativePosition;
            // a group replaces both with bracketed lists.
            var absPositionString = absPosition.ToString();
            var relPositionString = testModel.RelativePosition.ToString();

            if (isGroupTarget)
            {
                absPositionString = this.ConcatValues(absPositions);
                relPositionString = this.ConcatValues(relPositions);
            }

            const char Tab = '\t';
            // The row is written only when the experiment data writer is open. PassPercent is
            // preceded by a literal "%".
            if ((this.RuntimeModel as MoveAndSettleExperimentRuntimeModel).IsExperimentDataOpen)
            {
                (this.RuntimeModel as MoveAndSettleExperimentRuntimeModel).ExperimentDataWriter.WriteLine
                            (testModel.Index.ToString() + Tab +
                            testModel.TestName + Tab +
                            stepResultModel.ExpStepModel.Target.Name + Tab +
                            testModel.Repetitions + Tab +
                            absPositionString + Tab +
                            relPositionString + Tab +
                            testModel.TargetTime + Tab +
                            stepResultModel.ProfTime + Tab +
                            stepResultModel.MinMT + Tab +
                            stepResultModel.MaxMT + Tab +
                            settlingTimeResults.Min() + Tab +
                            settlingTimeResults.Max() + Tab +
                            stepResultModel.AvgMT + Tab +
                            settlingTimeResults.Average() + Tab +
                            "%" +
                            stepResultModel.PassPercent);
            }
        }

        /// <summary>
        /// Reads one double parameter for an axis through a group-parameter read on the axis's
        /// controller connection and returns the first value.
        /// </summary>
        private double GetDoubleParamFromMaestroAxis(GMASNetworkTargetModel axis, MMC_PARAMETER_LIST_ENUM paramName)
        {
            var readParamArgs = new ReadGroupParametersArgs();
            var paramVals = new double[1];
            byte errArrLen = 0;
            // The enum value is passed as the controller's parameter number; an index of -1 is
            // sent together with the axis reference.
            readParamArgs.uiParameterNumber = Convert.ToUInt32(paramName);
            readParamArgs.iParameterIndex = -1;
            readParamArgs.usAxisRef = axis.Axis.AxisReference;

            var comm = axis.Parent.Communication as GMASCommunicationTCP;
            // Requests exactly one parameter into a one-element buffer; the error count returned
            // in errArrLen is not inspected.
            MMCConnection.ReadGroupParameters(comm.ConnectionHandle, new[]{readParamArgs}, 1, ref paramVals, ref errArrLen);
            return paramVals[0];
        }

        /// <summary>
        /// Same read as the axis version, but addressed by the group's own axis reference from
        /// MmcGroup.
        /// </summary>
        private double GetDoubleParamFromMaestroGroup(GMASGroupTargetModel axis, MMC_PARAMETER_LIST_ENUM paramName)
        {
            var readParamArgs = new ReadGroupParametersArgs();
            var paramVals = new double[1];
            byte errArrLen = 0;
            readParamArgs.uiParameterNumber = Convert.ToUInt32(paramName);
            readParamArgs.iParameterIndex = -1;
            readParamArgs.usAxisRef = axis.MmcGroup.AxisReference;

            var comm = axis.Parent.Communication as GMASCommunicationTCP;
            MMCConnection.ReadGroupParameters(comm.ConnectionHandle, new[] { readParamArgs }, 1, ref paramVals, ref errArrLen);
            return paramVals[0];
        }

        /// <summary>
        /// Fills absPositions by index with the current position of each group axis, found by name
        /// among the runtime model's available targets.
        /// </summary>
        private void HoldGroupAbsPositions(GMASGroupTargetModel groupTarget, double[] absPositions)
        {
            var i = 0;
            foreach (var keyValuePair in groupTarget.Axes)
            {
                var axisName = keyValuePair.Key;
                // Axes are matched by name; a name with no matching network target leaves its slot
                // at the value already in the array.
                var target = RuntimeModel.AvailableTargets.FirstOrDefault(_target => _target.Name == axisName);
                if (target != null)
                {
                    var axis = target as GMASNetworkTargetModel;
                    if (axis != null)
                    {
                        absPositions[i] = this.HoldAxisAbsPosition(axis);
                    }
                }

                // The index advances even for unmatched axes, so each slot stays aligned with the
                // group's axis order; Axes must not have more entries than the array has slots.
                i += 1;
            }
        }

        /// <summary>
        /// Returns the axis's actual position in user units as read from the controller at the
        /// moment of the call.
        /// </summary>
        private double HoldAxisAbsPosition(GMASNetworkTargetModel networkTarget)
        {
            return this.GetDoubleParamFromMaestroAxis(networkTarget, MMC_PARAMETER_LIST_ENUM.MCL_MST_PARAM_GEN_ACTUAL_POS_UNITS);
        }
    }
}
