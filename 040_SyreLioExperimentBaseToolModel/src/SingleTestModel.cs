/*
 * Holds the settings of one motion test as bindable properties. Most setters raise PropertyChanged
 * only when the value really changes, and the event carries the old value in
 * ExPropertyChangedEventArgs. IsGroupTarget, GroupDimension and Distance are chained: switching
 * group mode adjusts the dimension, a dimension change resizes the Distance list, and any edit to
 * that list flips NeedRefreshDistance. IsPackageOfChanges is held true while such a cascade runs,
 * so listeners can see that the notifications belong to one batch. Clone returns a copy with its
 * own Distance collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Target.Model.UserUnits;

namespace SyreLio.ExperimentBaseTool.Model
{
    /// <summary>
    /// Модель тестирования одного элемента.
    /// </summary>
    public class SingleTestModel : ISingleTestModel, ITableRow, INotifyPropertyChanged, System.ICloneable
    {
        #region Properties

        private int _index;

        /// <summary>
        /// Индекс элемента в списке
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    var oldValue = _index;
                    _index = value;
                    OnPropertyChanged("Index", oldValue);
                }
            }
        }

        /// <summary>
        /// Has a private setter. It is raised to true only by IsGroupTarget and GroupDimension
        /// while they push dependent changes, then lowered again. Its notification passes null as
        /// the old value.
        /// </summary>
        private bool _isPackageOfChanges;

        /// <summary>
        /// Если установлено в моидфицирующийся, автоматическая подгонка не выполяняется.
        /// </summary>
        public bool IsPackageOfChanges
        {
            get { return _isPackageOfChanges; }
            private set
            {
                if (_isPackageOfChanges != value)
                {
                    _isPackageOfChanges = value;
                    OnPropertyChanged("IsPackageOfChanges", null);
                }
            }
        }

        /// <summary>
        /// ID теста
        /// </summary>
        public int TestID { get; set; }

        private string _testName;

        /// <summary>
        /// Выводимое имя теста
        /// </summary>
        public string TestName
        {
            get { return _testName; }
            set
            {
                if (_testName != value)
                {
                    var oldValue = _testName;
                    _testName = value;
                    OnPropertyChanged("TestName", oldValue);
                }
            }
        }

        private bool _isGroupTarget;

        /// <summary>
        /// Если установлено true - тестируется синхронизированное перемещение по координатам, в противном случае - перемещение по одной координате. 
        /// </summary>
        public bool IsGroupTarget
        {
            get { return _isGroupTarget; }
            set
            {
                if (_isGroupTarget != value)
                {
                    var oldValue = _isGroupTarget;
                    _isGroupTarget = value;
                    if (!_isGroupTarget) IsPackageOfChanges = true;
                    OnPropertyChanged("IsGroupTarget", oldValue);
                    // Turning group mode on raises the dimension only when it is below 2, so a
                    // dimension of 3 is kept. Turning it off always forces 1, and Distance is then
                    // trimmed to its first entry.
                    if (_isGroupTarget && GroupDimension < 2)
                    {
                        GroupDimension = 2;
                    }
                    else if (!_isGroupTarget)
                    {
                        GroupDimension = 1;
                        IsPackageOfChanges = false;
                    }
                }
            }
        }

        private int _groupDimension = 1;

        /// <summary>
        /// Определяет, перемещение по скольким осям будет происходить.
        /// </summary>
        public int GroupDimension
        {
            get { return _groupDimension; }
            set
            {
                if (_groupDimension != value)
                {
                    var oldValue = _groupDimension;
                    _groupDimension = value;
                    // isSet records whether this setter opened the batch itself. When
                    // IsGroupTarget has already raised the flag, the setter must leave it raised,
                    // and the caller lowers it.
                    var isSet = false;
                    if (!IsPackageOfChanges)
                    {
                        isSet = true;
                        IsPackageOfChanges = true;
                    }
                    OnPropertyChanged("GroupDimension", oldValue);
                    // The resize runs after the GroupDimension notification and inside the batch.
                    // The Distance replacement it may cause therefore reaches listeners while
                    // IsPackageOfChanges is still true.
                    SetDistanceListLengthByDimension();
                    if (isSet) IsPackageOfChanges = false;
                }
            }
        }

        private PositionDisplayUnits _positionUserUnit;

        /// <summary>
        /// Единица пользовательского отображения поиций в Current.Target
        /// </summary>
        public PositionDisplayUnits PositionUserUnit
        {
            get { return _positionUserUnit; }
            set
            {
                if (_positionUserUnit != value)
                {
                    var oldValue = _positionUserUnit;
                    _positionUserUnit = value;
                    OnPropertyChanged("PositionUserUnit", oldValue);
                }
            }
        }

        private VelocityDisplayUnits _velocityUserUnit;

        /// <summary>
        /// Единица пользовательского отображения скорости в Current.Target
        /// </summary>
        public VelocityDisplayUnits VelocityUserUnit
        {
            get { return _velocityUserUnit; }
            set
            {
                if (_velocityUserUnit != value)
                {
                    var oldValue = _velocityUserUnit;
                    _velocityUserUnit = value;
                    OnPropertyChanged("VelocityUserUnit", oldValue);
                }
            }
        }

        private double _relativePosition = 1000f;

        public double RelativePosition
        {
            get { return _relativePosition; }
            set
            {
                if (_relativePosition != value)
                {
                    var oldValue = _relativePosition;
                    _relativePosition = value;
                    OnPropertyChanged("RelativePosition", oldValue);
                }
            }
        }

        private double _velocity = 10000;
        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (_velocity != value)
                {
                    var oldValue = _velocity;
                    _velocity = value;
                    OnPropertyChanged("Velocity", oldValue);
                }
            }
        }

        private double _acceleration = 100000;
        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (_acceleration != value)
                {
                    var oldValue = _acceleration;
                    _acceleration = value;
                    OnPropertyChanged("Acceleration", oldValue);
                }
            }
        }

        private double _deceleration = 100000;
        public double Deceleration
        {
            get { return _deceleration; }
            set
            {
                if (_deceleration != value)
                {
                    var oldValue = _deceleration;
                    _deceleration = value;
                    OnPropertyChanged("Deceleration", oldValue);
                }
            }
        }

        private double _jerk = 2000000;
        public double Jerk
        {
            get { return _jerk; }
            set
            {
                if (_jerk != value)
                {
                    var oldValue = _jerk;
                    _jerk = value;
                    OnPropertyChanged("Jerk", oldValue);
                }
            }
        }

        /// <summary>
        /// Defaults to a single run.
        /// </summary>
        private int _repetitions = 1;
        /// <summary>
        /// Количество повторений теста.
        /// </summary>
        public int Repetitions
        {
            get { return _repetitions; }
            set
            {
                if (_repetitions != value)
                {
                    var oldValue = _repetitions;
                    _repetitions = value;
                    OnPropertyChanged("Repetitions", oldValue);
                }
            }
        }

        /// <summary>
        /// Starts with one zero entry, which matches the default GroupDimension of 1.
        /// SetDistanceListLengthByDimension keeps the entry count equal to GroupDimension.
        /// </summary>
        private ObservableCollection<double> _distance = new ObservableCollection<double>{0.0};

        public SingleTestModel()
        {
            // Subscribes the handler to the initial collection only. Every replacement collection
            // is subscribed in the Distance setter.
            _distance.CollectionChanged += Distance_CollectionChanged;
        }
        /// <summary>
        /// Расстояние перемещения
        /// </summary>
        public ObservableCollection<double> Distance {
            get { return _distance; }
            // Raises a notification on every assignment, with no equality check. The value must
            // not be null: _distance is replaced first, and the subscription on the next line
            // would then throw.
            set
            {
                var oldValue = _distance;
                _distance = value;
                // Subscribes the new collection, so that adding, removing or replacing items in it
                // flips NeedRefreshDistance.
                _distance.CollectionChanged += Distance_CollectionChanged;
                OnPropertyChanged("Distance", oldValue);
            }
        }

        /// <summary>
        /// Serves as a change signal for edits inside the Distance list, which do not replace the
        /// collection and so raise no Distance property notification.
        /// </summary>
        private bool _needRefreshDistance;

        /// <summary>
        /// Event provider property 
        /// </summary>
        public bool NeedRefreshDistance
        {
            get { return _needRefreshDistance; }
            // Raises a notification on every assignment. This matters because the handler below
            // toggles the value on each collection change.
            set
            {
                var oldValue = _needRefreshDistance;
                _needRefreshDistance = value;
                OnPropertyChanged("NeedRefreshDistance", oldValue);
            }
        }

        /// <summary>
        /// Example: GroupDimension 1 with Distance [5, 7, 9] gives [5]; GroupDimension 3 with
        /// Distance [5] gives [5, 0, 0]. When the count already matches, nothing happens. Both
        /// branches assign through the Distance setter, so listeners are notified and the new list
        /// gets the change handler.
        /// </summary>
        private void SetDistanceListLengthByDimension()
        {
            if (Distance.Count > GroupDimension)
            {
                var nDistance = Distance.Take(GroupDimension);
                Distance = new ObservableCollection<double>(nDistance);
            }
            if (Distance.Count < GroupDimension)
            {
                // new double[n] holds n zeros, so the missing axes are padded with zero distance.
                Distance = new ObservableCollection<double>(Distance.Concat((new List<double>(new double[GroupDimension - Distance.Count]))));
            }
        }

        private void Distance_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Toggling instead of setting true guarantees the value differs on each call, so every
            // collection change yields a notification whose old value is the previous flag.
            NeedRefreshDistance = !NeedRefreshDistance;
        }
        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Событие возникает при изменении любого из свойств, поддерживающих INotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Событие возникает при изменении любого из свойств, поддерживающих INotifyPropertyChanged.
        /// </summary>
        /// <param name="name">Имя свойства, которое было изменено.</param>
        /// <param name="oldValue">Объект со старым значением свойства</param>
        public void OnPropertyChanged(string name, object oldValue)
        {
            // Subscribers get the property name and its previous value. IsPackageOfChanges passes
            // null, and the Distance setter passes the replaced collection.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new ExPropertyChangedEventArgs(name, oldValue));
            }
        }
        #endregion


        #region Interface Implementations
        
        /// <summary>
        /// Gives the copy its own Distance collection, so edits to the copy's list do not touch
        /// this instance's list.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies every field shallowly. The remaining fields are numbers,
            // enums, bools and a string, so sharing them between the copies is harmless.
            var clone = (SingleTestModel)this.MemberwiseClone();
            // Assigning through the setter, rather than the field, also subscribes the copy's
            // Distance_CollectionChanged handler to the new collection.
            clone.Distance = new ObservableCollection<double>(Distance);
            return clone;
        }
        #endregion
    }
}
