/*
 * Holds the event filter settings: a per-Maestro selection list, a table keyed by event id and a
 * table keyed by category name. Initialize must run first, because it builds the Maestro list from
 * the workspace's Maestro targets and fills both tables with defaults. SetCategoryEventFilters
 * switches GetFiltersValue between the category table and the event table, and IsMaestroSelect
 * answers for one Maestro name. Clone gives the copy its own list and dictionaries.
 */
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Elements;
using SyreLio.GMASEventLogger.Model.Data;
using SyreLio.Main.Model;
using SyreLio.Settings.Model.Properties;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model;
using EventFilterValuesDict = System.Collections.Generic.Dictionary<int, SyreLio.Settings.Model.ToolSettings.EventFiltersData>;
using CategoryFilterValuesDict = System.Collections.Generic.Dictionary<string, SyreLio.Settings.Model.ToolSettings.CategoryFiltersData>;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.GMASEventLogger.Model.Properties;

namespace SyreLio.GMASEventLogger.Model
{
    public class EventFiltersModel : INotifyPropertyChanged, ICloneable
    {
        private ObservableCollection<MaestroFiltersData> _maestroList;
        /// <summary>
        /// Chooses the table GetFiltersValue reads: true means CategoryFilters, false means
        /// EventFilters.
        /// </summary>
        private bool _setCategoryEventFilters;

        #region public properties
        public ObservableCollection<MaestroFiltersData> MaestroList
        {
            get { return _maestroList; }
            set
            {
                _maestroList = value;
                OnPropertyChanged("MaestroList");
            }
        }
        public bool SetCategoryEventFilters
        {
            get { return _setCategoryEventFilters; }
            set
            {
                _setCategoryEventFilters = value;
                OnPropertyChanged("SetCategoryEventFilters");
            }
        }
        /// <summary>
        /// Plain auto-properties with no change notification; they stay null until Initialize runs
        /// or a caller assigns them.
        /// </summary>
        public CategoryFilterValuesDict CategoryFilters { get; set; }
        public EventFilterValuesDict EventFilters { get; set; }
        #endregion

        #region public methods
        /// <summary>
        /// Each Maestro target in the current workspace gets one entry, named after the target and
        /// initially selected. Calling this again replaces the list rather than merging, so earlier
        /// selections are lost.
        /// </summary>
        private void InitializeMaestroList()
        {
            TargetModelsCollection targets = new TargetModelsCollection();
            WorkspaceModel workspace = MainModel.GetInstance().Workspace;
            workspace.Targets.GetMaestroTargets(ref targets);
            MaestroList = new AsyncObservableCollection<MaestroFiltersData>();

            foreach (TargetModel maestro in targets)
            {
                MaestroList.Add(new MaestroFiltersData(maestro.Name, true));
            }
        }

        /// <summary>
        /// Each key equals the id passed to its EventFiltersData, and GetFiltersValue looks entries
        /// up by that key. Only id 6 starts unselected.
        /// </summary>
        private void CreateDefaultEventFilters()
        {
            EventFilters = new Dictionary<int, EventFiltersData>
            {
                { 0, new EventFiltersData(0, SettingsModelResources.Async__Event, true) },
                { 5, new EventFiltersData(5, SettingsModelResources.Emergency_Event, true) },
                { 6, new EventFiltersData(6, SettingsModelResources.Motion_Ended, false) },
                { 7, new EventFiltersData(7, SettingsModelResources.Heartbeat_Event, true) },
                { 8, new EventFiltersData(8, SettingsModelResources.PDO_Received, true) },
                { 11, new EventFiltersData(11, SettingsModelResources.Home_Ended, true) },
                { 14, new EventFiltersData(14, SettingsModelResources.Touch_Probe_Ended, true) },
                { 15, new EventFiltersData(15, SettingsModelResources.Node_Error, true) },
                { 16, new EventFiltersData(16, SettingsModelResources.Stop_on_Limit, true) },
                { 17, new EventFiltersData(17, SettingsModelResources.Table_Underflow, true) },
                { 18, new EventFiltersData(18, SettingsModelResources.Node_Connected, true) },
                { 19, new EventFiltersData(19, SettingsModelResources.Global_Async__Reply, true) },
                { 20, new EventFiltersData(20, SettingsModelResources.Node_Init_Finished, true) },
                { 21, new EventFiltersData(21, SettingsModelResources.Notification_Event, true) },
                {22, new EventFiltersData(22, SettingsModelResources.Error_Policy_Event, true)},
                { 51, new EventFiltersData(51, SettingsModelResources.Maestro_Connected, true) },
                { 52, new EventFiltersData(52, SettingsModelResources.Maestro_Disconnected, true) },
                { 53, new EventFiltersData(53, SettingsModelResources.Maestro_Moved_to_OP, true) },
                { 54, new EventFiltersData(54, SettingsModelResources.Maestro_Moved_to_Pre_OP, true) }
            };
        }

