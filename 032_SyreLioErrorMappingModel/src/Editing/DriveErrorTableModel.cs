/*
 * Keeps a drive error table in line with a modulo axis: in modulo editing the start is pinned to
 * 0, and the point count, interval exponent and end position are worked out from the rollover
 * position and a point limit. The setters for MaxNumberOfPoints, RollOverPosition and IsModulo,
 * and the Interval setter in modulo editing, call CalculateParamsOnModuloState. That method sets
 * BusyInCalculating so the property writes it makes cannot re-enter it. In the Editing tab,
 * Interval holds an exponent and IntervalToCalculate holds the step 2^exponent, and a changed
 * exponent is sent as "PC[6]".
 */
using System;

namespace SyreLio.ErrorMapping.Model.Editing
{
    public class DriveErrorTableModel : ErrorTableModel
    {
        // Event throwed for update the errTab dataModel
        public EventHandler DriveErrTblValuesChangedEvent;

        public event WarningModuloMode SendWarningModuloMode;

        private int _maxNumberOfPoints = 0;
        private double _rollOverPosition = 0;
        private bool _isModulo = false;

        public DriveErrorTableModel()
        {
            this.Interval = 3;
            this.SelectedTab = TabEnum.Editing;
            // Assigning false still runs CalculateParamsOnModuloState, which returns at once
            // because modulo is off.
            this.IsModulo = false;
        }

        /// <summary>
        /// number of points for the drive array mapped
        /// </summary>
        public int MaxNumberOfPoints
        {
            get { return _maxNumberOfPoints; }
            set
            {
                // Only a real change triggers the modulo recalculation.
                if (_maxNumberOfPoints != value)
                {
                    _maxNumberOfPoints = value;
                    this.CalculateParamsOnModuloState();
                }
            }
        }

        /// <summary>
        /// endPosition of drive mapping
        /// </summary>
        public double RollOverPosition
        {
            get { return _rollOverPosition; }
            set
            {
                // There is no equality check here, so every assignment recalculates and notifies.
                _rollOverPosition = value;
                this.CalculateParamsOnModuloState();
                OnPropertyChanged("RollOverPosition");
            }
        }

        /// <summary>
        /// modulo state [True or False]
        /// </summary>
        public bool IsModulo
        {
            get { return _isModulo; }
            set
            {
                _isModulo = value;
                // Turning modulo on locks the interval and the start position; turning it off
                // leaves both locks as they were.
                if (_isModulo)
                {
                    this.LockedInterval = true;
                    this.LockedStartPosition = true;
                }

                this.CalculateParamsOnModuloState();

                OnPropertyChanged("IsModulo");
            }
        }

        /// <summary>
        /// Interval between two consecutive points
        /// </summary>
        public override double Interval
        {
            get
            {
                return base.Interval;
            }
            set
            {
                if (_interval != value)
                {
                    double oldInterval = _interval;
                    if (this.SelectedTab == TabEnum.Editing)
                    {
                        // In Editing the value is an exponent: only values strictly between 2 and
                        // 32 are kept, after flooring, so 5.7 gives exponent 5 and a step of 32.
                        // An out-of-range value leaves _interval unchanged, but the notification
                        // and recalculation below still run.
                        if (value > 2 && value < 32)
                        {
                            double powInt = Math.Floor(value);
                            _interval = powInt;
                            IntervalToCalculate = Math.Pow(2, powInt);
                        }
                    }
                    else
                    {
                        _interval = value;
                        IntervalToCalculate = value;
                    }

                    OnPropertyChanged("Interval");

                    // In modulo editing the modulo recalculation takes the place of
                    // CalculateValues; otherwise CalculateValues runs only when no calculation is
                    // already in progress.
                    if (this.IsModulo && this.SelectedTab == TabEnum.Editing)
                    {
                        this.CalculateParamsOnModuloState();
                    }
                    else if (!BusyInCalculating)
                    {
                        CalculateValues("Interval");
                    }

                    //send to drive of new Interval param value
                    if (oldInterval != _interval)
                    {
                        // A rejected value leaves _interval equal to oldInterval, so only an
                        // accepted change is sent.
                        OnParameterChanged("PC[6]", _interval);
                    }
                }
            }
        }

        /// <summary>
        /// First position of the error table [In modulo editing the start position is fixed to 0]
        /// </summary>
        public override double StartPosition
        {
            get
            {
                return base.StartPosition;
            }
            set
            {
                double startPos = value;

                // Modulo editing discards the incoming value and uses 0.
                if (this.IsModulo && this.SelectedTab == TabEnum.Editing)
                {
                    // Manage the modulo case
                    startPos = 0;
                }

                base.StartPosition = startPos;
            }
        }

