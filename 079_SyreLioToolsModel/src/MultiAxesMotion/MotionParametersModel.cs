/*
 * Holds two property-grid item lists, one for motion parameters and one for homing parameters, and
 * keeps items with the same Name in step across them: a value change on an item in one list is
 * copied into every same-named item in the other. Items must enter through AddMotionParameter or
 * AddHomingParameter, which subscribe the sync handlers, and leave through the Clear methods,
 * which unsubscribe them before emptying the list. One homing item can also drive HomingMethodView
 * when it is added with IsRegsiterToEvent set. Helper methods build the selectable homing-method
 * list from enum attributes and resources, and turn a ValuesCollection into a value array or an
 * index-to-name map.
 */
using SyreLio.Core.Base.Enums;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    /// <summary>
    /// Motion parameters model
    /// </summary>
    public class MotionParametersModel : INotifyPropertyChanged

    {
        /// <summary>
        /// Read from resources on every get rather than cached, so it reflects the resource lookup
        /// at the time of binding.
        /// </summary>
        public string MOTION_PAREMETERS_CATEGORY_NAME
        {
            get 
            {
                return Properties.Resources.MotionParametersCategoryName;
            }
        }

        public string HOMING_PAREMETERS_CATEGORY_NAME
        {
            get
            {
                return Properties.Resources.HomingParametersCategoryName;
            }
        }

        /// <summary>
        /// Selected homing method; starts at HomingMethod17 and is overwritten by
        /// prop_PropertyChanged when the registered homing-method item changes.
        /// </summary>
        private HomingMethodEnum _homingMethodView = HomingMethodEnum.HomingMethod17;

        public HomingMethodEnum HomingMethodView
        {
            get { return _homingMethodView; }
            set
            {
                if (_homingMethodView != value)
                {
                    _homingMethodView = value;
                    NotifyPropertyChanged("HomingMethodView");
                }
            }
        }

        /// <summary>
        /// Replacing this collection through the setter leaves handlers on the old items
        /// subscribed, so call ClearMotionParameters before swapping it.
        /// </summary>
        private ObservableCollection<IPropItem> _motionPropertiesList = new ObservableCollection<IPropItem>();

        public ObservableCollection<IPropItem> MotionPropertiesList
        {
            get { return _motionPropertiesList; }
            set
            {
                if (_motionPropertiesList != value)
                {
                    _motionPropertiesList = value;
                    NotifyPropertyChanged("MotionPropertiesList");
                }
            }
        }

        private bool _isMotionVisible = true;

        public bool IsMotionVisible
        {
            get { return _isMotionVisible; }
            set
            {
                if (_isMotionVisible != value)
                {
                    _isMotionVisible = value;
                    NotifyPropertyChanged("IsMotionVisible");
                }
            }
        }

        private ObservableCollection<IPropItem> _homingPropertiesList = new ObservableCollection<IPropItem>();

        public ObservableCollection<IPropItem> HomingPropertiesList
        {
            get { return _homingPropertiesList; }
            set
            {
                if (_homingPropertiesList != value)
                {
                    _homingPropertiesList = value;
                    NotifyPropertyChanged("HomingPropertiesList");
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises PropertyChanged on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        private bool _isHomingVisible = true;

        public bool IsHomingVisible
        {
            get
            {
                return _isHomingVisible;
            }
            set
            {
                _isHomingVisible = value;
                NotifyPropertyChanged("IsHomingVisible");
            }
        }

        bool _isHomingSelectedFirst = false;

        public bool IsHomingSelectedFirst
        {
            get { return _isHomingSelectedFirst; }
            set
            {
                if (_isHomingSelectedFirst != value)
                {
                    _isHomingSelectedFirst = value;
                    NotifyPropertyChanged("IsHomingSelectedFirst");
                }
            }
        }

        bool _isNotGroup = true;

        public bool IsNotGroup
        {
            get { return _isNotGroup; }
            set
            {
                if (_isNotGroup != value)
                {
                    _isNotGroup = value;
                    NotifyPropertyChanged("IsNotGroup");
                }
            }
        }

        /// <summary>
        /// Handlers are removed before Clear so that items dropped from the list stop pushing their
        /// values into the homing list.
        /// </summary>
        public void ClearMotionParameters()
        {
            foreach (IPropItem prop in MotionPropertiesList)
            {
                prop.PropertyChanged -= UpdateMotionProps;
            }

            MotionPropertiesList.Clear();
        }

        public void ClearHomingParameters()
        {
            foreach (IPropItem prop in HomingPropertiesList)
            {
                // Removing a delegate that was never added is a no-op, so this is harmless for
                // items added without IsRegsiterToEvent.
                prop.PropertyChanged -= prop_PropertyChanged;
                prop.PropertyChanged -= UpdateHomingProps;
            }

            HomingPropertiesList.Clear();
        }
        public void AddMotionParameter(IPropItem prop)
        {
            MotionPropertiesList.Add(prop);
            // Subscribed after adding, so from now on any change to this item is mirrored into
            // same-named homing items.
            prop.PropertyChanged += UpdateMotionProps;
        }

        /// <summary>
        /// Pass true only for the item whose value selects the homing method; its
        /// prop_PropertyChanged is attached before UpdateHomingProps, so that handler runs first on
        /// each change.
        /// </summary>
        public void AddHomingParameter(IPropItem prop, bool IsRegsiterToEvent =false)
        {
            HomingPropertiesList.Add(prop);
            if(IsRegsiterToEvent)
            {
                prop.PropertyChanged += prop_PropertyChanged;
            }            
            prop.PropertyChanged += UpdateHomingProps;
        }

        void RegisterToHomingMethodChanged(IPropItem prop)
        {
            prop.PropertyChanged += prop_PropertyChanged;
        }

        bool _isChanged;
        /// <summary>
        /// _isChanged blocks re-entry: item.OnPropertyChanged("Description") raises PropertyChanged
        /// on the same item, which would call this handler again. Only a
        /// PropItem&lt;ListItemModel&gt; sender is acted on; its selected ListItemModel's Value is
        /// cast to HomingMethodEnum.
        /// </summary>
        void prop_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(_isChanged)
            {
                return;
            }

            _isChanged = true;
            PropItem<ListItemModel> item = sender as PropItem<ListItemModel>;
            if (item != null)
            {
                HomingMethodView = (HomingMethodEnum)item.Value.Value;
                item.Description = Properties.Resources.PARAM_PROFILE_GMAS_HOMING_METHOD_DESCRIPTION;
                item.OnPropertyChanged("Description");
            }
            _isChanged = false;
        }

        /// <summary>
        /// Shared by both Update handlers so that a value copied into the other list does not
        /// bounce back. For example, motion item "X" changes; homing items named "X" get the value;
        /// if SetValue raises their PropertyChanged, UpdateHomingProps sees _isUpdate set and
        /// returns.
        /// </summary>
        bool _isUpdate;

        void UpdateMotionProps(object sender, PropertyChangedEventArgs e)
        {
            if (_isUpdate)
            {
                return;
            }

            _isUpdate = true;

            IPropItem changedItem = sender as IPropItem;
            if (changedItem == null)
            {
                return;
            }

            // Every homing item with a matching Name is updated, not just the first one found.
            foreach (IPropItem item in HomingPropertiesList)
            {
                if (item.Name == changedItem.Name)
                {
                    item.SetValue(changedItem.GetValue());
                }
            }

            _isUpdate = false;
        }

        void UpdateHomingProps(object sender, PropertyChangedEventArgs e)
        {
            if (_isUpdate)
            {
                return;
            }

            _isUpdate = true;

            IPropItem changedItem = sender as IPropItem;
            if (changedItem == null)
            {
                return;
            }

            // Mirror of the loop in UpdateMotionProps, copying from the changed homing item into
            // each matching motion item.
            foreach (IPropItem item in MotionPropertiesList)
            {
                if (item.Name == changedItem.Name)
                {
                    item.SetValue(changedItem.GetValue());
                }
            }

            _isUpdate = false;
        }

        public string GetHomingDescription(string _method)
        {
            // The resource key is the method name plus "ToolTip"; the result is null when no such
            // resource exists or it is not a string.
            return Properties.HomingMethodResources.ResourceManager.GetObject(_method + "ToolTip") as string;
        }

        /// <summary>
        /// Takes all enum values, removes any listed in itemsToExclude, and sorts by numeric value.
        /// A value is kept when it has no EnumItemAttribute or its first one is Browsable. For a
        /// negative value on an AMAT drive, "_AMAT" is appended, so both the tooltip key and the
        /// image file name use the suffixed name. DisplayName, Desc and ToolTipText all receive the
        /// same tooltip string.
        /// </summary>
        public BetterObservableCollection<ListItemModel> GetBrowsableMethods(List<HomingMethodEnum> itemsToExclude = null, bool isAMATDrive = false)
        {
            HomingMethodEnum[] values = (HomingMethodEnum[])Enum.GetValues(typeof(HomingMethodEnum));
            if (itemsToExclude!=null)
            {
                values = values.Except(itemsToExclude).ToArray();
            }
            
            BetterObservableCollection<ListItemModel> homingMethods = new BetterObservableCollection<ListItemModel>();
            foreach (HomingMethodEnum val in values.OrderBy((x) => x))
            {
                FieldInfo f = typeof(HomingMethodEnum).GetField(val.ToString());
                if (null != f)
                {
                    // Inherited attributes are included; only the first attribute's Browsable flag
                    // is checked.
                    EnumItemAttribute[] attributes = f.GetCustomAttributes(typeof(EnumItemAttribute), true) as EnumItemAttribute[];
                    if (attributes.Length <= 0 || attributes[0].Browsable)
                    {
                        string valName = val.ToString();
                        
                        if(isAMATDrive && ((int)val) < 0)
                        {
                            valName += "_AMAT";
                        }
                        string toolTip = GetHomingDescription(valName);

                        ListItemModel methodItem = new ListItemModel

                        {
                            Value = val,
                            DisplayName = toolTip,
                            Desc = toolTip,
                            ToolTipText = toolTip,
                            Image = "/SyreLio.View.Tools;component/Resources/HomingMethods/" + valName + ".png"
                        };


                        homingMethods.Add(methodItem);
                    }
                }
            }
            return homingMethods;
        }
        /// <summary>
        /// Concatenates every digit in the name, wherever it appears, onto the display-name prefix.
        /// For example, "HomingMethod17" yields the prefix followed by "17", a name with no digits
        /// yields only the prefix, and null yields an empty string.
        /// </summary>
        public string GetDisplayName(string name)
        {
            if (name == null)
                return string.Empty;

            string digits = string.Empty;
            for (int i = 0; i < name.ToString().Length; i++)
            {
                if (Char.IsDigit(name.ToString()[i]))
                    digits += name.ToString()[i];
            }

            return Properties.HomingMethodResources.HomingMethodDisplayName + digits;
        }

        /// <summary>
        /// Linear search returning the first item whose Value equals the given method, or null when
        /// none matches.
        /// </summary>
        public ListItemModel GetValueFromList(ObservableCollection<ListItemModel> list, HomingMethodEnum homingMethodEnum)
        {
            foreach (ListItemModel item in list)
            {
                if (((HomingMethodEnum)item.Value) == homingMethodEnum)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Returns a double[] typed as Array, in the collection's enumeration order.
        /// </summary>
        public Array GetValuesArray(ValuesCollection valuesCollection)
        {
            List<double> values = new List<double>();
            foreach (Values value in valuesCollection)
            {
                values.Add(value.Value);
            }
            return values.ToArray();
        }

        /// <summary>
        /// Keys run 0 to n-1 in the same order as GetValuesArray, so index i in that array maps to
        /// the name stored under key i here.
        /// </summary>
        public Dictionary<int, string> GetValuesArrayIndexesDescription(ValuesCollection valuesCollection)
        {
            Dictionary<int, string> values = new Dictionary<int, string>();
            int i = 0;
            foreach (Values value in valuesCollection)
            {
                values.Add(i++, value.Name);
            }
            return values;
        }


        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }

}
