/*
 * Applies the operation mode chosen in the tool model to the selected single axis, and sends it to
 * the drive only when it differs from the mode cached on the target. It accepts either a commands
 * model or a status model and reads the wanted mode from whichever type the model is. Calls are
 * serialized by locking on the selected target object. The cached mode is written in the finally
 * block and depends on the drive's return code.
 */
using System;
using System.Windows.Threading;
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action.GMAS
{
    public class AxisSetModeAction : IActionBaseExt<GmasAxisMotionBaseToolModel>
    {
        private GmasAxisMotionBaseToolModel _toolModel;
        #region IActionBaseExt<GmasAxisMotionBaseToolModel> Members

        public void Execute(GmasAxisMotionBaseToolModel param)
        {
            _toolModel = param;
            if (_toolModel.SelectedTarget == null)
            {
                throw new NoTargetSelectedException();
            }
            if (!_toolModel.SelectedTarget.Connected)
            {
                throw new TargetIsOfflineException();
            }
            // The lock covers the compare, the SetOpMode call and the cache update, so callers
            // that share a target object run those steps one at a time.
            lock (_toolModel.SelectedTarget)
            {
                // A direct cast, so a selected target of any other type throws
                // InvalidCastException here, inside the lock.
                var target = (GMASNetworkTargetModel)_toolModel.SelectedTarget;
                // Stays 0 when no SetOpMode call is made, because the mode already matches, the
                // name equals the None resource or there is no axis; that case counts as applied
                // below.
                int lastMmcErrorCode = 0;
                bool modeApplied = false;
                try
                {
                    // Any model that is not a commands model is read as a status model in this
                    // branch and again in the finally block.
                    if (_toolModel is GmasAxisCommandsModel)
                    {
                        if (target != null && !Resource.None.Equals(target.Name) && target.MotionMode != (_toolModel as GmasAxisCommandsModel).MotionMode && target.Axis != null)
                        {
                            lastMmcErrorCode = (target.Axis as MMCSingleAxis).SetOpMode((_toolModel as GmasAxisCommandsModel).MotionMode);
                        }
                    }
                    else
                    {
                        if (target != null && !Resource.None.Equals(target.Name) && target.MotionMode != (_toolModel as GmasAxisStatusModel).MotionMode && target.Axis != null)
                        {
                            lastMmcErrorCode = (target.Axis as MMCSingleAxis).SetOpMode((_toolModel as GmasAxisStatusModel).MotionMode);
                        }
                    }
                    // Only a return of zero from SetOpMode sets modeApplied; any nonzero code
                    // leaves it false.
                    modeApplied = lastMmcErrorCode == 0;
                    if (target != null && target.Axis != null)
                    {
                        var logger = LogManager.GetLogger(typeof (GmasAxisCommandsModel));
                        logger.Debug(((MMCAxis) target.Axis).ConnectionHandle.GetLastCommandLog());
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // The cached mode is overwritten only if SetOpMode did not fail or throw, so it
                    // reflects the drive.
                    if (modeApplied && _toolModel is GmasAxisCommandsModel)
                    {
                        target.MotionMode = (_toolModel as GmasAxisCommandsModel).MotionMode;
                    }
                    else if (modeApplied)
                    {
                        target.MotionMode = (_toolModel as GmasAxisStatusModel).MotionMode;
                    }
                }
            }
        }

        /// <summary>
        /// The parameterless overload is empty; setting a mode needs a tool model.
        /// </summary>
        public void Execute()
        {
        }

        #endregion
    }
}
