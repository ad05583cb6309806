using System;
using System.Linq;
using SyreLio.Tools.Model;
using Common.Logging;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using SyreLio.Main.Model;
namespace SyreLio.GmasConfigurator.ViewModel
{
    /// <summary>
    /// Looks up stored parameter values of the selected target to decide whether an edited value
    /// differs from what the device holds.
    /// </summary>
    public class GmasParametersToolModelBase : ToolModel
    {
        #region Members

        static readonly ILog Log = LogManager.GetLogger(typeof(GmasParametersToolModelBase));
        #endregion
        #region Functions

        #region ParameterHandling

        /// <summary>
        /// The function gets the actual stored value of a parameter in the selected device's parameter container.
        /// </summary>
        /// <param name="fullName">The parameter's full name (for ex "SA0.SA_CTRLSRC")</param>
        /// <param name="val">The output parameter. The actual parameter value.</param>
        /// <returns>False if the parameter was not found in the parameter container. True if the parameter was found and the value was returned</returns>
        public virtual bool GetBestParamValue(string fullName, out object val)
        {
            val = null;
            MaestroTargetModel driveTarget;
            string axesName;
            // A Maestro target reads its own "Global" group; an axis with a parent GMAS reads its
            // own name as the group inside the parent's container.
            if (SelectedTarget.IsMaestro())
            {
                driveTarget = (MaestroTargetModel)SelectedTarget;
                axesName = "Global";
            }
            else if (!String.IsNullOrEmpty(SelectedTarget.ParentGMASName))
            {
                // The cast throws if the named parent target is not a MaestroTargetModel; a
                // missing parent yields null and the method returns false.
                driveTarget = (MaestroTargetModel)MainModel.Instance.Workspace.Targets.GetTarget(SelectedTarget.ParentGMASName);
                axesName = SelectedTarget.Name;
            }
            else 
            {
                // Any other target has no parameter container to consult, so the lookup reports
                // not found.
                Log.Error("SelectedTarget.TargetType =" + SelectedTarget.TargetType);
                return false;
            }
            if (driveTarget == null || driveTarget.ParameterContainer == null)
                return false;
            if (driveTarget.ParameterContainer.Parameters.ContainsKey(axesName))
            {
                GroupTypeAndParametersContainer drive = driveTarget.ParameterContainer.Parameters[axesName];
                if (drive.Parameters.ContainsKey(fullName))
                {
                    if (drive.Parameters[fullName].IsArray)
                    {
                        val = ((UploadedParameterArray)drive.Parameters[fullName]).Values;
                    }
                    else
                    {
                        val = ((UploadedParameterSingle)drive.Parameters[fullName]).Value;
                    }

                    // A null stored value counts as not found, so callers treat the parameter as
                    // changed.
                    if (val != null)
                        return true;
                }
                else if (driveTarget.ParameterContainer.ExtraParameters.ContainsKey(fullName))
                {
                    MaestroParameter mp = driveTarget.ParameterContainer.ExtraParameters[fullName];
                    if (mp == null)
                    {
                        Log.Error("1 No in ParameterContainer-" + fullName);
                        return false;
                    }
                    if (drive.Parameters.ContainsKey(mp.ParameterName))
                    {
                        if (drive.Parameters[mp.ParameterName].IsArray)
                        {
                            val = ((UploadedParameterArray)drive.Parameters[mp.ParameterName]).Values;
                        }
                        else
                        {
                            val = ((UploadedParameterSingle)drive.Parameters[mp.ParameterName]).Value;
                        }
                        if (val != null)
                            return true;
                    }
                    else
                    {
                        Log.Error("2 No in ParameterContainer-" + fullName);
                        return false;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// The function gets the actual stored value of a parameter in the selected device's parameter container.
        /// </summary>
        /// <param name="axesName"> The parameter's Axes Name (for ex "Global, SA0..SA5, MA0 or MS0..MS3")</param>
        /// <param name="fullName">The parameter's full name (for ex "SA0.SA_CTRLSRC")</param>
        /// <param name="val">The output parameter. The actual parameter value.</param>
        /// <returns>False if the parameter was not found in the parameter container. True if the parameter was found and the value was returned</returns>
        public virtual bool GetBestParamValue(string axesName, string fullName, out object val)
        {
            val = null;
            // Unlike the single-name overload, this one tolerates no selected target; the other
            // would throw on a null SelectedTarget.
            if (this.SelectedTarget == null) return false;
            MaestroTargetModel driveTarget;

            if (SelectedTarget.IsMaestro())
            {
                driveTarget = (MaestroTargetModel)SelectedTarget;
            }
            else if (!String.IsNullOrEmpty(SelectedTarget.ParentGMASName))
            {
                driveTarget = (MaestroTargetModel)MainModel.Instance.Workspace.Targets.GetTarget(SelectedTarget.ParentGMASName);
            }
            else
            {
                Log.Error("SelectedTarget.TargetType =" + SelectedTarget.TargetType);
                return false;
            }
            if (driveTarget == null || driveTarget.ParameterContainer == null)
                return false;
            // The caller chooses the group, so no "Global" default and no ExtraParameters alias
            // fallback apply here.
            if (driveTarget.ParameterContainer.Parameters.ContainsKey(axesName))
            {
                GroupTypeAndParametersContainer drive = driveTarget.ParameterContainer.Parameters[axesName];
                if (drive.Parameters.ContainsKey(fullName))
                {
                    if (drive.Parameters[fullName].IsArray)
                    {
                        val = ((UploadedParameterArray)drive.Parameters[fullName]).Values;
                    }
                    else
                    {
                        val = ((UploadedParameterSingle)drive.Parameters[fullName]).Value;
                    }

                    if (val != null)
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// The function checks whether the value differs from the device's stored param's (by param name) value.
        /// </summary>
        /// <param name="paramName"> The param's full name.</param>
        /// <param name="value">The value to update.</param>
        /// <returns>False if the stored value equals the given value, otherwise true</returns>
        public virtual bool SafelyUpdateParamByFullName(string paramName, object value)
        {
            object currentValue;
            // Anything not found, including a null stored value, returns true so the value is
            // treated as a change.
            if (GetBestParamValue(paramName, out currentValue))
                if (currentValue.Equals(value))
                {
                    return false;
                }
            return true;
        }

        /// <summary>
        /// The function checks whether the value differs from the device's axe's stored param's (by axeName and param name) value.
        /// </summary>
        /// <param name="axeName">the axe name</param>
        /// <param name="paramName"> The param's full name.</param>
        /// <param name="value">The value to update.</param>
        /// <returns>False if the stored value equals the given value, otherwise true</returns>
        public virtual bool SafelyUpdateParamByFullName(string axeName, string paramName, object value)
        {
            object currentValue;
            // Same rule as the single-name overload, but the lookup is limited to the given axis
            // group.
            if (GetBestParamValue(axeName, paramName, out currentValue))
                if (currentValue.Equals(value))
                {
                    return false;
                }
            return true;
        }
        #endregion
        #endregion
    }
}
