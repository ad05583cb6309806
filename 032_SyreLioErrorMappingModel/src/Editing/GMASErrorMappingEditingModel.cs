/*
 * Holds six GMAS error tables, one for each TableGmasIndex from A to F, and turns their per-table
 * events into collection-wide state for editing. Changed parameters in any table drive
 * CanApplyRevertAll and CanEnableDisableAll. Each table's IsChanged feeds a counter behind
 * IsChangedTarget, and IsEnable feeds a counter behind IsEnableAll. ReplaceTableByIndex swaps a
 * table in place, moving these subscriptions to the new table and keeping the selection. Changes
 * to the aggregate flags are reported through their own EventHandler fields, not through
 * PropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SyreLio.ErrorMapping.Model.Editing
{
    #region Class GMASErrorMappingEditingModel

    public class GMASErrorMappingEditingModel : INotifyPropertyChanged, IDeviceErrorMappingEditingModel
    {
        #region Private Members

        private ObservableCollection<GMASErrorTableModel> _gmasCollection;
        private GMASErrorTableModel _gmasSelectedTable;
        private bool _canEnableDisable;
        private bool _canApplyRevertAll;
        /// <summary>
        /// Counts tables whose IsChanged went true and was not yet reported false; the count never
        /// drops below zero.
        /// </summary>
        private int _isChanged;
        /// <summary>
        /// Counts tables reported as enabled through their IsEnable events, not through a scan of
        /// the collection.
        /// </summary>
        private int _isEnableAllCounter;

        public GmasEnableEnum _isEnableAll;

        public EventHandler CanEnableDisableAllChangedEvent;
        public EventHandler CanApplyRevertAllChangedEvent;
        public EventHandler IsEnableAllChangedEvent;
        #endregion
        #region Public members
        #region CTOR
        public GMASErrorMappingEditingModel()
        {
            GmasCollection = new ObservableCollection<GMASErrorTableModel>();
            // The order added must match the numeric enum values, because ReplaceTableByIndex uses
            // the enum value as the collection position.
            AddGmasTable(TableGmasIndex.A);
            AddGmasTable(TableGmasIndex.B);
            AddGmasTable(TableGmasIndex.C);
            AddGmasTable(TableGmasIndex.D);
            AddGmasTable(TableGmasIndex.E);
            AddGmasTable(TableGmasIndex.F);

            // The first table, A, starts out selected.
            GmasSelectedTable = GmasCollection[0];
        }
        #endregion

        /// <summary>
        /// Subscribes this model to the table's events before adding it, so aggregate state follows
        /// the table from the start.
        /// </summary>
        private void AddGmasTable(TableGmasIndex charIndexTable)
        {
            GMASErrorTableModel table = new GMASErrorTableModel();
            table.CharIndexTable = charIndexTable;
            table.HasChangedParamsChangedEvent += Table_HasChangedParamsChanged;
            table.IsChanged_ChangedEvent += TableIsChanged_Changed;
            table.IsEnable_ChangedEvent += TableIsEnable_ChangedEvent;
            table.ZeroPadding = true;
            GmasCollection.Add(table);
        }

        /// <summary>
        /// Replace tables by index
        /// </summary>
        /// <param name="charIndexTable"></param>
        /// <param name="table"></param>
        public void ReplaceTableByIndex(TableGmasIndex charIndexTable, GMASErrorTableModel table)
        {
            // Captured before the swap, so the new table can take over the selection if its slot
            // was the selected one.
            var lastTable =  GmasSelectedTable.CharIndexTable;

            //unRegister All event an register on the replace table
            if (table != null)
            {
                // The enum value is used directly as the collection position.
                GMASErrorTableModel tableToRemove = GmasCollection[(int)charIndexTable];
                tableToRemove.HasChangedParamsChangedEvent -= Table_HasChangedParamsChanged;
                tableToRemove.IsChanged_ChangedEvent -= TableIsChanged_Changed;
                tableToRemove.IsEnable_ChangedEvent -= TableIsEnable_ChangedEvent;
                // The old table stops listening to its collection and the new one starts, so only
                // tables held in GmasCollection keep that registration.
                tableToRemove.UnRegisterCollectionChanged();

                table.HasChangedParamsChangedEvent += Table_HasChangedParamsChanged;
                table.IsChanged_ChangedEvent += TableIsChanged_Changed;
                table.IsEnable_ChangedEvent += TableIsEnable_ChangedEvent;
                table.RegisterCollectionChanged();
                // If the enabled state differs, the handler runs with the new table so the enabled
                // counter reflects the swap.
                if (tableToRemove.IsEnable != table.IsEnable)
                    TableIsEnable_ChangedEvent(table, EventArgs.Empty);
                table.CharIndexTable = charIndexTable;
            }
            
           
            //replace tables in the collection            
            GmasCollection[(int)charIndexTable] = table;

            //check if the selectd table was changed
            if (lastTable == table.CharIndexTable)
                GmasSelectedTable = table;
        }

        /// <summary>
        /// Apply and revert are possible when at least one table has changed parameters.
        /// </summary>
        private void CanApplytRevertChanged()
        {
            foreach (GMASErrorTableModel table in GmasCollection)
            {
                if (table.HasChangedParams == true)
                {
                    CanApplyRevertAll = true;
                    return;
                }
            }
            CanApplyRevertAll = false;
        }

        /// <summary>
        /// Enabling or disabling all tables is allowed only when no table has changed parameters,
        /// which is the inverse of CanApplyRevertAll.
        /// </summary>
        private void CanActivateDeactiveteChanged()
        {
            foreach (GMASErrorTableModel table in GmasCollection)
            {
                if (table.HasChangedParams == true)
                {
                    CanEnableDisableAll = false;
                    return;
                }
            }
            CanEnableDisableAll = true;
        }
            #endregion

        #region Properties
        public ObservableCollection<GMASErrorTableModel> GmasCollection
        {
            get { return _gmasCollection; }
            set
            {
                if (_gmasCollection != value)
                {
                    _gmasCollection = value;
                    OnPropertyChanged("GmasCollection");
                }
            }
        }

        public GMASErrorTableModel GmasSelectedTable
        {
            get { return _gmasSelectedTable; }
            set
            {
                if (_gmasSelectedTable != value)
                {
                    // The previously selected table has IsDimensionChanged cleared before the
                    // selection moves.
                    if (_gmasSelectedTable != null)
                        _gmasSelectedTable.IsDimensionChanged = false;
                    _gmasSelectedTable = value;
                    OnPropertyChanged("GmasSelectedTable");
                }
            }
        }

        public bool CanEnableDisableAll
        {
            get { return _canEnableDisable; }
            set
            {
                if (_canEnableDisable != value)
                {
                    _canEnableDisable = value;
                    if (CanEnableDisableAllChangedEvent != null)
                        CanEnableDisableAllChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        public bool CanApplyRevertAll
        {
            get { return _canApplyRevertAll; }
            set
            {
                if (_canApplyRevertAll != value)
                {
                    _canApplyRevertAll = value;
                    if (CanApplyRevertAllChangedEvent != null)
                        CanApplyRevertAllChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        
        /// <summary>
        /// want to know if something have changed
        /// </summary>
        public bool IsChangedTarget
        {
            get
            {
                return _isChanged > 0;
            }
            set
            {
                // true increments and false decrements the counter, so IsChangedTarget stays true
                // while any reported change is still open.
                if (value)
                {
                    _isChanged++;
                }
                else
                {
                    if(_isChanged>0)  _isChanged--;
                }
                
            }
        }


        public GmasEnableEnum IsEnableAll
        {
            get
            {
                return _isEnableAll;
            }
            set
            {
                if(_isEnableAll != value)
                {
                    _isEnableAll = value;
                    if (IsEnableAllChangedEvent != null)
                        IsEnableAllChangedEvent(this, EventArgs.Empty);
                }
            }
        }
        #endregion      
        #region Private methods

        private void Table_HasChangedParamsChanged(object sender, EventArgs e)
        {
            CanActivateDeactiveteChanged();
            CanApplytRevertChanged();
        }

        private void TableIsChanged_Changed(object sender, EventArgs e)
        {
            // The sender must be a GMASErrorTableModel; any other sender makes the cast yield
            // null.
            IsChangedTarget = (sender as GMASErrorTableModel).IsChanged;
        }


        private void TableIsEnable_ChangedEvent(object sender, EventArgs e)
        {
            bool changingValue = (sender as GMASErrorTableModel).IsEnable;
            if (changingValue == true)
                _isEnableAllCounter++;
            else
            {
                if(_isEnableAllCounter>0)
                    _isEnableAllCounter--;
            }

            // With six tables, a counter of 0 gives DeactivateAll, 6 gives ActivateAll, and any
            // value in between, such as 3, gives NoState.
            if(_isEnableAllCounter == 0)
                IsEnableAll = GmasEnableEnum.DeactivateAll;
            else if(_isEnableAllCounter == GmasCollection.Count())
                IsEnableAll = GmasEnableEnum.ActivateAll;
            else
                IsEnableAll = GmasEnableEnum.NoState;
        }

        #endregion

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
    #endregion
}
