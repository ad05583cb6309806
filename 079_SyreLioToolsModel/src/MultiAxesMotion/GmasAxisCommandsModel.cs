/*
 * Holds the per-axis motion command settings for a GMAS network target and copies values edited in
 * the parameter grid into that target's motion parameter object. UpdateParamsFromParametersModel
 * checks the stop deceleration first. On a connected target that reports the profiler-type
 * feature, it then writes a changed profiler mode to the device through ApplyProfilerTypeToMaestro
 * before any other value is copied. Grid items are matched to MotionParameters properties by name
 * through reflection. MotionMode tracks the current mode, while LastMotionMode keeps the last one
 * that was not blocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Model;
using GMAS_MotionMode = DraleLix.GMAS.MMCLibDotNET.OPM402;
using SyreLio.Core.Base.Strings;
using Common.Logging;
using SyreLio.Tools.Model.MultiAxesMotion;



namespace SyreLio.Tools.Model.MultiAxesMotion
{
    public class GmasAxisCommandsModel : GmasAxisMotionBaseToolModel, IHelpService
    {
        /// <summary>
        /// Null whenever SelectedTarget is not a GMASNetworkTargetModel, including when nothing is
        /// selected. UpdateParamsFromParametersModel dereferences it directly, so a target of that
        /// type must be selected before calling it.
        /// </summary>
        public GmasChildMotionModel MotionParameters
        {
            get
            {
                if (SelectedTarget is GMASNetworkTargetModel)
                {
                    return (SelectedTarget as GMASNetworkTargetModel).MotionParameters;
                }

                return null;
            }
        }

        public GmasAxisCommandsModel()
        {
            
        }

        #region Const

        /// <summary>
        /// String keys for parameter items. When a grid item carries one of these names,
        /// UpdateParamsFromParametersModel copies it to the MotionParameters property of the same
        /// name. The string value is what must match, for example Speed for PARAM_VELOCITY, not the
        /// constant's name.
        /// </summary>
        public const string PARAM_ABSOLUTE_POSITION_1 = "AbsolutePosition1";
        public const string PARAM_ABSOLUTE_POSITION_2 = "AbsolutePosition2";
        public const string PARAM_RELATIVE_POSITION = "RelativePosition";
        public const string PARAM_VELOCITY = "Speed";
        public const string PARAM_ACCELERATION = "Acceleration";
        public const string PARAM_DECELERATION = "Deceleration";
        public const string PARAM_STOP_DECELERATION = "StopDeceleration";
        public const string PARAM_JERK = "Jerk";
        public const string PARAM_DWELL_TIME = "DwellTime";
        public const string PARAM_DIRECTION = "Direction";
        public const string PARAM_BUFFERED_MODE = "BufferedMode";
        public const string PARAM_POFILER_MODE = "ProfilerMode";

        public const string PARAM_HOME_POSITION = "HomePosition";
        public const string PARAM_SET_POSITION = "SetPosition";
        public const string PARAM_HOMING_MODE = "HomingMode";
        public const string PARAM_SWITCH_MODE = "SwitchMode";
        public const string PARAM_DISTANCE_LIMIT = "DistanceLimit";
        public const string PARAM_TORQUE_LIMIT = "TorqueLimit";
        public const string PARAM_TIME_LIMIT = "TimeLimit";

        public const string PARAM_HOMING_METHOD = "HomingMethod";
        public const string PARAM_VELOCITY_HIGH = "VelocityHigh";
        public const string PARAM_VELOCITY_LOW = "VelocityLow";
        public const string PARAM_HOME_BUFFERED_MODE = "HomeBufferedMode";
        public const string PARAM_HOME_ACCELERATION = "HomeAcceleration";
        public const string PARAM_HOME_VELOCITY = "HomeVelocity";

        public const string PARAM_TORQUE_COMMAND1 = "TorqueCommand1";
        public const string PARAM_TORQUE_COMMAND2 = "TorqueCommand2";
        public const string PARAM_TORQUE_COMMAND3 = "TorqueCommand3";
        public const string PARAM_TORQUE_VELOCITY = "TorqueVelocity";
        public const string PARAM_TORQUE_ACCELERATION = "TorqueAcceleration";
        #endregion const

        private static readonly ILog log = LogManager.GetLogger(typeof(GmasAxisCommandsModel));

        GMAS_MotionMode _motionMode;

        /// <summary>
        /// Starts at 1 and is stored as given, with no range check.
        /// </summary>
        int absPositionNumber = 1;
        public int AbsPositionNumber
        {
            get
            {
                return absPositionNumber;
            }
            set
            {
                absPositionNumber = value;
            }
        }

        int torqueCommandNumber = 1;
        public int TorqueCommandNumber
        {
            get
            {
                return torqueCommandNumber;
            }

            set
            {
                torqueCommandNumber = value;
            }
        }
        /// <summary>
        /// Setting Blocked changes only MotionMode, so LastMotionMode keeps the previous
        /// non-blocked mode. For example, Velocity followed by Blocked leaves MotionMode at Blocked
        /// and LastMotionMode at Velocity.
        /// </summary>
        public GMAS_MotionMode MotionMode
        {
            get { return _motionMode; } 
            set
            {
                _motionMode = value;
                if (_motionMode != GMAS_MotionMode.OPM402_MOTION_MODE_BLOCKED)
                {
                    LastMotionMode = _motionMode;
                }
            }
        }
        /// <summary>
        /// Last valid motion mode
        /// </summary>
        public GMAS_MotionMode LastMotionMode { get; set; }

        public bool IsInGSM { get; set; }
        
        public bool IsVersionSupportHomeExParams { get; set; }

        /// <summary>
        /// Returns false with err set only when the stop deceleration is invalid. A failed profiler
        /// write also returns false, but err stays empty because that error is shown as a message
        /// instead. Motion items are copied only when isUpdateMotionParams is true, and homing
        /// items only when isUpdateHomingParams is true.
        /// </summary>
        public override bool UpdateParamsFromParametersModel(out String err, bool isUpdateMotionParams = true, bool isUpdateHomingParams = true)
        {
            err = string.Empty;
            if (isUpdateMotionParams)
            {
                if ( !IsValidStopDeceleration())
                {
                    err = Properties.Resources.StopDecelerationZeroError;
                    return false;
                }

                if (GmasTarget.Connected)
                {
                    // The profiler write runs before the copy loop, so a rejected profiler mode
                    // ends the update before any other value reaches MotionParameters.
                    Boolean isUse = GmasTarget.IsContainsFeature(  NotationConventions.MaestroFeatureVersion_PROFILER_TYPE );
                    if (isUse)
                    {
                        // profiler type 
                        IPropItem pProfilerType = ParametersModel.MotionPropertiesList.FirstOrDefault(p => p.Name == SyreLio.Tools.Model.MultiAxesMotion.GmasAxisCommandsModel.PARAM_POFILER_MODE);
                        if (pProfilerType != null)
                        {
                            PROFILER_TYPE profilerType = (PROFILER_TYPE)pProfilerType.GetValue();
                            // Only a changed profiler mode is sent. On failure the grid item is
                            // reset to the mode MotionParameters still holds, so the grid and the
                            // model agree again.
                            if (MotionParameters.ProfilerMode != profilerType)
                            {
                                if (!ApplyProfilerTypeToMaestro(profilerType, true, out err))
                                {
                                    pProfilerType.SetValue(MotionParameters.ProfilerMode);
                                    return false;
                                }
                            }
                        }
                    }
                }

                foreach (IPropItem item in ParametersModel.MotionPropertiesList)
                {
                    // Array items are written element by element into the existing
                    // ValuesCollection rather than replacing it. Element i of the list goes to
                    // entry i, so a list [10, 20] sets entries 0 and 1.
                    if (item is ArrayPropItem<double>)
                    {
                        List<double> currentValue = (item as ArrayPropItem<double>).LValue;
                        ValuesCollection motionModelValue = MotionParameters.GetType().GetProperty(item.Name).GetValue(MotionParameters, null) as ValuesCollection;
                        int valuesCollectionItemIndex = 0;
                        if (currentValue != null && motionModelValue != null)
                        {
                            foreach (var anyValue in currentValue)
                            {
                                //Convert to double to build only for .net 4.5.1 
                                double newValue = (double)anyValue;

                                motionModelValue[valuesCollectionItemIndex++].Value = newValue;
                            }
                        }
                    }
                    else
                    {
                        // Properties without a setter are skipped without error, so a grid item
                        // bound to a getter-only property has no effect.
                        if (MotionParameters.GetType().GetProperty(item.Name).CanWrite)
                        {
                            MotionParameters.GetType().GetProperty(item.Name).SetValue(MotionParameters, item.GetValue(), null);
                        }
                    }
                }
            }

            if (isUpdateHomingParams)
            {
                // Homing items are copied without the stop deceleration check or the profiler
                // write.
                foreach (IPropItem item in ParametersModel.HomingPropertiesList)
                {
                    if (MotionParameters.GetType().GetProperty(item.Name).CanWrite)
                    {
                        MotionParameters.GetType().GetProperty(item.Name).SetValue(MotionParameters, item.GetValue(), null);

                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sends the profiler type to the selected axis as an integer through the TCP communication
        /// object and returns true if no exception is raised. For an MMCException that
        /// CreateMaestroError turns into a device error, the message is either shown (showError) or
        /// returned in error_text. Any other exception is only logged. Every failure path returns
        /// false.
        /// </summary>
        internal bool ApplyProfilerTypeToMaestro(PROFILER_TYPE profilerType, Boolean showError, out string error_text)
        {
            error_text = "";
            try
            {
                ((GmasTarget.Communication as SyreLio.Communication.GMAS.GMASCommunicationTCP)).SetBoolParameterBase
                (
                    (SelectedTarget as SyreLio.Target.Model.TargetDevices.GMASNetworkTargetModel).MmcAxis as DraleLix.GMAS.MMCLibDotNET.MMCSingleAxis,
                    (int)profilerType,
                    230u,
                    -1
                );

                return true;
            }

            catch (DraleLix.GMAS.MMCLibDotNET.MMCException mmcEx)
            {
                log.Error(mmcEx.ToString());

                SyreLio.ErrorProcessing.DeviceErrorMessage error;
                bool isMaestroError = SyreLio.Target.Model.ErrorHandling.DeviceErrorProcessor.Instance.CreateMaestroError(mmcEx, GmasTarget.Version, out error);
                if (isMaestroError)
                {
                    if (showError)
                    {
                        SyreLio.ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(error);
                    }
                    else
                    {
                        // Removes CR-LF pairs first and then lone LF, so every line break is
                        // dropped and the details come back as a single line.
                        error_text = error.Details.Replace("\r\n", "").Replace("\n", "");
                    }
                }
                return false;
            }
            catch (Exception exception)
            {
                log.Error(exception.ToString());
            }
            return false;
        }

        #region IHelpService Members

        /// <summary>
        /// This explicit interface member is reached only through an IHelpService reference and
        /// always returns the same key.
        /// </summary>
        string IHelpService.HelpKey
        {
            get 
            {
                return "GmasMotionProfiler";
            }
        }

        #endregion

    }
}