        /// <summary>
        /// Keyed by the same resource strings the entries carry; only the Motion category starts
        /// unselected.
        /// </summary>
        private void CreateDefaultCategoryFilters()
        {
            CategoryFilters = new Dictionary<string, CategoryFiltersData>
            {
                { Resources.API, new CategoryFiltersData(Resources.API, true) },
                { Resources.General, new CategoryFiltersData(Resources.General, true) },
                { Resources.Error, new CategoryFiltersData(Resources.Error, true) },
                { Resources.Motion, new CategoryFiltersData(Resources.Motion, false) },
                { Resources.Notification, new CategoryFiltersData(Resources.Notification, true) },
                { Resources.Internally_Generated, new CategoryFiltersData(Resources.Internally_Generated, true) }
            };
        }

        /// <summary>
        /// IsMaestroSelect, GetFiltersValue and Clone all read collections built here, so this must
        /// run before any of them.
        /// </summary>
        public void Initialize()
        {
            InitializeMaestroList();
            CreateDefaultEventFilters();
            CreateDefaultCategoryFilters();
        }

        /// <summary>
        /// Names are compared with case-sensitive Equals, and the first match wins. A name with no
        /// entry counts as selected, so a Maestro absent from the list passes.
        /// </summary>
        public bool IsMaestroSelect(string nameMaestro)
        {
            bool selected = true;
            foreach (MaestroFiltersData maestroFilters in MaestroList)
            {
                if (maestroFilters.NameMaestro.Equals(nameMaestro))
                {
                    selected = maestroFilters.SelectMaestro;
                    break;
                }
            }

            return selected;
        }

        /// <summary>
        /// Uses the dictionary indexer, so an id or category with no entry throws
        /// KeyNotFoundException; for example, event id 1 is not among the defaults. Only the
        /// argument for the active mode is read.
        /// </summary>
        public bool GetFiltersValue(int eventId, string categoryName)
        {
            if (SetCategoryEventFilters)
                return CategoryFilters[categoryName].SelectEvent;
            return EventFilters[eventId].SelectEvent;
        }

        /// <summary>
        /// The copy gets new list and dictionary objects filled with each entry's Clone result, so
        /// adding or removing entries on the copy leaves the original unchanged.
        /// </summary>
        public object Clone()
        {
            EventFiltersModel clone = new EventFiltersModel() { SetCategoryEventFilters = SetCategoryEventFilters};
            clone.MaestroList = new AsyncObservableCollection<MaestroFiltersData>(
                MaestroList.Select(maestro => maestro.Clone()));

            clone.CategoryFilters = CategoryFilters.ToDictionary(
                entry => entry.Key,
                entry => entry.Value.Clone());

            clone.EventFilters = EventFilters.ToDictionary(
                entry => entry.Key,
                entry => entry.Value.Clone());

            return clone;
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
