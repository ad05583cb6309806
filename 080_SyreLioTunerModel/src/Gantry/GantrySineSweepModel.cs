/*
 * Adapts the velocity sine-sweep identification to the gantry loop. It replaces the
 * current-reference and cycle-time names with fixed gantry strings, and it uses Loop.Gantry both
 * as the identification loop and for the sample time. One initializer lists the drive parameters
 * to back up. A second sets the tracking limit and zeroes selected gains in controllerParams. A
 * third writes RP[0] straight to the target. The backup list covers ER[5], RP[0] and each gain
 * that is zeroed, as well as KV[81] to KV[84], which are saved but left unchanged.
 */
namespace SyreLio.Tuner.Model.Gantry
{
    public class GantrySineSweepModel : Velocity_Position.VelocitySineSweepModel
    {
        #region Constructors

        /// <summary>
        /// Both name overrides return fixed strings that replace the velocity-sweep values for
        /// every caller of these properties.
        /// </summary>
        public override string CurrentRefCommandName
        {
            get { return "CA[27]"; }
        }

        public override string CycleTimeParameter
        {
            get { return "WS[31]"; }
        }

        /// <summary>
        /// The sweep identifies the gantry loop instead of the velocity loop.
        /// </summary>
        public override SyreLio.Tuner.Model.Loop IdentificationLoop
        {
            get { return SyreLio.Tuner.Model.Loop.Gantry; }
        }

        /// <summary>
        /// Registers the parameters to snapshot with default values. RP[0] is listed here but is
        /// written separately in InitSpecificControllerParamsNotSendToDrive.
        /// </summary>
        protected override void InitSpecificControllerParamsBackup()
        {
            controllerParamsBackup.CreateWithDefaultValue("ER[5]");
            //Loop type
            controllerParamsBackup.CreateWithDefaultValue("RP[0]");
            // Position Controller parameters
            controllerParamsBackup.CreateWithDefaultValue("KP[4]");
            controllerParamsBackup.CreateWithDefaultValue("KI[4]");
            controllerParamsBackup.CreateWithDefaultValue("KP[5]");
            // Velocity Controller parameters
            controllerParamsBackup.CreateWithDefaultValue("KV[81]");
            controllerParamsBackup.CreateWithDefaultValue("KV[82]");
            controllerParamsBackup.CreateWithDefaultValue("KV[83]");
            controllerParamsBackup.CreateWithDefaultValue("KV[84]");
            controllerParamsBackup.CreateWithDefaultValue("KV[85]");
            controllerParamsBackup.CreateWithDefaultValue("KV[90]");
        }

        /// <summary>
        /// Sets ER[5] from the sweep's tracking limits and zeroes five gains, each of which appears
        /// in the backup list above.
        /// </summary>
        protected override void InitSpecificControllerParams()
        {
            //ER[5]
            controllerParams.UpdateParamWithNumber("ER[5]", SineSweepData.TrackingLimits.ER5);

            controllerParams.UpdateParamWithNumber("KP[4]", 0);
            controllerParams.UpdateParamWithNumber("KI[4]", 0);
            controllerParams.UpdateParamWithNumber("KP[5]", 0);

            controllerParams.UpdateParamWithNumber("KV[85]", 0);
            controllerParams.UpdateParamWithNumber("KV[90]", 0);
        }

        /// <summary>
        /// Unlike the other initializer, this one writes RP[0] directly through TargetModel. RP[0]
        /// is recorded in controllerParams only after the drive accepts the command. On failure the
        /// device error is shown and false is returned without recording RP[0].
        /// </summary>
        protected override bool InitSpecificControllerParamsNotSendToDrive(bool TSEqualsWS)
        {
            controllerParams.CreateWithDefaultValue("CA[68]");
            controllerParams.CreateWithDefaultValue("CA[69]");
            // The flag is sent as 1 or 0, so TSEqualsWS true sends "RP[0]=1".
            int tmpValue = TSEqualsWS ? 1 : 0;
            string response;
            SyreLio.ErrorProcessing.DeviceErrorMessage deviceError;
            // deviceError carries the drive's failure details that are passed to the error dialog.
            if (!TargetModel.SendCommandCheckErr("RP[0]=" + tmpValue, out response, out deviceError, 500))
            {
				SyreLio.ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(deviceError);
                return false;
            }
            controllerParams.UpdateParamWithNumber("RP[0]",tmpValue);
            return true;
        }

        public override int GetTimeStep()
        {
            // The sample time comes from the gantry loop entry, matching IdentificationLoop.
            return SyreLio.Tuner.Model.TunerParamsModel.GetSampleTime(SyreLio.Tuner.Model.Loop.Gantry,_targetModel);
        }
        #endregion 
    }
}
