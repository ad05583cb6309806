/*
 * Holds the inputs for a multi-axis group motion command (two position vectors, a distance vector,
 * fixed execute flags and a validity flag) and fills them from a property-grid parameters model.
 * UpdateParamsFromParametersModel is the entry point: it checks the stop deceleration, may push a
 * changed profiler mode to a connected controller that reports the feature, then walks the motion
 * and homing property lists. Reflection routes each grid item by name to this model or to
 * MotionParameters. MotionParameters comes from the selected target, so the update relies on a
 * group target being selected.
 */
using System;
using System.Linq;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System.Reflection;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.Base.Strings;
using SyreLio.Communication.GMAS;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.InternalArgs;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.ErrorHandling;
using Common.Logging;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    /// <summary>
    /// Model for MMC_GroupCommands
    /// </summary>
    public class GmasGroupCommandsToolModel : GmasAxisMotionBaseToolModel
    {
        /// <summary>
        /// Records the exceptions caught while writing the profiler mode to the controller.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(GmasGroupCommandsToolModel));

        /// <summary>
        /// The position and distance names are passed to NotifyPropertyChanged, so each must match
        /// its property name exactly for bound views to refresh.
        /// </summary>
        public const string PARAM_POSITION_1 = "Position1";
        public const string PARAM_POSITION_2 = "Position2";
        public const string PARAM_VELOCITY = "Speed";
        public const string PARAM_ACCELERATION = "Acceleration";
        public const string PARAM_DECELERATION = "Deceleration";
        public const string PARAM_JERK = "Jerk";
        public const string PARAM_COORD_SYSTEM = "CoordSystem";
        public const string PARAM_BUFFERED_MODE = "BufferedMode";
        public const string PARAM_TRANSITION_MODE = "TransitionMode";
        public const string PARAM_SUPERIMPOSED = "Superimposed";
        public const string PARAM_EXECUTE = "Execute";
        public const string PARAM_DISTANCE = "Distance";
        
        public GmasChildMotionModel MotionParameters
        {
            get
            {
                // Any other target type, or a null SelectedTarget, yields null, since the type
                // test fails for null.
                if (SelectedTarget is GMASGroupTargetModel)
                    return (SelectedTarget as GMASGroupTargetModel).MotionParameters;
                else return null;
            }
        }

        #region Parameters

        /// <summary>
        /// Only replacing the whole collection raises a notification; per-element writes in
        /// UpdateParamsFromParametersModel go through the getter and raise none from this class.
        /// </summary>
        private ValuesCollection _position1 = new ValuesCollection();
        public ValuesCollection Position1
        {
            get { return _position1; }
            set
            {
                _position1 = value;
                NotifyPropertyChanged(PARAM_POSITION_1);
            }
        }

        private ValuesCollection _position2 = new ValuesCollection();
        public ValuesCollection Position2
        {
            get { return _position2; }
            set
            {
                _position2 = value;
                NotifyPropertyChanged(PARAM_POSITION_2);
            }
        }

        /// <summary>
        /// Get-only with constant values, so the reflection copy finds CanWrite false and never
        /// overwrites them from the grid.
        /// </summary>
        public byte Superimposed { get { return 0; } }
        public byte Execute { get { return 1; } }

        private ValuesCollection _distance = new ValuesCollection();
        public ValuesCollection Distance
        {
            get { return _distance; }
            set
            {
                _distance = value;
                NotifyPropertyChanged(PARAM_DISTANCE);
            }
        }

        private bool _PTPRelPosIsValid = true;
        public bool PTPRelPosIsValid
        {
            get { return _PTPRelPosIsValid; }
            set
            {
                // Notifies only on a real change, so repeating the same value raises no event.
                if (_PTPRelPosIsValid != value)
                {
                    _PTPRelPosIsValid = value;
                    NotifyPropertyChanged("PTPRelPosIsValid");
                }
            }
        }

        public bool IsInGSM
        {
            get;
            set;
        }

        #endregion
        #region Constructors

        /// <summary>
        /// GmasGroupCommandsToolModel Constructor
        /// </summary>
        public GmasGroupCommandsToolModel() : base()
        { }
        #endregion

        #region Functionality Methods
        /// <summary>
        /// Update tool properties with the Parameters Model data
        /// </summary>
        public override bool UpdateParamsFromParametersModel(out string err, bool isUpdateMotionParams = true, bool isUpdateHomingParams = true)
        {
            err = string.Empty;
            // Update Motion Parameters
            if (isUpdateMotionParams)
            {
                // Checked before anything is copied, so a failure leaves both this model and
                // MotionParameters unchanged.
                if (!IsValidStopDeceleration())
                {
                    err = Properties.Resources.StopDecelerationZeroError;
                    return false;
                }

                if (GmasTarget.Connected)
                {
                    // The profiler mode is written only when the controller reports this feature;
                    // otherwise the grid value is copied like any other item below.
                    bool isrelease5 = GmasTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PROFILER_TYPE);

                    if (isrelease5)
                    {
                        IPropItem propItem = ParametersModel.MotionPropertiesList.FirstOrDefault(p => p.Name == "ProfilerMode");
                        if (propItem != null)
                        {
                            PROFILER_TYPE profilerType = (PROFILER_TYPE)propItem.GetValue();
                            // Writes to the controller only when the grid value differs from the
                            // current mode, so unchanged updates cause no device traffic.
                            if (MotionParameters.ProfilerMode != profilerType)
                            {
                                if (!ApplyProfilerTypeToMaestro(profilerType))
                                {
                                    // Reverts the grid item to the mode still in effect and stops
                                    // before any other value is copied; err stays empty in this
                                    // case.
                                    propItem.SetValue(MotionParameters.ProfilerMode);
                                    return false;
                                }
                            }
                        }
                    }
                }

                // Each item is routed in order: array items to a collection on this model, else a
                // same-named MotionParameters property, else a same-named property here.
                foreach (IPropItem prop in this.ParametersModel.MotionPropertiesList)
                {
                    if (prop is ArrayPropItem<double>)
                    {
                        var lst = (prop as ArrayPropItem<double>).LValue;
                        // base.GetType() returns the runtime type, so a grid item named
                        // "Position1" resolves to the Position1 collection of this instance.
                        var de = base.GetType().GetProperty(prop.Name).GetValue(this, null) as ValuesCollection; 
                        int index = 0;
                        if (lst != null && de != null)
                        {
                            foreach (var item in lst)
                            {
                                double val = (double)item;
                                // Copies by index: a grid list [10, 20] sets de[0].Value = 10 and
                                // de[1].Value = 20, so the collection needs at least as many
                                // entries as the list.
                                de[index++].Value = val;
                            }
                        }
                    }
                    else if (MotionParameters.GetType().GetProperty(prop.Name) != null)
                    {
                        // Read-only MotionParameters properties are skipped without any error.
                        if (MotionParameters.GetType().GetProperty(prop.Name).CanWrite)
                            MotionParameters.GetType().GetProperty(prop.Name).SetValue(MotionParameters, prop.GetValue(), null);
                    }
                    else if (base.GetType().GetProperty(prop.Name).CanWrite)
                        base.GetType().GetProperty(prop.Name).SetValue(this, prop.GetValue(), null);
                }
            }
                        
            // The stop-deceleration check is repeated so it also guards homing-only updates.
            if (isUpdateHomingParams)
            {
                if (!IsValidStopDeceleration())
                {
                    err = Properties.Resources.StopDecelerationZeroError;
                    return false;
                }
                foreach (IPropItem prop in ParametersModel.HomingPropertiesList)
                {
                    // Every homing item must name a property on MotionParameters, since the lookup
                    // result is used without a null test.
                    if (MotionParameters.GetType().GetProperty(prop.Name).CanWrite)
                        MotionParameters.GetType().GetProperty(prop.Name).SetValue(MotionParameters, prop.GetValue(), null);
                }
            }
            
            return true;
        }

        private bool ApplyProfilerTypeToMaestro(PROFILER_TYPE profilerType)
        {
            try
            {
                GMASGroupTargetModel groupModel = SelectedTarget as GMASGroupTargetModel;
                var comm = (GmasTarget.Communication as GMASCommunicationTCP);
                // A single entry targets this group's axis reference; the enum is cast to its
                // integer and then widened to double because the value field is a double.
                var args = new GroupParametersArgs[]
                {
                    new GroupParametersArgs()
                    {
                        usAxisRef = groupModel.AxisReference,
                        iParameterNumber = 230, //Definition of Profiler Mode
                        iParameterIndex = -1,
                        dbValue = Convert.ToDouble((int)profilerType)
                    }
                };
                // Runs with immediate execution mode, so the new profiler mode is applied at once,
                // not queued behind other commands.
                comm.WriteGroupParametersBase(groupModel.MmcGroup,
                                            args,
                                            MC_EXECUTION_MODE.mcImmediately,
                                            1
                                            );
                return true;
            }
            catch (MMCException ex)
            {
                log.Error(ex.ToString());
                DeviceErrorMessage error = null;
                // Turns the controller exception into a user-facing message using the target
                // version; it is shown only when that conversion succeeds, and false is returned
                // either way.
                bool result = DeviceErrorProcessor.Instance.CreateMaestroError(ex, GmasTarget.Version, out error);
                if (result)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(error);
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any other failure is only logged, with no message to the user.
                log.Error(ex.ToString());
                return false;
            }
        }

        #endregion
    }
}
