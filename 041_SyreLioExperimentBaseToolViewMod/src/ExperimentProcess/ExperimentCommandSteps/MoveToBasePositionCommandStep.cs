/*
 * Moves one target to the base position that the current experiment step gives for it. It builds a
 * group, network-axis or drive move from the step's base points. It then runs that move through
 * the executor inside a MovingToBasePosition progress activity, which is closed in the finally
 * block. When the target has no base point, no move command is built.
 */
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public class MoveToBasePositionCommandStep : CommandStep
    {
        public ITargetModel Target { get; set; }

        public MoveToBasePositionCommandStep(ITargetModel target)
        {
            Target = target;
        }

        protected override bool ExecuteStep()
        {
            // The base points belong to RuntimeModel.CurrentExperimentStep, so it must be set
            // before this step runs, as TestListProcessCommandStep does.
            ExpStepModel expStepData = RuntimeModel.CurrentExperimentStep.ExpStepModel;
            var basePoints = expStepData.Values;
            var axesMotionParamsDic = RuntimeModel.ExperimentModel.ExperimentSettings.AxesMotionParamsDic;
            ICommandStep cmdToRun = null;

            // Find target point in basePoints
            // Maybe point have no base
            GMASGroupTargetModel gmasGroup = this.Target as GMASGroupTargetModel;

            GMASNetworkTargetModel gmasAxis;
            SingleAxisTargetModel driveAxis;
            // The casts are tried in the order group, network axis, drive, and the first that
            // succeeds decides the command. A target of any other type leaves cmdToRun null.
            if (gmasGroup != null)
            {
                cmdToRun = GetMoveGroupCommand(gmasGroup, basePoints, axesMotionParamsDic);
            }
            else if ((gmasAxis = this.Target as GMASNetworkTargetModel) != null)
            {
                cmdToRun = GetMoveAxisCommand(gmasAxis, basePoints, axesMotionParamsDic);
            }
            else if ((driveAxis = this.Target as SingleAxisTargetModel) != null)
            {
                cmdToRun = GetMoveDriveCommand(driveAxis, basePoints);
            }

            bool result = false;
            ProgressBaseModel processProgress = null;
            try
            {
                processProgress = ExperimentExecutor.ProcessProgressManager.UpdateActivityStart(this.Target, ExperimentActivityType.MovingToBasePosition, 0, false);
                // cmdToRun may be null here, when the target has no base point or is of another
                // type, and it is passed to RunCommandStep as is.
                result = ExperimentExecutor.RunCommandStep(cmdToRun);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                ExperimentExecutor.ProcessProgressManager.UpdateActivityEnd(processProgress);
            }
            return result;
        }

        private double? GetBasePositionByBaseTarget(ObservableDictionary<object, DoubleValue> basePoints, TargetModel target)
        {
            double? position = null;
            // Base points are found by comparing the key's Target reference with this target. For
            // groups, GetMoveGroupCommand instead matches base points by axis name.
            var basePointExist = basePoints.Keys.FirstOrDefault(x => (x as ExperimentBaseTarget).Target == target) as ExperimentBaseTarget;
            if (basePointExist != null)
            {
                position = basePoints[basePointExist].Value;
            }

            return position;
        }

        private ICommandStep GetMoveAxisCommand(GMASNetworkTargetModel target, ObservableDictionary<object, DoubleValue> basePoints, Dictionary<ITargetModel, AxisMotionParams> axesMotionParamsDic)
        {
            ICommandStep cmdToRun = null;
            if (target != null)
            {
                var basePosition = GetBasePositionByBaseTarget(basePoints, target);

                // Only targets with a base value get a command. The indexer on axesMotionParamsDic
                // throws KeyNotFoundException when the target has no motion parameters.
                if (basePosition.HasValue)
                {
                    // Get MotionParameters
                    AxisMotionParams motionParameters = axesMotionParamsDic[target];

                    //Create the moveAxisCommandStep
                    cmdToRun = new MoveAxisCommandStep(basePosition.Value, target, motionParameters, false);
                }
            }

            return cmdToRun;
        }

        private ICommandStep GetMoveGroupCommand(GMASGroupTargetModel target, ObservableDictionary<object, DoubleValue> basePoints, Dictionary<ITargetModel, AxisMotionParams> axesMotionParamsDic)
        {
            ICommandStep cmdToRun = null;
            if (target != null)
            {

                IList<double> vectorPositions = new List<double>();
                // Every axis of the group must have a base point, found by matching Name. One
                // missing axis returns null, so no partial group move is built. Positions are
                // added in the order target.Axes enumerates its keys.
                foreach (var kvpAxesNames in target.Axes)
                {
                    var axisName = kvpAxesNames.Key;
                    var basePointExist = basePoints.FirstOrDefault(_basePoint => (_basePoint.Key as ExperimentBaseTarget).Target.Name == axisName);
                    // FirstOrDefault returns the default KeyValuePair, with a null key, when
                    // nothing matches. That is how a missing axis is detected.
                    if (basePointExist.Equals(default(KeyValuePair<object, DoubleValue>)))
                    {
                        return null;
                    }

                    vectorPositions.Add(basePointExist.Value.Value.Value);
                }
                // Get MotionParameters
                AxisMotionParams motionParameters = axesMotionParamsDic[target];

                // The motion parameters are looked up by the group itself, not by its axes.
                cmdToRun = new MoveGroupCommandStep(vectorPositions.ToArray(), target, motionParameters, false, true);
            }
            
            return cmdToRun;
        }

        private ICommandStep GetMoveDriveCommand(SingleAxisTargetModel target, ObservableDictionary<object, DoubleValue> basePoints)
        {
            ICommandStep cmdToRun = null;
            if (target != null)
            {
                var basePosition = GetBasePositionByBaseTarget(basePoints, target);

                if (basePosition.HasValue)
                {
                    // A drive target gets an absolute move, since isRelatiivePosition keeps its
                    // default of false.
                    cmdToRun = new MoveDriveCommandStep(basePosition.Value, target);
                }
            }

            return cmdToRun;
        }
    }
}
