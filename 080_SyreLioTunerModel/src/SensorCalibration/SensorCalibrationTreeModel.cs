/*
 * Holds a fixed selection tree for calibration plots with three groups, each with a Sin item and a
 * Cos item, and reports changes to any item through one event. The constructor builds the tree and
 * subscribes to each item's PropertyChanged. The getters read item selection by looking up group
 * and child text. The setters select or clear a whole group. Callers can block the change event
 * around batch updates.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.ComponentModel;
using SyreLio.Tuner.Model.Properties;

namespace SyreLio.Tuner.Model.SensorCalibration
{
    public class SensorCalibrationTreeModel
    {
        #region Constants

        /// <summary>
        /// These localized labels are both the displayed text and the lookup keys: GetGroupByText
        /// and GetItemByGroup find nodes by comparing Text against these fields.
        /// </summary>
        private String SIN = Resources.Sin;
        private String COS = Resources.Cos;
        private String BEFORE_CALIBRATION = Resources.BeforeCalibration;
        private String SIMULATED= Resources.Simulated;
        private String AFTER_CALIBRATION = Resources.AfterCalibration;
        #endregion

        #region Events

        /// <summary>
        /// Raised from TreeItemPropertyChanged with this model as sender and empty arguments.
        /// </summary>
        public event EventHandler CalibrationTreeChangedEvent;

        #endregion Events

        #region Properties

        /// <summary>
        /// While true, item changes are swallowed instead of raising CalibrationTreeChangedEvent.
        /// It is toggled only by BlockChangedEvent and UnblockChangedEvent.
        /// </summary>
        private bool _chngedEventBlocked =false;
        private ObservableCollection<CalibrationHeaderItemModel> _tree;
        public ObservableCollection<CalibrationHeaderItemModel> Tree
        {

            get
            {
                return _tree;
            }
        }
        #endregion Properties

        #region C'Tor


        public SensorCalibrationTreeModel()
        {
            // Groups are created in the order before, simulated, after. Each is given a matching
            // brush, and both of its items start unselected.
            _tree = new ObservableCollection<CalibrationHeaderItemModel>() {

             new CalibrationHeaderItemModel()
                    {
                        Text = BEFORE_CALIBRATION,
                        Color = Brushes.Blue,
                        TreeItems = new ObservableCollection<CalibrationTreeItemModel>() {
                            new CalibrationTreeItemModel() {Color = Brushes.Blue, Text = SIN ,IsSelected=false},
                            new CalibrationTreeItemModel() {Color = Brushes.Blue, Text = COS ,IsSelected=false}
                        }
                    },
             new CalibrationHeaderItemModel()
                    {
                        Text = SIMULATED,
                        Color = Brushes.Purple,
                        TreeItems = new ObservableCollection<CalibrationTreeItemModel>() {
                            new CalibrationTreeItemModel() {Color = Brushes.Purple, Text = SIN,IsSelected=false },
                            new CalibrationTreeItemModel() {Color = Brushes.Purple, Text = COS,IsSelected=false }
                        }
                    },
             new CalibrationHeaderItemModel()
                {
                    Text = AFTER_CALIBRATION,
                    Color = Brushes.Green,
                    TreeItems = new ObservableCollection<CalibrationTreeItemModel>() {
                        new CalibrationTreeItemModel() {Color = Brushes.Green, Text = SIN,IsSelected=false },
                        new CalibrationTreeItemModel() {Color = Brushes.Green, Text = COS,IsSelected=false }
                    }
                }
            };


            // Subscription happens only here, so this class watches only the six items created
            // above.
            foreach (var item in Tree)
            {
                foreach (var subitem in item.TreeItems)
                {
                    subitem.PropertyChanged += TreeItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Any property change on any item raises the tree event, not just a change to IsSelected.
        /// The item that changed is not passed on as the sender.
        /// </summary>
        void TreeItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_chngedEventBlocked && CalibrationTreeChangedEvent != null)
            {
                CalibrationTreeChangedEvent(this, EventArgs.Empty);
            }
        }
        #endregion C'Tor

        #region Private Methods
        private CalibrationHeaderItemModel GetGroupByText(string text)
        {
            return Tree.FirstOrDefault(x => x.Text == text);
        }

        private CalibrationTreeItemModel GetItemByGroup(string groupText, bool isCos)
        {
            CalibrationHeaderItemModel groupItem = GetGroupByText(groupText);
            if (groupItem == null)
                return null;

            // isCos picks which child label to match, so false selects the Sin item.
            string itemText = isCos ? COS : SIN;
            return groupItem.TreeItems.FirstOrDefault(x => x.Text == itemText);
        }

        /// <summary>
        /// Sets every item in the group to the same state. Each item change that raises
        /// PropertyChanged reaches TreeItemPropertyChanged, so one call can raise the tree event
        /// once per item unless it is blocked.
        /// </summary>
        private void selectHeader(CalibrationHeaderItemModel header, bool isSelected)
        {
            foreach (var item in header.TreeItems)
            {
                item.IsSelected = isSelected;
            }
        }
        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Each of these six getters reads one item's IsSelected through a text lookup of its group
        /// and child.
        /// </summary>
        public bool MeasuredBeforeCalibrationSin()
        {
            return GetItemByGroup(BEFORE_CALIBRATION, false).IsSelected;
        }

        public bool MeasuredBeforeCalibrationCos()
        {
            return GetItemByGroup(BEFORE_CALIBRATION, true).IsSelected;
        }

        public bool MeasuredAfterCalibrationSin()
        {
            return GetItemByGroup(AFTER_CALIBRATION, false).IsSelected;
        }

        public bool MeasuredAfterCalibrationCos()
        {
            return GetItemByGroup(AFTER_CALIBRATION, true).IsSelected;
        }

        public bool SimulatedAfterCalibrationSin()
        {
            return GetItemByGroup(SIMULATED, false).IsSelected;
        }

        public bool SimulatedAfterCalibrationCos()
        {
            return GetItemByGroup(SIMULATED, true).IsSelected;
        }

        /// <summary>
        /// A group counts as selected when either of its two items is selected.
        /// </summary>
        public bool MeasuredBeforeCalibration()
        {
            return MeasuredBeforeCalibrationSin() || MeasuredBeforeCalibrationCos();
        }

        public bool SimulatedAfterCalibration()
        {
            return SimulatedAfterCalibrationCos() || SimulatedAfterCalibrationSin();
        }

        public bool MeasuredAfterCalibration()
        {
            return MeasuredAfterCalibrationSin() || MeasuredAfterCalibrationCos();
        }

        /// <summary>
        /// Setting a group can notify once per item. Wrapping the call in BlockChangedEvent and
        /// UnblockChangedEvent suppresses those notifications.
        /// </summary>
        public void SetStateMeasuredBeforeCalibration(bool isSelected)
        {
            CalibrationHeaderItemModel groupItem = GetGroupByText(BEFORE_CALIBRATION);
            selectHeader(groupItem, isSelected);
        }

        public void SetStateSimulatedAfterCalibration(bool isSelected)
        {
            CalibrationHeaderItemModel groupItem = GetGroupByText(SIMULATED);
            selectHeader(groupItem, isSelected);
        }

        public void SetStateMeasuredAfterCalibration(bool isSelected)
        {
            CalibrationHeaderItemModel groupItem = GetGroupByText(AFTER_CALIBRATION);
            selectHeader(groupItem, isSelected);
        }

        public void BlockChangedEvent()
        {
            _chngedEventBlocked = true;
        }

        /// <summary>
        /// Changes made while blocked are not reported after unblocking.
        /// </summary>
        public void UnblockChangedEvent()
        {
            _chngedEventBlocked = false;
        }
        #endregion Public Methods


    }
}
