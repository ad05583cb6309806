/*
 * Base for command steps that read the state word of a GMAS axis or group. Execute first resolves
 * the AXIS_STATE parameter number from the Maestro personality matching the selected Maestro's
 * version, then runs the normal step. GetStatus calls made inside the step therefore read that
 * parameter from the target's axis or group.
 */
using System;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.ExperimentBaseTool.ViewModel.Enums;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public abstract class StatusCommandStep : CommandStep
    {
        #region Properties

        public ITargetModel Target { get; set; }
        /// <summary>
        /// Set only in Execute. With no selected Maestro it keeps its earlier value, which is 0 for
        /// a newly created step.
        /// </summary>
        private uint axisStateParamNumber;

        public GroupPowerMode GroupPowerMode { get; set; }

        #endregion //Properties

        #region Constructor
        public StatusCommandStep(ITargetModel target)
        {
            Target = target;
        }

        #endregion //Constructor

        public override bool Execute(IExperimentRuntimeModel runtimeModel, ExperimentProcessExecutor experimentProcessExecutor)
        {
            if (runtimeModel.SelectedMaestro != null)
            {
                MaestroPersonality maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, runtimeModel.SelectedMaestro.Version) as MaestroPersonality;
                // Looks up the personality by device type and version and converts the AXIS_STATE
                // parameter's eNumNumber to uint. The lookup assumes both the personality and that
                // dictionary entry exist.
                axisStateParamNumber = Convert.ToUInt32(((maestroPersonality.ParametersDictionary["AXIS_STATE"] as MaestroParameter).eNumNumber));
            }

            return base.Execute(runtimeModel, experimentProcessExecutor);
        }

        /// <summary>
        /// Chooses the read by Target type, trying axis before group. Any other target, such as a
        /// single-axis drive, yields 0, so every status bit test on it reads as clear.
        /// </summary>
        protected uint GetStatus()
        {
            uint status = 0;
            GMASNetworkTargetModel axisTarget = Target as GMASNetworkTargetModel;
            if (axisTarget != null)
            {
                status = GetStatus(axisTarget);
            }
            else
            {
                GMASGroupTargetModel groupTarget = Target as GMASGroupTargetModel;
                if (groupTarget != null)
                {
                    status = GetStatus(groupTarget);
                }
            }
            return status;
        }

        protected uint GetStatus(GMASNetworkTargetModel axisTarget)
        {
            uint status = axisTarget.Axis.GetBoolParameter(axisStateParamNumber);
            return status;
        }

        protected uint GetStatus(GMASGroupTargetModel groupTarget)
        {
            uint status = groupTarget.MmcGroup.GetBoolParameter(axisStateParamNumber);
            return status;
        }
    }
}
