/*
 * Keeps four linked error-table parameters (number of points, start position, interval and end
 * position) consistent with the rule end = start + (points − 1) × interval, and lets two of them
 * be locked at a time. The setters store the new value, rounding the doubles to four decimals, and
 * call CalculateValues. CalculateValues uses the locked pair and the name of the changed property
 * to derive the free parameters through the Calculate* helpers. Those helpers write back through
 * the public setters. The EndPosition setter re-enters CalculateValues, while BusyInCalculating
 * stops the other setters from recursing. When the parameters agree, IsInsertValuesChangedEvent is
 * raised, and locking a third parameter releases the older locked one.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.WPF;

namespace SyreLio.ErrorMapping.Model.Editing
{
    #region Class ErrorTableModel
    public class ErrorTableModel : ValidationViewModelBase, INotifyPropertyChanged
    {
        #region Private Properties

        private TabEnum _selectedTab;
        
        private bool _BusyInCalculating;
        /// <summary>
        /// Start position and interval are locked by default, which matches the FirstLockParam and
        /// SecondLockParam values set in the constructor.
        /// </summary>
        private bool _lockedStartPosition = true;
        private bool _lockedInterval = true;
        private bool _endPositionChangedByCode;
        private bool _lockedNumberOfPoints;
        private bool _lockedEndPosition;
        private bool _insertValuesFlag;

        /// <summary>
        /// The calculation methods read these backing fields directly, so reading them does not
        /// trigger any setter logic.
        /// </summary>
        protected int _numberOfPoint;
        protected double _startPosition;
        protected double _interval;
        protected double _endPosition;

        /// <summary>
        /// Every calculation uses this interval value. The Interval setter keeps it equal to
        /// _interval, both rounded to four decimals.
        /// </summary>
        private double _intervalToCalculate;

        private bool _paramsLegal;

        /// <summary>
        /// Raised by ThrowEventBuildTable, and by InsertValues, when the four parameters already
        /// agree.
        /// </summary>
        public EventHandler IsInsertValuesChangedEvent;

        public EventHandler IsParamsLegalChangedEvent;
        #endregion 

        #region Constructor

        public ErrorTableModel()
        {
            InsertValuesFlag = true;
            // The interval is still zero here, so this assignment leaves ParamsLegal false and
            // CalculateValues returns at once.
            NumberOfPoint = 1;
            // This order must match the two lock flags that start as true; ArrangeLockedParams
            // relies on this pair naming exactly the locked parameters.
            FirstLockParam = LockErrTblEnum.StartPosition;
            SecondLockParam = LockErrTblEnum.Interval;
        }

        #endregion

        #region Public Properties
        public TabEnum SelectedTab 
        {
            get
            {
                return _selectedTab;
            }
            set
            {
                _selectedTab = value;
                this.OnPropertyChanged("SelectedTab");
            }
        }
        /// <summary>
        /// True while CalculateValues runs. While it is set, the NumberOfPoint, StartPosition and
        /// Interval setters skip recalculation. ThrowEventBuildTable and the last steps of
        /// CalculateValues clear it.
        /// </summary>
        public bool BusyInCalculating
        {
            get
            {
                return _BusyInCalculating;
            }
            set
            {
                _BusyInCalculating = value;
            }
        }

        /// <summary>
        /// FirstLockParam is the older of the two locked parameters and is the one released when a
        /// third is locked; SecondLockParam is the most recently locked.
        /// </summary>
        public LockErrTblEnum FirstLockParam { get; set; }

        public LockErrTblEnum SecondLockParam { get; set; }

        /// <summary>
        /// Set to true only when CalculateValues had to force the end position to fit the other
        /// three values; every CalculateValues call clears it first.
        /// </summary>
        public bool EndPositionChangedByCode
        {
            get
            {
                return _endPositionChangedByCode;
            }
            set
            {
                if (_endPositionChangedByCode != value)
                {
                    _endPositionChangedByCode = value;
                    OnPropertyChanged("EndPositionChangedByCode");
                }
            }
        }

        /// <summary>
        /// Setting a lock to true calls ArrangeLockedParams after the field is stored. Setting it
        /// to false only clears the flag and leaves the lock pair unchanged.
        /// </summary>
        public bool LockedNumberOfPoints
        {
            get
            {
                return _lockedNumberOfPoints;
            }
            set
            {
                if (_lockedNumberOfPoints != value)
                {
                    _lockedNumberOfPoints = value;

                    if (_lockedNumberOfPoints)
                        ArrangeLockedParams(LockErrTblEnum.NumberOfPoints);
                   
                    OnPropertyChanged("LockedNumberOfPoints");
                }
            }
        }

        public bool LockedStartPosition
        {
            get
            {
                return _lockedStartPosition;
            }
            set
            {
                if (_lockedStartPosition != value)
                {
                    _lockedStartPosition = value;

                    if (_lockedStartPosition)
                        ArrangeLockedParams(LockErrTblEnum.StartPosition);
                   
                    OnPropertyChanged("LockedStartPosition");
                }
            }
        }

        public bool LockedInterval
        {
            get
            {
                return _lockedInterval;
            }
            set
            {
                if (_lockedInterval != value)
                {
                    _lockedInterval = value;

                    if (_lockedInterval)
                        ArrangeLockedParams(LockErrTblEnum.Interval);
                   
                    OnPropertyChanged("LockedInterval");                        
                }
            }
        }

        public bool LockedEndPosition
        {
            get
            {
                return _lockedEndPosition;
            }
            set
            {
                if (_lockedEndPosition != value)
                {
                    _lockedEndPosition = value;
                   
                    if(_lockedEndPosition)           
                        ArrangeLockedParams(LockErrTblEnum.EndPosition);
                   
                    OnPropertyChanged("LockedEndPosition");
                }
            }
        }

        /// <summary>
        /// When false, CalculateValues returns without changing anything and InsertValues does
        /// nothing.
        /// </summary>
        public bool InsertValuesFlag
        {
            get
            {
                return _insertValuesFlag;
            }
            set
            {
                _insertValuesFlag = value;
            }
        }
        /// <summary>
        /// Tells InsertValues which way to work: true derives the count from the end, false derives
        /// the end from the count. A changed EndPosition sets it; the other setters clear it.
        /// </summary>
        private bool ChangedEndPosition { get; set; }

        public int NumberOfPoint
        {
            get
            {
                return _numberOfPoint;
            }
            set
            {
                // Assigning the current count again does not recalculate, but it sets
                // ChangedEndPosition, so the next InsertValues derives the count from the end.
                if (_numberOfPoint != value)
                {
                    _numberOfPoint = value;     
                    ChangedEndPosition = false;
                    IsParamsLegal();
                    this.OnPropertyChanged("NumberOfPoint");
                    if (!BusyInCalculating)
                        CalculateValues("NumberOfPoint");
                    // The count is reported with a null value, while StartPosition passes its
                    // rounded value.
                    OnParameterChanged("PC[5]",null);
                }
                else
                    ChangedEndPosition = true;
              
            }
        }

        public virtual double StartPosition
        {
            get
            {
                return _startPosition;
            }
            set
            {
                if (_startPosition != value)
                {
                    // Stored at four decimals, so for example 1.23456 is kept as 1.2346.
                    _startPosition = Math.Round(value, 4);
                    ChangedEndPosition = false;
                    this.OnPropertyChanged("StartPosition");
                    if (!BusyInCalculating)
                        CalculateValues("StartPosition");
                    OnParameterChanged("PC[7]", _startPosition);
                }
            }
        }


        public virtual double Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                if (_interval != value)
                {
                    _interval = Math.Round(value, 4);
                    // Updated before CalculateValues because the calculation reads
                    // _intervalToCalculate. This also re-checks ParamsLegal.
                    IntervalToCalculate = Math.Round(value, 4);
                   
                    if (!BusyInCalculating)
                        CalculateValues("Interval");

                    this.OnPropertyChanged("Interval");
                    OnParameterChanged("", null);
                }
            }
        }

        public virtual double EndPosition
        {
            get
            {
                return _endPosition;
            }
            set
            {
                if (_endPosition != value)
                {
                    // A changed end marks the end as the source for InsertValues; assigning the
                    // same value clears the mark.
                    ChangedEndPosition = true;
                    _endPosition = Math.Round(value, 4);
                    
                    this.OnPropertyChanged("EndPosition");
                    // Unlike the other setters, this call is not guarded by BusyInCalculating.
                    // Every end position written by a Calculate* helper therefore re-enters
                    // CalculateValues, which finds the values consistent and raises the build
                    // event.
                    CalculateValues("EndPosition");
                }
                else
                    ChangedEndPosition = false;
            }
        }

        #region Properties (UI)

        public double IntervalToCalculate
        {
            get
            {
                return _intervalToCalculate;
            }
            set
            {
                // The comparison uses the unrounded value; the stored value is rounded to four
                // decimals and then validated.
                if (_intervalToCalculate != value)
                {
                    _intervalToCalculate = Math.Round(value, 4);
                    IsParamsLegal();
                    ChangedEndPosition = false;
                }
            }
        }

        public bool ParamsLegal
        {
            get
            {
                return _paramsLegal;
            }
            set
            {
                if (_paramsLegal != value)
                {
                    _paramsLegal = value;
                    // The event fires only when legality actually flips, not on every check.
                    if (IsParamsLegalChangedEvent != null)
                        IsParamsLegalChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        #endregion
        #endregion
        #region Private Methods

        /// <summary>
        /// Keeps the lock pair at two. If the pair is (StartPosition, Interval) and EndPosition
        /// gets locked, LockedStartPosition is cleared and the pair becomes (Interval,
        /// EndPosition).
        /// </summary>
        private void ArrangeLockedParams(LockErrTblEnum ParamToLock)  
        {
            // Re-locking a parameter that is already in the pair only makes it the newest one, so
            // nothing is released.
            if (ParamToLock == FirstLockParam || ParamToLock == SecondLockParam)
            {
                FirstLockParam = ParamToLock == FirstLockParam ? SecondLockParam : FirstLockParam;
                SecondLockParam = ParamToLock;
                return;
            }

            switch (FirstLockParam)
            {
                case LockErrTblEnum.NumberOfPoints:                 
                    // Clearing a lock does not call back into this method, because the setters
                    // arrange the pair only when a lock is set to true.
                    LockedNumberOfPoints = false;
                    break;
                
                case LockErrTblEnum.Interval:                 
                    LockedInterval = false;                
                    break;
                
                case LockErrTblEnum.StartPosition:
                    LockedStartPosition = false;                
                    break;
               
                case LockErrTblEnum.EndPosition:
                    LockedEndPosition = false;
                    break;                
            }
            
            FirstLockParam = SecondLockParam;            
            SecondLockParam = ParamToLock;                
        }

        /// <summary>
        /// Prepares InsertValues to derive the end from the count on its next call.
        /// </summary>
        public void SetFlagsToInsert()
        {
            InsertValuesFlag = true;
            ChangedEndPosition = false;
        }
        #region InsertValues
        /// <summary>
        /// Reconciles the end position with start, count and interval. Agreement is judged at two
        /// decimals, where CalculateValues uses four. When the values already agree, the method
        /// raises IsInsertValuesChangedEvent.
        /// </summary>
        public void InsertValues()
        {
            if (InsertValuesFlag)
            {
                #region EndPosition
                if (_endPosition != 0)
                {
                    #region IntervalToCalculate || NumberOfPoint
                    if (_intervalToCalculate != 0 && _numberOfPoint != 0 )
                    {
                        // Both sides are rounded to two decimals, so an end that differs only in
                        // the third decimal counts as consistent.
                        if (Math.Round(_startPosition + (_numberOfPoint - 1) * (Math.Round(_intervalToCalculate, 2)), 2) == Math.Round(_endPosition, 2))
                        {
                            if (IsInsertValuesChangedEvent != null)
                                IsInsertValuesChangedEvent(this, EventArgs.Empty);
                            return;
                        }
                        else
                        {
                            if (ChangedEndPosition)
                            {
                                // pointCount truncates, and x and y are the grid points just below and
                                // above the end. The count rounds up only when y is nearer and the
                                // end is positive. For example, with start 0 and interval 2: an
                                // end of 9 gives pointCount 5, x 8 and y 10; the distances tie, so the
                                // count is 5. An end of 9.5 gives 6.
                                int pointCount = (int)((_endPosition - _startPosition) / _intervalToCalculate + 1);
                                var x = _startPosition + (pointCount - 1) * _intervalToCalculate;
                                var y = _startPosition + pointCount * _intervalToCalculate;

                                if (Math.Abs(y - _endPosition) < Math.Abs(_endPosition - x) && _endPosition > 0)
                                    NumberOfPoint = pointCount + 1;
                                else
                                    NumberOfPoint = pointCount;
                            }
                            else
                                EndPosition = _startPosition + (_numberOfPoint - 1) * _intervalToCalculate;
                        }
                    }
                    #endregion
                }
                else
                {
                    // With a zero end, the check is an exact comparison without rounding, for
                    // example start 0 with a count of 1.
                    if (_endPosition == _startPosition + ((_numberOfPoint - 1) * _intervalToCalculate))
                    {
                        if (IsInsertValuesChangedEvent != null)
                            IsInsertValuesChangedEvent(this, EventArgs.Empty);
                        return;        
                    }
                }
                #region Zero
                // A count or interval of zero cannot define a grid, so any nonzero end is reset to
                // zero.
                if (_numberOfPoint == 0 || _intervalToCalculate == 0)
                {
                    if (_endPosition != 0)
                    {
                        EndPosition = 0;
                        return;
                    } 
                }                
                #endregion

                #region NumberOfPoint
                // This step is also reached after the count was derived from the end above, and it
                // then sets the end from the new count.
                if (_numberOfPoint != 0 && _intervalToCalculate != 0)
                {
                    EndPosition = _startPosition + (_numberOfPoint - 1) * _intervalToCalculate;
                    return;
                }

                #endregion

                #region IntervalToCalculate
                if (_endPosition != 0 && _intervalToCalculate != 0)
                    NumberOfPoint = (int)(Math.Abs(_endPosition - _startPosition) / Math.Abs(_intervalToCalculate)) + 1;

                #endregion
                #endregion
            }           
        }
        #endregion
        #region IsParamsLegal
        private void IsParamsLegal()
        {
            // The interval may be negative; only zero is rejected, together with a count below 1.
            if (_intervalToCalculate == 0 || _numberOfPoint <= 0)
            {
                ParamsLegal = false;
                return;
            }
            ParamsLegal = true;
        }
        #endregion

        /// <summary>
        /// With zeroPadding, errorTbl must have two fewer points and start one of its own intervals
        /// later. For example, start 0, interval 2 and 7 points matches start 2, interval 2 and 5
        /// points. errorTbl must not be null.
        /// </summary>
        public bool EqualsErrorTable(ErrorTableModel errorTbl, bool zeroPadding)
        {
            if (zeroPadding)
            {
                // The sum is done in decimal so that binary rounding does not break the match; for
                // example, 0.1 + 0.2 compares equal to 0.3.
                if (errorTbl.Interval == Interval && errorTbl.NumberOfPoint == NumberOfPoint - 2 &&
                      errorTbl.StartPosition == (double)((decimal)StartPosition + (decimal)errorTbl.IntervalToCalculate))
                    return true;
            }
            else
            {
                if (errorTbl.Interval == Interval && errorTbl.NumberOfPoint == NumberOfPoint &&
                     errorTbl.StartPosition == StartPosition)
                    return true;
            }

        return false;
        }
        #region CalculateNumberOfPoints

        /// <summary>
        /// Uses the same rounding rule as the ChangedEndPosition branch of InsertValues. With start
        /// 0, interval 2 and end 7, pointCount is 4, x is 6 and y is 8; the distances tie, so the
        /// count stays 4. An end of zero or below never rounds up.
        /// </summary>
        private void CalculateNumberOfPoints()
        {
            if (_intervalToCalculate != 0)
            {
                int pointCount = (int)((_endPosition - _startPosition) / _intervalToCalculate + 1);
                var x = _startPosition + (pointCount - 1) * _intervalToCalculate;
                var y = _startPosition + pointCount * _intervalToCalculate;
                if (Math.Abs(y - _endPosition) < Math.Abs(_endPosition - x) && _endPosition > 0)
                    NumberOfPoint = pointCount + 1;
                else
                    NumberOfPoint = pointCount;
            }
        }
        #endregion
        #region CalculateEndPosition

        private void CalculateEndPosition()
        {

            // Without a usable count and interval, the end falls back to zero. Either way the
            // EndPosition setter runs and re-enters CalculateValues.
            if (_numberOfPoint != 0 && _intervalToCalculate != 0)            
                this.EndPosition = _startPosition + (_numberOfPoint - 1) * _intervalToCalculate;
            else
                EndPosition = 0;
        }
        #endregion
        #region CalculateStartPosition

        private void CalculateStartPosition()
        {
            // Nothing changes when the count or the interval is zero.
            if (_numberOfPoint != 0 && _intervalToCalculate != 0)
                StartPosition = _endPosition - (_numberOfPoint - 1) * _intervalToCalculate;
        }
        #endregion

        #region CalculateInterval
        protected virtual void CalculateInterval()
        {
            // Needs at least two points to avoid dividing by zero, and a nonzero end. For example,
            // start 0, end 10 and 5 points gives an interval of 2.5, which goes through the
            // Interval setter.
            if (_numberOfPoint > 1 && _endPosition != 0)
                Interval = (_endPosition - _startPosition) / (_numberOfPoint - 1);
        }
        #endregion
        #region CalculateValues

        /// <summary>
        /// Derives the unlocked parameters after propChanged was edited. For example, with start
        /// and interval locked at 0 and 2, setting the count to 5 calls CalculateEndPosition. That
        /// sets the end to 8, and the nested call from the EndPosition setter raises the build
        /// event.
        /// </summary>
        protected void CalculateValues(string propChanged)
        {
            // Saved so the last step can tell whether this pass moved the end position.
            double tmpEndPosValue = EndPosition;
            EndPositionChangedByCode = false;

            BusyInCalculating = true;

            // Nothing can be derived from a zero interval or a count below 1, or while inserting
            // is switched off.
            if (_intervalToCalculate == 0 || _numberOfPoint <= 0 || !InsertValuesFlag)
            {
                BusyInCalculating = false;
                return;
            }

            else if (Math.Round(_startPosition + (_numberOfPoint - 1) * (Math.Round(_intervalToCalculate, 4)), 4) == Math.Round(_endPosition, 4))
            {
                // Already consistent at four decimals. ThrowEventBuildTable clears the busy flag
                // before raising the event.
                this.ThrowEventBuildTable();
                return;
            }

            #region Number Of Points

            // Each block needs two different lock flags. When exactly two locks are set, only one
            // block runs; with fewer than two, none runs and the step below derives the end
            // position.
            if (LockedNumberOfPoints && LockedStartPosition)
            {
                if (propChanged == "EndPosition")
                    CalculateInterval();
                else
                    CalculateEndPosition();
            }

            if (LockedNumberOfPoints && LockedInterval)
            {
                if (propChanged == "EndPosition")
                    CalculateStartPosition();
                else
                    CalculateEndPosition();
            }

            if (LockedNumberOfPoints && LockedEndPosition)
            {
                if (propChanged == "StartPosition")
                    CalculateInterval();
                else
                    CalculateStartPosition();
            }
            #endregion
            #region Start Position
            if (LockedStartPosition && LockedInterval)
            {
                if (propChanged == "EndPosition")
                    CalculateNumberOfPoints();
                else
                    CalculateEndPosition();            
            }
            if (LockedStartPosition && LockedEndPosition)
            {
                if (propChanged == "NumberOfPoint")
                    CalculateInterval();
                else
                    CalculateNumberOfPoints();
            }
            #endregion

            #region Interval
            if (LockedInterval && LockedEndPosition)
            {
                if (propChanged == "NumberOfPoint")
                    CalculateStartPosition();
                else
                    CalculateNumberOfPoints();
            }
            #endregion

            // If the helpers did not reach agreement, the end is forced from the other three
            // values.
            if (Math.Round(_startPosition + (_numberOfPoint - 1) * (Math.Round(_intervalToCalculate, 4)), 4) != Math.Round(_endPosition, 4))
            {
                this.BusyInCalculating = false;
                this.EndPosition = _startPosition + (_numberOfPoint - 1) * _intervalToCalculate;
                // Set after the assignment because the nested CalculateValues call from the
                // EndPosition setter clears this flag at its start.
                this.EndPositionChangedByCode = true;
            }
            else if (propChanged == "EndPosition" || tmpEndPosValue == this.EndPosition)
            {
                // Raised when the end itself was edited, or when this pass left the end unchanged.
                this.ThrowEventBuildTable();
                return;
            }

            this.BusyInCalculating = false;   
        }
        #endregion
        #region ThrowEvents
        /// <summary>
        /// Clears the busy flag before notifying, so values that handlers set go through the full
        /// recalculation.
        /// </summary>
        public virtual void ThrowEventBuildTable()
        {
            BusyInCalculating = false;

            if (IsInsertValuesChangedEvent != null)
                IsInsertValuesChangedEvent(this, EventArgs.Empty);
        }
        #endregion
        #region CalculateValusByDefault

        /// <summary>
        /// Derives the end from the count and the interval, as if the start had been edited.
        /// </summary>
        public void CalculateValuesByDefault()
        {
            CalculateEndPosition();
        }
        #endregion

        #region Create Table/Call Event
        /// <summary>
        /// Requires a positive interval, which is stricter than IsParamsLegal, where a negative
        /// interval is accepted.
        /// </summary>
        public void CreateTableCallEvent()
        {
            if (_intervalToCalculate > 0 && _numberOfPoint > 0)
                ThrowEventBuildTable();
        }
        #endregion
        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
        #region ParameterChanged Event

        public event ParameterChangedEventHandler ParameterChanged;

        /// <summary>
        /// The handler receives the parameter name and value directly, without a sender.
        /// </summary>
        protected void OnParameterChanged(string ChangedParamName, Object value)
        {
            if (ParameterChanged != null)
            {
                ParameterChanged(ChangedParamName, value);
            }
        }
        #endregion
    }
    #endregion
}
