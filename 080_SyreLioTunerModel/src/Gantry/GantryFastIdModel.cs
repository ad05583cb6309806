/*
 * Adapts velocity fast identification to the gantry loop: it reports the gantry loop, uses WS[31]
 * as the cycle-time parameter and takes the gantry sample time. It also extends
 * controller-parameter setup with the KP[4], KI[4], KP[5] and ER[5] registers.
 */
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.Model.Gantry
{
    public class GantryFastIdModel : Velocity_Position.VelocityFastIdModel
    {
        public override Loop FastIdLoop { get { return Loop.Gantry; } }

        public override string CycleTimeParameter { get { return "WS[31]"; } }

        public override bool InitVelocityControllerParams(bool isMotorOn)
        {
            controllerParamsBackup.CreateWithDefaultValue("KP[4]");
            controllerParamsBackup.CreateWithDefaultValue("KI[4]");
            controllerParamsBackup.CreateWithDefaultValue("KP[5]");
            controllerParamsBackup.CreateWithDefaultValue("ER[5]");
            // The gantry registers are added to the backup before the base call, so the single
            // ReadAllFromDrive in the base captures them too. If the base fails, nothing is added
            // to controllerParams by either level.
            if (!base.InitVelocityControllerParams(isMotorOn)) return false;

            controllerParams.CreateWithDefaultValue("KP[4]");
            controllerParams.CreateWithDefaultValue("KP[5]");
            controllerParams.CreateWithDefaultValue("KI[4]");
            controllerParams.UpdateParamWithNumber("ER[5]", FastData.TrackingLimits.ER5);
            return true;
        }
        public override int GetTimeStep()
        {
            return TunerParamsModel.GetSampleTime(Loop.Gantry, _targetModel);
        }
    }
}
