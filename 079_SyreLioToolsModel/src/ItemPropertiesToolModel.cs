/*
 * Property-tool model holding a map from extended target type to bindable property lists, plus a
 * separate property list for the workspace. It also reports a fixed help key.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyreLio.Tools.Model
{
    /// <summary>
    /// A class that represents characteristics of the item properties tool
    /// </summary>
    [Serializable]
    public class ItemPropertiesToolModel : ToolModel
    {
        /// <summary>
        /// Null until a caller assigns it; the setter replaces the whole map.
        /// </summary>
        private Dictionary<ExtendedTargetType, ObservableCollection<IPropItem>> _targetModelPropertiesExtandedDictionary;
        public Dictionary<ExtendedTargetType, ObservableCollection<IPropItem>> TargetModelPropertiesExtandedDictionary
        {
            get
            {
                return _targetModelPropertiesExtandedDictionary;
            }
            set
            {
                _targetModelPropertiesExtandedDictionary = value;
            }
        }
        public ObservableCollection<IPropItem> WorkspacePropertyList { get { return _workspacePropertyList; } }
        /// <summary>
        /// Created once and exposed without a setter, so users change its items rather than
        /// replacing it, and bindings keep the same instance.
        /// </summary>
        private ObservableCollection<IPropItem> _workspacePropertyList = new ObservableCollection<IPropItem>();
        /// <summary>
        /// Gets the help key.
        /// </summary>
        /// <value>The help key.</value>
        public override string HelpKey
        {
            get { return "ItemPropertiesToolModel"; }
        }
    }
}
