/*
 * Static helpers for experiment setup: building a target's network name, and checking that a
 * MaestroTargetModel device and each axis's motion parameters are usable. The validators show
 * errors through the error dispatching service themselves, so callers only act on the returned
 * bool. Motion-parameter checks stop at the first bad value. DisplayParameterInvalidError formats
 * the property and target names into the message extension.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ExperimentBaseTool.ViewModel
{
    public static class ExperimentBaseUtils
    {
        /// <summary>
        /// Gets the network Name for target: Combine the ParentGroup + '.' + Kinematic name. If there is no group parent target the network target name will be the target Name.
        /// </summary>
        public static string GetBaseNetWorkTargetName(ExperimentBaseTarget baseTarget)
        {
            // Despite its name, this constant is a format string. Example: ParentGroup G1, an
            // empty KinematicName and target name X give G1.X; with no ParentGroup the result is
            // just X.
            const string DefaultSeparationSymbol = "{0}.{1}";
            string baseTargetNetworkName = string.Empty;
            if (string.IsNullOrEmpty(baseTarget.ParentGroup))
            {
                baseTargetNetworkName = baseTarget.Target.Name;
            }
            else
            {
                // In case KinematicName Empty assume there is one kinematic with same name as the target name.
                string keySource = string.IsNullOrEmpty(baseTarget.KinematicName) ? baseTarget.Target.Name : baseTarget.KinematicName;
                baseTargetNetworkName = string.Format(DefaultSeparationSymbol, baseTarget.ParentGroup, keySource);
            }

            return baseTargetNetworkName;
        }

        /// <summary>
        /// A disconnected device returns false at once with a single message. Otherwise the
        /// fatal-error and operational-mode checks both run, so a device failing both shows two
        /// errors.
        /// </summary>
        public static bool ValidateMaestro(MaestroTargetModel maestro)
        {
            bool isValid = true;

            // Device connected                
            if (!maestro.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Stage, true, "DeviceIsNotConnected", maestro.Name);
                return false;
            }
            else
            {
                // Device is already started in the Operatinal mode
                // Device is not in a fatal error
                if (maestro.IsFatalError)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "FatalError");
                    isValid = false;
                }
                if (!maestro.IsOperationalMode)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "OpMode");
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Validate the MotionParams values for each axis
        /// </summary>
        /// <returns>isValid - true if all axis are valid</returns>
        public static bool ValidateAxesMotionParams(ExperimentSettingsModel experimentSettings)
        {
            // Null settings, a null target list or a null dictionary count as valid. The loop
            // stops at the first target whose parameters fail, so at most one error is shown.
            bool isValid = true;
            if (experimentSettings != null)
            {
                BetterObservableCollection<Target.Model.ITargetModel> baseTargets = experimentSettings.BaseTargets;
                System.Collections.Generic.Dictionary<Target.Model.ITargetModel, AxisMotionParams> axesMotionParamsDic = experimentSettings.AxesMotionParamsDic;
                if(baseTargets != null && axesMotionParamsDic != null)
                { 
                    for (int i = 0; isValid && i < baseTargets.Count; i++)
                    {
                        TargetModel target = baseTargets[i] as TargetModel;
                        // Targets without an entry in the dictionary are skipped. Single-axis
                        // targets are passed as drives, so their Jerk is not checked.
                        if (axesMotionParamsDic.ContainsKey(target))
                        { 
                            // For devices, the Jerk is not used
                            if (!ValidateExperimentAxisMotionParams(axesMotionParamsDic[target], target.Name, target is SingleAxisTargetModel))
                            {
                                isValid = false;
                            }
                        }
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Validate the ExperimentAxisMotionParams
        /// </summary>
        /// <param name="isDrive">True if Drisve(no properties Jerk)</param>
        /// <param name="exceptionResourceKey">Error message resources key</param>
        /// <returns>isValid</returns>
        public static bool ValidateExperimentAxisMotionParams(AxisMotionParams axisMotionParams, string targetName, bool isDrive, string exceptionResourceKey = "ParameterIsInavlid")
        {
            // A null parameter set returns false without any message. Each value must be at least
            // 0.0001, checked in the order acceleration, deceleration, velocity, then jerk for
            // non-drives. Only the first failure is reported: acceleration 0.00005 together with
            // zero velocity reports only acceleration.
            if (axisMotionParams != null)
            {
                if (axisMotionParams.Acceleration < 0.0001)
                {
                    DisplayParameterInvalidError(Resources.Acceleration, targetName, exceptionResourceKey);
                    return false;
                }

                if (axisMotionParams.Deceleration < 0.0001)
                {
                    DisplayParameterInvalidError(Resources.Deceleration, targetName, exceptionResourceKey);
                    return false;
                }

                if (axisMotionParams.Velocity < 0.0001)
                {
                    DisplayParameterInvalidError(Resources.Velocity, targetName, exceptionResourceKey);
                    return false;
                }

                if (!isDrive && axisMotionParams.Jerk < 0.0001)
                {
                    DisplayParameterInvalidError(Resources.Jerk, targetName, exceptionResourceKey);
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        public static void DisplayParameterInvalidError(string propertyName, string targetName, string exceptionResourceKey = "ParameterIsInavlid")
        {
            // The resource text receives the property name as argument 0 and the target name as
            // argument 1. The result is passed as the extension of the chosen error key.
            string msgExtension = string.Format(Resources.ParameterInvalidErrorExtension, propertyName, targetName);
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, exceptionResourceKey, msgExtension);
        }
    }
}
