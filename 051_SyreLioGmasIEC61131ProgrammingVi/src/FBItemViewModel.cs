/*
 * Presents one function-block item and its selected instance for binding: name, comment, a
 * parameter tree model and a HasValues flag. Setting Item disposes and rebuilds the tree model
 * under runtimeSync. Setting ItemInstance writes the instance into the item, then either
 * subscribes every parameter and polls their values on a 200 ms DispatcherTimer, or stops polling
 * and clears the values. Database change events from ProgramsWeakEventManager swap Item for a
 * freshly looked-up block when the change concerns it. EnableDebugging switches polling on or off
 * with the same test.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using SyreLio.GmasIEC61131Programming.Helper.XML;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    public class FBItemViewModel : INotifyPropertyChanged, IDebuggingPresenter, IWeakEventListener
    {
        #region Constants

        /// <summary>
        /// Polling interval in milliseconds; 200 gives five value reads per second.
        /// </summary>
        private const int RuntimeTimeout = 200;

        #endregion

        #region Members

        private FBItem item;
        private string itemInstance = String.Empty;
        /// <summary>
        /// Starting value only; the constructor's SetItem compares it against the first collection
        /// passed in and replaces it when the contents differ.
        /// </summary>
        private ObservableCollection<string> itemInstances = new ObservableCollection<string> { String.Empty };
        private bool enableDebug;
        private bool hasValues;
        /// <summary>
        /// Null means no polling; IsRuntimeTimerStarted relies on this, so StopRuntimeTimer must
        /// null it.
        /// </summary>
        private DispatcherTimer runtimeTimer;
        private ProgramParametersTreeModel treeModel;
        /// <summary>
        /// Guards item, treeModel and itemInstances; Monitor locks are re-entrant, so SetItem can
        /// call the property setters, which lock again.
        /// </summary>
        private readonly object runtimeSync = new object();

        #endregion

        #region Constructors

        public FBItemViewModel(FBItem value, ObservableCollection<string> instances)
        {
            // The instance comes from value.Instance, or is empty when value is null.
            SetItem(value, instances);
        }

        /// <summary>
        /// Placeholder item with no project and a "not selected" comment; because its Project is
        /// null, NeedUpdate always returns false for it.
        /// </summary>
        public FBItemViewModel()
            : this(new FBItem((ProjectModel)null) { Comment = Resources.FBItemViewModel_FBItemViewModel_Not_Selected }, new ObservableCollection<string>())
        {
        }

        #endregion

        #region Public

        /// <summary>
        /// Set FBItem with instance for current project
        /// </summary>
        /// <param name="value"></param>
        /// <param name="instances"></param>
        public void SetItem(FBItem value, ObservableCollection<string> instances)
        {
            SetItem(value, value != null ? value.Instance : String.Empty, instances);
        }

        /// <summary>
        /// Set FBItem with instance for current project
        /// </summary>
        /// <param name="value"></param>
        /// <param name="instance"></param>
        /// <param name="instances"></param>
        public void SetItem(FBItem value, string instance, ObservableCollection<string> instances)
        {
            lock (runtimeSync)
            {
                // Returns early only when the item, the instance and the instance list contents
                // all match; otherwise each setter below makes its own change check.
                if (Item == value && ItemInstance == instance && 
                    CollectionHelper.SequencesAreEqual(ItemInstances, instances))
                {
                    return; // None changed
                }

                // Item goes first so the new tree model exists when the ItemInstance setter calls
                // NeedUpdateParams, and so that setter writes the instance into the new item.
                Item = value;
                ItemInstances = instances;
                ItemInstance = instance;
            }						   
        }

        /// <summary>
        /// Check declaration params values and decide should we show values column or not.
        /// We don't want to show values if don't have any visible values
        /// </summary>
        private void UpdateValuesVisibility()
        {
            lock (runtimeSync)
            {
                // SelectMany flattens the parameter groups; one non-empty Value anywhere, e.g. "5"
                // among otherwise empty rows, makes HasValues true.
                HasValues = TreeModel != null && TreeModel.Children.SelectMany(pps => pps).Any(pp => !String.IsNullOrEmpty(pp.Value));
            }
        }

        /// <summary>
        /// Update rows for model
        /// </summary>
        private void UpdateItemTreeModel()
        {
            lock (runtimeSync)
            {
                if (treeModel != null)
                {
                    // The old tree is disposed before it is dropped; a null Item leaves treeModel
                    // null, and TreeModel then returns null.
                    treeModel.Dispose();
                    treeModel = null;
                }
                if (Item != null)
                {
                    treeModel = new ProgramParametersTreeModel(Item);
                }
            }
        }

        #endregion

        #region Properties

        public FBItem Item
        {
            get
            {
                return item;
            }
            set
            {
                lock (runtimeSync)
                {
                    if (value == item)
                    {
                        return; // No change
                    }
                    item = value;
                    // Runs while the lock is held, so readers of TreeModel never see the new item
                    // paired with the old tree.
                    UpdateItemTreeModel();
                }

                // Name, Comment and TreeModel all derive from item, so all three are raised with
                // Item.
                OnPropertyChanged("Item");
                OnPropertyChanged("Name");
                OnPropertyChanged("Comment");
                OnPropertyChanged("TreeModel");

                // The rebuilt tree may have no values, so the values column visibility is
                // recomputed.
                UpdateValuesVisibility();
            }
        }

        public string Name
        {
            get
            {
                lock (runtimeSync)
                {
                    return (item != null) ? item.Name : String.Empty;
                }
            }
        }

        public string Comment
        {
            get
            {
                lock (runtimeSync)
                {
                    return (item != null) ? item.Comment : String.Empty;
                }
            }
        }

        public bool HasValues
        {
            get
            {
                return hasValues;
            }
            set
            {
                // Raises the notification only when the value actually changes.
                if (hasValues == value)
                {
                    return; // No change
                }
                hasValues = value;
                OnPropertyChanged("HasValues");
            }
        }

        public int ItemInstancesCount
        {
            get
            {
                lock (runtimeSync)
                {
                    // Returns 0 when no instance list is set.
                    return itemInstances != null ? itemInstances.Count : 0;
                }
            }
        }

        public ObservableCollection<string> ItemInstances
        {
            get
            {
                return itemInstances;
            }
            set
            {
                lock (runtimeSync)
                {
                    // Compared by content, not by reference: a new collection holding the same
                    // strings is not adopted and raises nothing.
                    if (CollectionHelper.SequencesAreEqual(itemInstances, value))
                    {
                        return; // Instances are equals
                    }
                    itemInstances = value;
                }
                OnPropertyChanged("ItemInstances");
                OnPropertyChanged("ItemInstancesCount");
            }
        }

        public string ItemInstance
        {
            get
            {
                return itemInstance;
            }
            set
            {
                lock (runtimeSync)
                {
                    if (value == itemInstance)
                    {
                        return; // No changes
                    }
                    itemInstance = value;
                    // Kept in step with the item, because ReceiveWeakEvent copies Item.Instance
                    // onto the replacement block.
                    if (item != null)
                    {
                        item.Instance = value;
                    }
                }
                OnPropertyChanged("ItemInstance");

                // Need to handle runtime expression
                if (NeedUpdateParams())
                {
                    SubscribeToNotification();
                    if (!IsRuntimeTimerStarted())
                    {
                        StartRuntimeTimer();
                    }
                }
                else
                {
                    if (IsRuntimeTimerStarted())
                    {
                        StopRuntimeTimer();
                    }
                    // Values read for the previous instance would be stale, so they are cleared.
                    ResetParamValues();
                }
            }
        }

        public ProgramParametersTreeModel TreeModel
        {
            get
            {
                lock (runtimeSync)
                {
                    return treeModel;
                }
            }
        }

        #endregion

        #region Weak

        /// <summary>
        /// Returns true for every ProgramsWeakEventManager event, even those ignored, and false for
        /// any other manager.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(ProgramsWeakEventManager))
            {
                var dbe = e as DatabaseEventArgs;
                if (dbe != null && NeedUpdate(dbe))
                {
                    // Looks the block up again by name in the project; if nothing is found, Item
                    // stays as it is.
                    var fb = FBUtil.FindFunctionBlock(Item.Project.FunctionBlocks, Item.Name);
                    if (fb != null)
                    {
                        // The instance is copied first so the replacement block keeps the selected
                        // instance; assigning Item then rebuilds the tree.
                        fb.Instance = Item.Instance;
                        Item = fb;
                    }                    
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Need update if FB function block or they parameters were updated
        /// </summary>
        /// <param name="dbe"></param>
        /// <returns></returns>
        private bool NeedUpdate(DatabaseEventArgs dbe)
        {
            // No item was selected, don't update
            if (Item == null || Item.Project == null)
            {
                return false;
            }

            // WParam holds the kind of change and LParam the ID it refers to.
            switch (dbe.WParam)
            {
                // Function block was changed, need update
                // Function block was deleted, item should be empty FBItem(null)
                case (uint)ItemDBA.UPD_PROG_DB_DEL_FUNCTION_BLOCK:
                case (uint)ItemDBA.UPD_PROG_DB_NAME_FUNCTION_BLOCK:
                case (uint)ItemDBA.UPD_PROG_DB_ADD_IN_FUNCTION_BLOCK:
                case (uint)ItemDBA.UPD_PROG_DB_ADD_OUT_FUNCTION_BLOCK:
                    // Structural changes count only when the ID is that of the shown block.
                    return Item.ID == dbe.LParam;

                // We need update only for currently showed function block
                case (uint)ItemDBA.UPD_PROG_SCRIPT_CHANGED:
                    // Script changes are matched against the block's type ID, not its item ID.
                    return dbe.LParam == FBUtil.GetTypeID(Item);

                // Parameter belongs to our current program, update
                case (uint)ItemDBA.UPD_PROG_DB_ADD_PARAM:
                    // True when the project finds a program that owns the parameter ID.
                    return (Item.Project.FindProgramByParamID(dbe.LParam) != null);
                case (uint)ItemDBA.UPD_PROG_DB_NAME_VAR:
                case (uint)ItemDBA.UPD_PROG_DB_TYPE_VAR:
                case (uint)ItemDBA.UPD_PROG_DB_COMMENT_VAR:
                    return (Item.Project.FindProgramByVarID(dbe.LParam) != null);
            }

            // Any other kind of change is ignored.
            return false;
        }

        #endregion

        #region Debug

        /// <summary>
        /// Handle the call for debug mode while we use function
        /// </summary>
        /// <param name="enable"></param>
        public void EnableDebugging(bool enable)
        {
            // Enabling uses the same polling test as the ItemInstance setter; disabling always
            // stops the timer and clears values, even when no timer is running.
            enableDebug = enable;
            if (enableDebug)
            {
                if (NeedUpdateParams())
                {
                    SubscribeToNotification();
                    if (!IsRuntimeTimerStarted())
                    {
                        StartRuntimeTimer();
                    }
                }
            }
            else
            {
                StopRuntimeTimer();
                ResetParamValues();
            }
        }

        /// <summary>
        /// Check if runtime timer was started
        /// </summary>
        /// <returns></returns>
        private bool IsRuntimeTimerStarted()
        {
            return (runtimeTimer != null);
        }

        /// <summary>
        /// Run timer for reading local variables every specific period
        /// </summary>
        private void StartRuntimeTimer()
        {
            // A DispatcherTimer ticks on the dispatcher of the thread that created it, so the
            // reads and HasValues updates happen on that thread.
            runtimeTimer = new DispatcherTimer {Interval = new TimeSpan(0, 0, 0, 0, RuntimeTimeout)};
            runtimeTimer.Tick += (sender, e) =>
                                     {
                                        // Rechecked on every tick: a disconnected project or blank
                                        // instance skips the reads but leaves the timer running.
                                        if (!NeedUpdateParams())
                                        {
                                            return;
                                        }
                                        foreach (var pp in TreeModel.Children.SelectMany(pps => pps))
                                        {
                                            // Each parameter reads its own value for the current
                                            // instance.
                                            pp.ReadValue(ItemInstance);
                                        }
                                        UpdateValuesVisibility();
                                     };
            runtimeTimer.Start();
        }

        private void StopRuntimeTimer()
        {
            if (runtimeTimer == null)
            {
                return;  // No timer was started
            }
            // Nulling the field lets the next StartRuntimeTimer create a fresh timer.
            runtimeTimer.Stop();
            runtimeTimer = null;
        }

        private bool NeedUpdateParams()
        {
            if (TreeModel == null || TreeModel.ParamsNumber == 0 || !TreeModel.IsProjectConnected)
            {
                return false;  // Can't update parameters for disconnected project or without parameters
            }
            // A null, empty or whitespace instance gives nothing to read.
            return !String.IsNullOrWhiteSpace(ItemInstance);  // Don't need to print anything
        }

        private void ResetParamValues()
        {
            if (TreeModel == null || TreeModel.Children == null)
            {
                return;
            }
            foreach (var pp in TreeModel.Children.SelectMany(pps => pps))
            {
                pp.Value = String.Empty;
            }
            // Set directly because every value was just emptied.
            HasValues = false;
        }

        private void SubscribeToNotification()
        {
            if (TreeModel == null || TreeModel.Children == null)
            {
                return;
            }
            foreach (var pp in TreeModel.Children.SelectMany(pps => pps))
            {
                // Each parameter subscribes for the current instance.
                pp.SubscribeToNotification(ItemInstance);
            }
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied so an unsubscribe between the null check and the call cannot
            // leave a null delegate.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
