using System.ComponentModel;
using SyreLio.Core.Base.Undo;
using SyreLio.ECAMTableEditor.Model.Data.UndoableActions;

namespace SyreLio.ECAMTableEditor.Model.Data
{
    /// <summary>
    /// One row of a cam table: its 1-based index, master and slave positions and display flags.
    /// Each kind of row keeps its master position its own way. While Ignore is set, changes record
    /// no undo step.
    /// </summary>
    public abstract class ECAMTableRowModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The values that an undo step can restore, numbered as the columns of a row string.
        /// </summary>
        public enum UndoAttributeType
        {
            INDEX = 0,
            MASTER_POS = 1,
            SLAVE_POS = 2,
            CURVE_TYPE = 3,
            CONNECTING_VEL = 4,
            CONNECTING_ACC = 5,
            PITCH = 6,
        }

        private int _index;
        private double _slavePos;
        private bool _isFirstLine;
        private bool _isMasterPositionLock;
        private bool _masterPosConsistentError;

        protected ECAMTableRowModel(UndoModel undoModel)
        {
            UndoModel = undoModel;
        }

        /// <summary>
        /// The undo history that this row's changes are recorded in; null records nothing.
        /// </summary>
        public UndoModel UndoModel { get; set; }

        /// <summary>
        /// Holds back undo steps and the follow-up events of the rows while set.
        /// </summary>
        public bool Ignore { get; set; }

        /// <summary>
        /// Set on a first row that a table could not remove while its rows were replaced, so the
        /// next rows inserted at the top take its place.
        /// </summary>
        internal bool IsPlaceholder { get; set; }

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    NotifyProperty("Index", false);
                }
            }
        }

        public double MasterPos
        {
            get { return GetMasterPoint(); }
            set { SetMasterPoint(value); }
        }

        public double SlavePos
        {
            get { return _slavePos; }
            set
            {
                if (_slavePos != value)
                {
                    UpdateUndoModel(_slavePos, value, (int)UndoAttributeType.SLAVE_POS);
                    _slavePos = value;
                    NotifyProperty("SlavePos", true);
                }
            }
        }

        public bool IsFirstLine
        {
            get { return _isFirstLine; }
            set
            {
                _isFirstLine = value;
                NotifyProperty("IsFirstLine", false);
            }
        }

        /// <summary>
        /// A locked master position follows another table's master points and is not edited here.
        /// </summary>
        public bool IsMasterPositionLock
        {
            get { return _isMasterPositionLock; }
            set
            {
                _isMasterPositionLock = value;
                NotifyProperty("IsMasterPositionLock", false);
            }
        }

        /// <summary>
        /// Set when the master position does not move on from the previous row's.
        /// </summary>
        public bool MasterPosConsistentError
        {
            get { return _masterPosConsistentError; }
            set
            {
                _masterPosConsistentError = value;
                NotifyProperty("MasterPosConsistentError", false);
            }
        }

        protected abstract double GetMasterPoint();

        protected abstract void SetMasterPoint(double masterPos);

        /// <summary>
        /// Records the change of one value of this row as an undo step, unless Ignore is set.
        /// </summary>
        protected void UpdateUndoModel(object oldValue, object newValue, int attribute)
        {
            if (Ignore || UndoModel == null)
                return;

            UndoModel.AddUndoCommand(new ValueChangedUndoableAction(oldValue, newValue, attribute, Index));
        }

        /// <summary>
        /// Announces a property change; a change of the row's data also tells the models that the
        /// table data changed.
        /// </summary>
        protected void NotifyProperty(string propertyName, bool isDataChanged)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));

            if (isDataChanged)
                ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.DataModelChanged, this);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
