/*
 * Makes the selected axis's current position read as zero by one of two routes, chosen by the
 * target's connection type. Over TCP, it writes an axis parameter through the communication object
 * unless the personality for the target's version marks SET_POS read-only. Otherwise, it switches
 * the axis into homing mode and waits for that mode, then sets fixed homing parameters, starts a
 * DS402 homing run and polls the status word for completion. The two private wait helpers each
 * busy-poll the drive for up to one second. A finally block clears the wait cursor and may switch
 * the axis back to the operation mode held in the model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using MC_BUFFERED_MODE_ENUM = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;

namespace SyreLio.Tools.Action.GMAS
{
    public class AxisZeroPositionAction : IActionBaseExt<GmasAxisMotionBaseToolModel>
    {
        #region IActionBaseExt<GmasAxisMotionBaseToolModel> Members

        /// <summary>
        /// Set from the parameter at the start of each Execute call and read only within that call.
        /// </summary>
        private GmasAxisMotionBaseToolModel _toolModel;

        public void Execute(GmasAxisMotionBaseToolModel param)
        {
            var log = LogManager.GetLogger(typeof(GmasAxisMotionBaseToolModel));
            _toolModel = param;
            if (_toolModel.SelectedTarget == null || (_toolModel.SelectedTarget as GMASNetworkTargetModel).Axis == null)
            {
                throw new NoTargetSelectedException();
            }
            if (!_toolModel.SelectedTarget.Connected)
            {
                throw new TargetIsOfflineException();
            }
            // The wait cursor stays for the whole operation and is cleared in the finally block on
            // both success and failure.
            Mouse.OverrideCursor = Cursors.Wait;
            var target = (GMASNetworkTargetModel)_toolModel.SelectedTarget;
            // Taken from the model before any mode change, so the finally block can switch back to
            // it after homing.
            OPM402 initialOpMode;
            if (_toolModel is GmasAxisCommandsModel)
            {
                initialOpMode = (_toolModel as GmasAxisCommandsModel).MotionMode;
            }
            else
            {
                initialOpMode = (_toolModel as GmasAxisStatusModel).MotionMode;
            }
            // Starts true, so a model already in homing mode still homes. It turns false if the
            // axis does not reach homing mode within one second, which skips both homing and the
            // restore.
            bool tryRestorePreviousControlMode = true;
            try
            {
                // A target named with the None resource skips all work, and only the finally block
                // runs.
                if (target != null && !Resource.None.Equals(target.Name))
                {

                    if (target.Parameters.Nnc == NNC.TCP)
                    {
                        // Without a known version no personality can be looked up, so the
                        // parameter write is skipped.
                        if (_toolModel.GmasTarget != null && _toolModel.GmasTarget.Version != Resource.UnknownVersion)
                        {
                            MaestroPersonality personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.AccuNetDrive, _toolModel.GmasTarget.Version) as MaestroPersonality;
                            if (!personality.ParametersDictionary["SET_POS"].IsReadOnlyParameter)
                            {
                                var accuNet = _toolModel.GmasTarget.Communication as GMASCommunicationTCP;
                                // Sends axis parameter 10 with two zero arguments and addresses
                                // this target by its ID, axis reference and axis name.
                                accuNet.SetParameter_(
                                 new ScriptParameterModel { IsAxisParameter = true, ParameterNumber = 10u },
                                 0, 0, new ScriptTargetModel() { ID = target.ID, AxisRef = (int)target.Axis.AxisReference, Name = target.Axis.AxisName });
                                log.Debug(accuNet.ConnectionHandle.GetLastCommandLog());
                            }
                        }
                    }
                    else
                    {
                        // The two branches differ only in the model type the current mode is read
                        // from; the check uses the model's mode, not a value read back from the
                        // drive.
                        if (_toolModel is GmasAxisCommandsModel && (_toolModel as GmasAxisCommandsModel).MotionMode != OPM402.OPM402_HOMING)
                        {
                            target.Axis.SetOpMode(OPM402.OPM402_HOMING);
                            log.Debug(target.Axis.ConnectionHandle.GetLastCommandLog());
                            tryRestorePreviousControlMode = WaitOpMode(target);
                        }
                        else if (_toolModel is GmasAxisStatusModel && (_toolModel as GmasAxisStatusModel).MotionMode != OPM402.OPM402_HOMING)
                        {
                            target.Axis.SetOpMode(OPM402.OPM402_HOMING);
                            log.Debug(target.Axis.ConnectionHandle.GetLastCommandLog());
                            tryRestorePreviousControlMode = WaitOpMode(target);
                        }

                        if (tryRestorePreviousControlMode)
                        {
                            // These fixed homing settings are written on every call before the
                            // homing request.
                            target.Axis.HomePosition = 0;
                            target.Axis.HomeAcceleration = 100000;
                            target.Axis.HomeVelocity = 1000;
                            target.Axis.HomeDistanceLimit = 1000;
                            target.Axis.HomeTorqueLimit = 1000;

                            target.Axis.HomeBufferedMode = MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE;
                            target.Axis.HomeTimeLimit = 1000;

                            /* Request Homing with method 35: Set current position as zero */
                            target.Axis.HomingMethod = 35;
                            target.Axis.HomeDS402();
                            log.Debug(target.Axis.ConnectionHandle.GetLastCommandLog());

                            // True once the status bit that WaitState tests is set within one
                            // second.
                            bool stateSet = WaitState(target);

                            // A timed-out state wait throws with the message "time out"; the
                            // finally block still runs and may restore the mode before the
                            // exception reaches the caller.
                            if (tryRestorePreviousControlMode && !stateSet)
                            {
                                throw new Exception("time out");
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Mouse.OverrideCursor = null;
                // The restore needs the axis to report homing mode again within one second and is
                // skipped when the model's starting mode was homing. For example, with a starting
                // mode other than homing and a successful switch, WaitOpMode returns true and
                // SetOpMode receives the starting mode.
                if (tryRestorePreviousControlMode && WaitOpMode(target) && initialOpMode != OPM402.OPM402_HOMING)
                {
                    // Any error from the restore is discarded, so it cannot replace an exception
                    // already leaving the try block.
                    try
                    {
                        target.Axis.SetOpMode(initialOpMode);
                        log.Debug(target.Axis.ConnectionHandle.GetLastCommandLog());
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Busy-polls GetOpMode without sleeping and returns true as soon as the axis reports
        /// homing mode, or false after one second of wall-clock time.
        /// </summary>
        private bool WaitOpMode(GMASNetworkTargetModel target)
        {
            DateTime timeToBreak = DateTime.Now.AddSeconds(1);
            while (timeToBreak > DateTime.Now)
            {
                if (target.Axis.GetOpMode() == OPM402.OPM402_HOMING)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Busy-polls ReadStatus for up to one second and returns true once bit 7 (mask 128) is
        /// set. For example, a status word of 0x0237 has it clear, while 0x02B7 has it set.
        /// </summary>
        private bool WaitState(GMASNetworkTargetModel target)
        {
            DateTime timeToBreak = DateTime.Now.AddSeconds(1);
            while (timeToBreak > DateTime.Now)
            {
                uint statusWord = target.Axis.ReadStatus();
                if ((statusWord & 128u) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The parameterless overload is empty; zeroing needs a tool model.
        /// </summary>
        public void Execute()
        {
        }

        #endregion
    }
}
