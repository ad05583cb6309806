/*
 * Describes one parameter entry in a property grid, built on AxisDependentPropItem with
 * ListItemModel values. It adds three boolean flags and an AxisPropertyName string, all plain
 * stored values with no logic of their own. It re-exposes ValuesList only to mark it hidden from
 * designer serialization.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model
{
    public class ParameterPropItem : AxisDependentPropItem<ListItemModel>
    {
        private bool _isForSet;
        private bool _isGlobal;
        private bool _isForAll;

        /// <summary>
        /// overriding the values list of the axis dependent object, set to hidden since it is used only in axis dependent properties
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override ObservableCollection<ListItemModel> ValuesList
        {
            // Passes straight through to the base list. The override changes only the attribute.
            get
            {
                return base.ValuesList;
            }
            set
            {
                base.ValuesList = value;
            }
        }

        /// <summary>
        /// IsForSet, IsGlobal and IsForAll start as false and are read and set here without checks
        /// or change notification.
        /// </summary>
        public bool IsForSet
        {
            get { return _isForSet; }
            set { _isForSet = value; }
        }

        public bool IsGlobal
        {
            get { return _isGlobal; }
            set { _isGlobal = value; }
        }

        public bool IsForAll
        {
            get { return _isForAll; }
            set { _isForAll = value; }
        }

        public string AxisPropertyName
        {
            get; set;
        }
    }
}
