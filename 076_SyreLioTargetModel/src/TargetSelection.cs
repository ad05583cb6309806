/*
 * Records, for each selection-model name, which target name is chosen: one name in a single-target
 * map and a list of names in a multi-target map. Both maps are reached through public read-write
 * properties, while LastSelectedTargets is marked XmlIgnore. When a name is unknown, the getters
 * return string.Empty or a new empty list. TargetSelectionEventArgs carries an old and new target
 * pair, and TargetSelectionModel drops its held item before the base clear runs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.UI.Selection;

namespace SyreLio.Target.Model
{
    [Serializable]
    public class TargetSelection
    {
		#region DATA MEMBERS

        [XmlIgnore]
        private SerializableDictionary<string, string> _target_for_selection = new SerializableDictionary<string, string>();
        [XmlIgnore]
        private SerializableDictionary<string, List<string>> _target_in_multi_for_selection = new SerializableDictionary<string, List<string>>();
        [XmlIgnore]
        private List<KeyValuePair<TreeNodeType, TargetModel>> _lastSelectedTargets = new List<KeyValuePair<TreeNodeType, TargetModel>>();
              
		#endregion
		#region METHODS

        public void SetTargetForSelectionModel(string selectionModel, string targetName)
        {
            // Overwrites any earlier target for the same selection model.
            _target_for_selection[selectionModel] = targetName;
        }
        /// <summary>
        /// Adds targetName at most once per key: an existing list gets it only if it is absent, and
        /// a new key starts a one-item list. For example, adding "A" twice under key "M" leaves
        /// ["A"].
        /// </summary>
        public void SetTargetInMultiForSelectionModel(string selectionModel, string targetName)
        {
            if (_target_in_multi_for_selection.ContainsKey(selectionModel))
            {
                if (!_target_in_multi_for_selection[selectionModel].Contains(targetName))
                    _target_in_multi_for_selection[selectionModel].Add(targetName);
            }
            else
                _target_in_multi_for_selection[selectionModel] = new List<string>() { targetName };

        }
        /// <summary>
        /// Unknown keys are ignored, and a key stays even after its list becomes empty.
        /// </summary>
        public void RemoveTargetInMultiForSelectionModel(string selectionModel, string targetName)
        {
            if (_target_in_multi_for_selection.ContainsKey(selectionModel))
                _target_in_multi_for_selection[selectionModel].Remove(targetName);
        }
        public string GetTargetForSelectionModel(string selectionModel)
        {
            if (_target_for_selection.ContainsKey(selectionModel))
                return _target_for_selection[selectionModel];
            // An unknown key gives string.Empty rather than null.
            return string.Empty;
        }
        public List<string> GetTargetsForSelectionModel(string selectionModel)
        {
            // Returns the stored list itself, so a caller's changes alter this selection; an
            // unknown key gives a new list that is not stored here.
            if (_target_in_multi_for_selection.ContainsKey(selectionModel))
                return _target_in_multi_for_selection[selectionModel];
            return new List<string>();
        }

		#endregion
		#region PROPERTIES

        public SerializableDictionary<string, string> TargetForSelectionModels
        {
            get { return _target_for_selection; }
            // Replacing the map drops all earlier entries; a null value makes the Set, Get and
            // Remove methods throw on ContainsKey.
            set { _target_for_selection = value; }
        }
        public SerializableDictionary<string, List<string>> MultiTargetsForSelectionModels
        {
            get { return _target_in_multi_for_selection; }
            set { _target_in_multi_for_selection = value; }
        }
        [XmlIgnore]
        public List<KeyValuePair<TreeNodeType, TargetModel>> LastSelectedTargets { get { return _lastSelectedTargets; } }
        
		#endregion
	}

    public class TargetSelectionEventArgs : EventArgs
    {
        private TargetModel oldSelection;
        private TargetModel _selectedTarget;

        public TargetModel OldTarget
        {
            get;
            private set;
        }
        public TargetModel NewTarget
        {
            get;
            private set;
        }
           
        /// <summary>
        /// Both targets are stored as given, with no null check.
        /// </summary>
        public TargetSelectionEventArgs(TargetModel oldTarget, TargetModel newTarget)
        {
            OldTarget = oldTarget;
            NewTarget = newTarget;
        }
    }

    public class TargetSelectionModel : SelectionModel<TargetModel>
    {
        protected override void ClearCore()
        {
            // Clears the inherited item before the base class runs its own clearing.
            _item = null;
            base.ClearCore();
        }
    }
}