        /// <summary>
        /// Called for calculate the new Interval if not in notEditMode
        /// </summary>
        protected override void CalculateInterval()
        {
            if (this.SelectedTab == TabEnum.Editing)
            {
                //according with the formula:
                //******************************************
                // Pta = (parEP-parSP)/(parNP-1)
                // Fta = FIX(Pta)/parNS
                // parIS = FIX((LOG(Fta))/(LOG(2)))
                // parEP = parSP+((parNP-1)*PARSI(parIS)); //PARSI = (2^4)PTA
                //******************************************

                if (_numberOfPoint != 0 && _endPosition != 0)
                {
                    // For example, start 0, end 1000 and 11 points give pta 100; log2(100) is
                    // about 6.64, which rounds to 7, giving a step of 128.
                    int pta = (int)Math.Round((_endPosition - _startPosition) / (_numberOfPoint - 1));

                    int inervalStep = (int)Math.Round(Math.Log(pta, 2));

                    // This goes through the Interval setter, so the 2..32 range check and the
                    // "PC[6]" send apply. The end position is not recomputed here.
                    Interval = inervalStep;

                    // lascio al controllo della pagina il ricalcolo della endPosition con proprità modificata
                    return;
                }

            }
            else
            {
                base.CalculateInterval();
            }
        }

        private void CalculateParamsOnModuloState()
        {
            // Runs only in modulo editing, only when InsertValuesFlag is set, and not while a
            // calculation is already in progress.
            if (this.IsModulo && this.SelectedTab == TabEnum.Editing && !BusyInCalculating && InsertValuesFlag)
            {
                BusyInCalculating = true;

                // Kept so that an unchanged end position can still force the table build below.
                double oldEndPos = this.EndPosition;

                // Set StartPosition = 0
                this.StartPosition = 0;
                int pointsInModulo = 0;

                // When one step already exceeds the rollover, two points spanning a single step
                // cover it.
                if (this.IntervalToCalculate > this.RollOverPosition)
                {
                    // Always NumPoints = 2
                    this.NumberOfPoint = 2;

                    // Endposition = Interval
                    this.EndPosition = this.IntervalToCalculate;

                    BusyInCalculating = false;
                }
                else
                {
                    // calculate number of points in modulo
                    pointsInModulo = this.CalculatePointsInModulo();

                    if (pointsInModulo <= this.MaxNumberOfPoints)
                    {
                        // Is compatible with MaxPoints
                        this.NumberOfPoint = pointsInModulo;
                    }
                    else
                    {
                        // The exponent is chosen so that the current point count, at most
                        // MaxNumberOfPoints, covers the rollover, rounded up one step when
                        // (points-1)*2^exp falls short.
                        int points = Math.Min(this.NumberOfPoint, this.MaxNumberOfPoints);
                        // For example, rollover 1000 and 10 usable points give calcPta 111;
                        // log2(111) is about 6.79, which rounds to 7. Since 9*128 = 1152 is not
                        // below 1000, the exponent stays 7.
                        double calcPta = (int)(this.RollOverPosition / (points - 1));
                        int inervalStep = (int)Math.Round(Math.Log(calcPta, 2));

                        if (((points - 1) * (Math.Pow(2, inervalStep))) < this.RollOverPosition)
                        {
                            inervalStep += 1;
                        }

                        if (SendWarningModuloMode != null)
                            SendWarningModuloMode(inervalStep, ArrayMappedEnum.ET);

                        // The setter calls CalculateParamsOnModuloState again, which returns at
                        // once because BusyInCalculating is still set; the new exponent is still
                        // sent as "PC[6]".
                        Interval = inervalStep;

                        // ricalcolo i punti
                        pointsInModulo = this.CalculatePointsInModulo();
                        this.NumberOfPoint = pointsInModulo;
                    }

                    // The end is the last grid point counted from 0, so it is at or beyond the
                    // rollover: with 9 points and step 128 it is 1024.
                    this.EndPosition = (this.NumberOfPoint - 1) * this.IntervalToCalculate;
                }

                if (oldEndPos == this.EndPosition)
                {
                    // forzo il ricalcolo altrimenti non vengono distribuiti i valori
                    ThrowEventBuildTable();
                }
            }
        }

        private int CalculatePointsInModulo()
        {
            // Counts grid points from 0 up to the first multiple of the step at or past the
            // rollover. For example, rollover 1024 with step 128 gives 8+1 = 9 points, and
            // rollover 1000 with step 128 gives 7+1+1 = 9 points.
            double calcImp = Math.Floor((this.RollOverPosition / this.IntervalToCalculate));
            calcImp++;

            if (((this.RollOverPosition % this.IntervalToCalculate) != 0))
            {
                calcImp++;
            }

            return Convert.ToInt32(calcImp);
        }

        public override void ThrowEventBuildTable()
        {
            // The busy flag is cleared first so that calculations started by the event handlers
            // are not blocked; the drive event is raised before the base build.
            BusyInCalculating = false;

            if (DriveErrTblValuesChangedEvent != null)
            {
                DriveErrTblValuesChangedEvent(this, EventArgs.Empty);
            }
            base.ThrowEventBuildTable();
        }
    }
}
