/*
 * Holds the settings of a motion tool model and copies edited values from a MotionParametersModel
 * back onto its own properties. UpdateParamsFromParametersModel walks the motion and homing
 * property lists and writes each item, by reflection, to the property with the same name. Array
 * items are written element by element into a ValuesCollection. RemoveTool clears the selected
 * target and raises RemovedEvent for listeners.
 */
using System;
using System.Collections.Generic;

using Common.Logging;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using LabelAttribute = Spring.Validation.LabelAttribute;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    public class AxisMotionBaseToolModel : ToolModel
    {
        #region Members

        private static readonly ILog log = LogManager.GetLogger(typeof(AxisMotionBaseToolModel));

        private bool _isLowSpeed = false;
        private MotionParametersModel _parametersModel = new MotionParametersModel();
        private bool _isRemoveEnable = true;
        private string _errorsOnUpdate = String.Empty;
        #endregion

        #region Properties

        public bool IsLowSpeed
        {
            get { return _isLowSpeed; }
            set { _isLowSpeed = value; }
        }

        public MotionParametersModel ParametersModel
        {
            get { return _parametersModel; }
            set { _parametersModel = value; }
        }

        public bool IsRemoveEnable
        {
            get { return _isRemoveEnable; }
            // Raises the change notification only when the value really changes, so setting the
            // same value twice stays silent.
            set { if (_isRemoveEnable != value)
                {
                    _isRemoveEnable = value;
                    NotifyPropertyChanged("IsRemoveEnable");

                }
            }
        }

        public string ErrorsOnUpdate
        {
            get { return _errorsOnUpdate; }
            set { _errorsOnUpdate = value; }
        }

        #endregion
        #region Constructors

        public AxisMotionBaseToolModel()
        {
           
        }

        #endregion Constructors

        #region Events

        public event EventHandler RemovedEvent;

        #endregion Events

        #region Methods
        public virtual void RemoveTool()
        {
            // The target is cleared before the event fires, so handlers already see SelectedTarget
            // as null; the event is raised with null event args.
            SelectedTarget = null;
            if (RemovedEvent != null)
                RemovedEvent(this, null);
        }

        public bool IsParametersDialogOpen;
        /// <summary>
        /// True only while UpdateParamsFromParametersModel is copying values; it is protected so
        /// derived classes can check it.
        /// </summary>
        protected bool _onUpdateParameters = false;

        /// <summary>
        /// Each flag turns one pass on or off. The method resets err and ErrorsOnUpdate to empty
        /// and returns true once the chosen passes finish.
        /// </summary>
        public virtual bool UpdateParamsFromParametersModel(out string err, bool isUpdateMotionParams = true,
            bool isUpdateHomingParams = true)
        {
            ErrorsOnUpdate = string.Empty;
            _onUpdateParameters = true;
            err = String.Empty;
            if (isUpdateMotionParams)
            {
                foreach (var itemToUpdate in ParametersModel.MotionPropertiesList)
                {
                    //For array properties
                    if (itemToUpdate is ArrayPropItem<double>)
                    {
                        List<double> valuesFromModel = (itemToUpdate as ArrayPropItem<double>).LValue;
                        ValuesCollection valuesCollection =
                            GetType().GetProperty(itemToUpdate.Name).GetValue(this, null) as ValuesCollection;
                        // Elements are written by position from index 0: LValue [1.5, 2.0] sets
                        // valuesCollection[0].Value to 1.5 and valuesCollection[1].Value to 2.0.
                        // Nothing is written if either list is null.
                        int ind = 0;
                        if (valuesFromModel != null && valuesCollection != null)
                            foreach (var value in valuesFromModel)
                            {
                                double d = value;
                                valuesCollection[ind++].Value = d;
                            }
                    }
                    else
                    {
                        // Non-array items are matched to this object's property by Name, and
                        // read-only properties are skipped rather than set.
                        if (GetType().GetProperty(itemToUpdate.Name).CanWrite)
                        {
                            GetType().GetProperty(itemToUpdate.Name).SetValue(this, itemToUpdate.GetValue(), null);
                        }
                    }
                }
            }
            if (isUpdateHomingParams)
            {
                // The homing pass has no array branch; every item goes through the same
                // writable-property check.
                foreach (var itemToUpdate in ParametersModel.HomingPropertiesList)
                {
                    if (GetType().GetProperty(itemToUpdate.Name).CanWrite)
                    {
                        GetType().GetProperty(itemToUpdate.Name).SetValue(this, itemToUpdate.GetValue(), null);
                    }
                }
            }
            // Cleared only after both passes, so the flag covers the whole copy.
            _onUpdateParameters = false;
            return true;
        }

        #endregion Methods
    }
}
