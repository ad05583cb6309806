using System;
using System.Collections.Generic;
using SyreLio.Core.Base;
using SyreLio.GmasConfigurator.Model;
using SyreLio.Tools.Model;
using System.Collections.ObjectModel;
using System.Globalization;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using Common.Logging;
using SyreLio.Workspace.Model;

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    /// <summary>
    /// Represents Motion Limits Group page in GmasConfigurator tool
    /// </summary>
    public class MotionLimitsGroupPageModel : GmasConfiguratorPageModel
    {

        /// <summary>
        /// There is one logger for all instances. It reports array conversion and background
        /// errors.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MotionLimitsGroupPageModel));
        #region Constructor
        /// <summary>
        /// Constructor of MotionLimitsGroupPageModel class
        /// </summary>
        public MotionLimitsGroupPageModel()
        {
            // The page ID identifies this page among the other pages of the tool.
            this.ID = GmasConfiguratorPageModelID.MotionLimitsGroup;
            // Initialization collections of position limits.
            ItemsPositionLimitLow = new ObservableCollection<ItemModelLow>();
            // Both collections must exist before any array setter, range setter or
            // InitializationArrays runs, because those iterate them without a null check.
            ItemsPositionLimitHigh = new ObservableCollection<ItemModelHigh>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The keys are 1-based axis numbers, and the values may be double or numeric strings.
        /// </summary>
        private Dictionary<int, object> _itemsPositionLimitLowArray;
        /// <summary>
        /// Get or Set Software Limit Low Position Array
        /// </summary>
        public Dictionary<int, object> ItemsPositionLimitLowArray
        {
            get { return _itemsPositionLimitLowArray; }
            set
            {
                // The dictionary is stored and later reported even if it is null.
                _itemsPositionLimitLowArray = value;
                var tmpArray = value;
                if (tmpArray != null)
                {
                    // Keys start at 1 and follow the collection order. For example, {1: 0.5, 2:
                    // "1.5"} sets the first item to 0.5 and the second to 1.5. A missing key for
                    // any item throws KeyNotFoundException.
                    int tmpKey = 1;
                    foreach (ItemModelLow item in this.ItemsPositionLimitLow)
                    {
                        // tmpKey advances only when a value is applied. The else branch stops the
                        // loop, so later items keep their old values.
                        if (tmpArray[tmpKey] is Double)
                        {
                            item.ValueLow = (Double) tmpArray[tmpKey++];
                        }
                        else if (tmpArray[tmpKey] is String)
                        {
                            // The string is parsed with the invariant culture. A non-numeric string
                            // throws FormatException out of the setter.
                            item.ValueLow = Convert.ToDouble(tmpArray[tmpKey++], CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            Log.Error("values not is double");
                            break;
                        }
                    }
                }

                // The whole array is reported, after the items have been updated.
                this.OnParameterChanged("MCS_SW_LIMIT_LOW_POS_ARRAY", value);
            }
        }

        /// <summary>
        /// Gets or set minimal value for SW limit low position parameter
        /// </summary>
        public double ItemsPositionLimitLowArrayMinValue
        {
            get
            {
                return _itemsPositionLimitLowArrayMinValue;
            }
            set
            {
                _itemsPositionLimitLowArrayMinValue = value;
                // Only items already in the collection get the bound. Items created later by
                // InitializationArrays start without it.
                foreach (ItemModel item in ItemsPositionLimitLow)
                {
                    item.LimitMinValue = value;
                }
            }
        }
        private double _itemsPositionLimitLowArrayMinValue;


        /// <summary>
        /// Gets or set maximal value for SW limit low position Array parameter
        /// </summary>
        public double ItemsPositionLimitLowArrayMaxValue
        {
            get
            {
                return _itemsPositionLimitLowArrayMaxValue;
            }
            set
            {
                _itemsPositionLimitLowArrayMaxValue = value;
                foreach (ItemModel item in ItemsPositionLimitLow)
                {
                    item.LimitMaxValue = value;
                }
            }
        }
        private double _itemsPositionLimitLowArrayMaxValue;

        /// <summary>
        /// InitializationArrays fills this collection with one item per axis. The setter raises no
        /// change notification.
        /// </summary>
        private ObservableCollection<ItemModelLow> _itemsPositionLimitLow;
        /// <summary>
        ///  Gets or set collection Low of Limit Position (Minimal and maximal values)
        /// </summary>
        public ObservableCollection<ItemModelLow> ItemsPositionLimitLow
        {
            get
            {
                return _itemsPositionLimitLow;
            }
            set
            {
                _itemsPositionLimitLow = value;
            }
        }

        /// <summary>
        /// This mirrors the low array: keys are 1-based and values are double or string.
        /// </summary>
        private Dictionary<int, object> _itemsPositionLimitHighArray;
        /// <summary>
        /// Get or Set Software Limit High Position Array
        /// </summary>
        public Dictionary<int, object> ItemsPositionLimitHighArray
        {
            get { return _itemsPositionLimitHighArray; }
            set
            {
                _itemsPositionLimitHighArray = value;
                var tmpArray = value;
                if (tmpArray != null)
                {
                    // Items are matched to keys 1, 2 and so on in order. A missing key throws, and
                    // an unsupported value type stops the loop.
                    int tmpKey = 1;
                    foreach (ItemModelHigh item in this.ItemsPositionLimitHigh)
                    {
                        if (tmpArray[tmpKey] is Double)
                        {
                            item.ValueHigh = (Double)tmpArray[tmpKey++];
                        }
                        else if (tmpArray[tmpKey] is String)
                        {
                            // The string is parsed with the invariant culture. A non-numeric string
                            // throws FormatException.
                            item.ValueHigh = Convert.ToDouble(tmpArray[tmpKey++], CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            Log.Error("values not is double");
                            break;
                        }
                    }
                }
                // This is reported even when value is null.
                this.OnParameterChanged("MCS_SW_LIMIT_HIGH_POS_ARRAY", value);
            }
        }

        /// <summary>
        /// Gets or set minimal value for SW limit High position parameter
        /// </summary>
        public double ItemsPositionLimitHighArrayMinValue
        {
            get
            {
                return _itemsPositionLimitHighArrayMinValue;
            }
            set
            {
                _itemsPositionLimitHighArrayMinValue = value;
                // Only the items present now receive the bound.
                foreach (ItemModel item in ItemsPositionLimitHigh)
                {
                    item.LimitMinValue = value;
                }
            }
        }
        private double _itemsPositionLimitHighArrayMinValue;


        /// <summary>
        /// Gets or set maximal value for SW limit high position Array parameter
        /// </summary>
        public double ItemsPositionLimitHighArrayMaxValue
        {
            get
            {
                return _itemsPositionLimitHighArrayMaxValue;
            }
            set
            {
                _itemsPositionLimitHighArrayMaxValue = value;
                // Only the items present now receive the bound.
                foreach (ItemModel item in ItemsPositionLimitHigh)
                {
                    item.LimitMaxValue = value;
                }

            }
        }
        private double _itemsPositionLimitHighArrayMaxValue;

        private ObservableCollection<ItemModelHigh> _itemsPositionLimitHigh;
        /// <summary>
        ///  Gets or set collection High of Limit Position (Minimal and maximal values)
        /// </summary>
        public ObservableCollection<ItemModelHigh> ItemsPositionLimitHigh
        {
            get
            {
                return _itemsPositionLimitHigh;
            }
            set
            {
                _itemsPositionLimitHigh = value;
            }
        }

        /// <summary>
        /// Number of Axis in Group
        /// </summary>
        private Int32 _numberAxisInGroup = 0;
        #endregion
        #region Methods
        /// <summary>
        /// Occurs when GmasConfigurator tool model has changed
        /// </summary>
        /// <param name="oldModel">Old tool model</param>
        protected override void OnToolModelChange(GmasConfiguratorToolModel oldModel)
        {
            if (oldModel != null)
            {
                oldModel.SelectedTargetChanged -= TargetChanged;
            }

            if (this.ToolModel != null)
            {
                this.ToolModel.SelectedTargetChanged += TargetChanged;
            }

            base.OnToolModelChange(oldModel);
        }

        /// <summary>
        /// Occurs when tool model selected target has changed
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="eventArgs">Event arguments</param>
        private void TargetChanged(object sender, SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
        {
            this.GetRangeParameter();
        }

        /// <summary>
        /// Initialization of Arrays and Collections of Maestro 
        /// </summary>
        public void InitializationArrays()
        {
            // Without a GMAS target nothing is built, and existing items are kept.
            if (this.ToolModel.GmasTarget == null)
            {
                return;
            }
            var maestroName = this.ToolModel.SelectedTarget.Name;
            TargetModelsCollection maestroList = new TargetModelsCollection();
            WorkspaceModel model = MainModel.Instance.Workspace;
            model.Targets.GetMaestroChildren(this.ToolModel.GmasTarget.Name, ref maestroList);
            // The axis count is fixed at 6, so exactly 6 low and 6 high items are created.
            _numberAxisInGroup = 6;        // For Maestro Number Axis in Group is always = 6
            // Deleted previous iteration.
            if (this.ItemsPositionLimitLow.Count > 0)
            {
                // Old items are removed so that repeated calls do not append a second set.
                this.ItemsPositionLimitLow.Clear();
            }

            if (this.ItemsPositionLimitHigh.Count > 0)
            {
                this.ItemsPositionLimitHigh.Clear();
            }

            // Create new Collections (Observable Collection). 
            // Add label for every Limit item acording the axes number.
            for (int i = 0; i < _numberAxisInGroup; i++)
            {               
                // Both the low and high items for an axis get the same label, taken from the
                // 0-based axis index.
                var label = KinematicNamesHelper.Instance.GetKinematicNameByIndex(i);
                var itemLow = new ItemModelLow { Label = label };
                // Any edit to a single item sends the whole low array again, not just the one
                // value.
                itemLow.ParameterChanged += new EventHandler(LowParameterChanged);
                this.ItemsPositionLimitLow.Add(itemLow);
                var itemHigh = new ItemModelHigh { Label = label };
                itemHigh.ParameterChanged += new EventHandler(HghParameterChanged);
                this.ItemsPositionLimitHigh.Add(itemHigh);
            }
        }

        private void LowParameterChanged(object obj, EventArgs e)
        {
            // The dictionary is rebuilt from every item, so the parameter always carries all axes.
            var itemsDict = GetValueDictionaryLow(ItemsPositionLimitLow);
            this.OnParameterChanged("MCS_SW_LIMIT_LOW_POS_ARRAY", itemsDict);
        }

        private Dictionary<int, object> GetValueDictionaryLow(ObservableCollection<ItemModelLow> itemsPositionLimit)
        {
            var dic = new Dictionary<int, object>();
            // Keys are the position plus one. For example, 6 items give keys 1 to 6, matching what
            // the array setters read.
            for (int i = 1; i <= itemsPositionLimit.Count; i++)
            {
                ItemModelLow item = itemsPositionLimit[i - 1];
                dic.Add(i, item.ValueLow);
            }

            return dic;
        }

        private void HghParameterChanged(object obj, EventArgs e)
        {
            // The dictionary is rebuilt from every high item, so all axes are sent together.
            var itemsDict = GetValueDictionaryHigh(ItemsPositionLimitHigh);
            this.OnParameterChanged("MCS_SW_LIMIT_HIGH_POS_ARRAY", itemsDict);
        }

        private Dictionary<int, object> GetValueDictionaryHigh(ObservableCollection<ItemModelHigh> itemsPositionLimit)
        {
            var dic = new Dictionary<int, object>();
            // Keys are the position plus one, the same 1-based layout the high array setter
            // expects.
            for (int i = 1; i <= itemsPositionLimit.Count; i++)
            {
                ItemModelHigh item = itemsPositionLimit[i - 1];
                dic.Add(i, item.ValueHigh);
            }

            return dic;
        }


        /// <summary>
        /// Update page by external source
        /// </summary>
        /// <param name="source">Update source</param>
        public override void UpdatePage(UpdateSource source)
        {
            // All updates are delegated to the shared base handling.
            OnUpdatePage(source);
        }

        /// <summary>
        /// Sets new validation background
        /// </summary>
        /// <param name="sparam">Property Name with a list of tuples, i.e. 0;0</param>
        /// <param name="color">Background color</param>
        public override void SetBackground(string sparam, string color)
        {
            // The expected form is "index:PARAMETER", where index is 0-based. This differs from
            // the 1-based dictionary keys.
            string[] sparam_array = sparam.Split(':');

            // core functionality is too handle a single property
            // so we should forward all ones that goes by as single dim
            if (sparam_array.Length == 1)
            {
                // forward it to the parent
                base.SetBackground(sparam, color);
            }

            // A single-part name was already forwarded above and ends here too. Three or more
            // parts are ignored.
            if (sparam_array.Length != 2)
                return;

            try
            {
                // try parsing the head
                int index = 0;
                // If parsing fails, index stays 0, so the first axis item gets the marker.
                Int32.TryParse(sparam_array[0], out index);

                // temp axis counter
                int i = 0;

                // Any parameter name other than the low array is applied to the high items.
                if (sparam_array[1].Equals("MCS_SW_LIMIT_LOW_POS_ARRAY"))
                {
                    // set the background of the converted cs position list
                    foreach (var item in _itemsPositionLimitLow)
                    {
                        // An index outside the collection matches no item, and nothing changes.
                        if (i == index)
                        {
                            // Only this exact color string marks the item invalid. Any other color
                            // marks it valid.
                            if (color.Equals("#FFFDFAB7"))
                            {
                                item.IsValid = false;
                            }
                            else
                            {
                                item.IsValid = true;
                            }
                        }
                        i++;
                    }
                }
                else
                {

                    // For example, "2:MCS_SW_LIMIT_HIGH_POS_ARRAY" marks the third high item.
                    foreach (var item in _itemsPositionLimitHigh)
                    {
                        if (i == index)
                        {
                            if (color.Equals("#FFFDFAB7"))
                            {
                                item.IsValid = false;
                            }
                            else
                            {
                                item.IsValid = true;
                            }
                        }
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the validity markers may be left partly
                // updated.
                Log.Error("SetBackground ex-", ex);
            }
        }
        #endregion
    }
}
