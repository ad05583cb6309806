/*
 * Editing models for spline-based path tables, layered on a shared path-table base that supplies
 * the table type, the absolute position and time flags, the curve style, change notification and
 * row creation. The spline layer toggles between online spline and point-to-point defaults. The
 * position-time layer stamps a time onto each new row according to its timing mode. The
 * position-only layer adds a constant-velocity setting. Motion limits sit in a separate plain
 * holder with no notifications.
 */
using System;


namespace SyreLio.PathEditor.Model
{
  #region SplinesTableEditingModel

  /// <summary>
  /// Holds spline motion limits and smoothing factors, and re-applies curve defaults whenever the
  /// online-spline flag flips.
  /// </summary>
  public class SplinesTableEditingModel : PathTableEditingModel
  {

    #region Fields - Private :3

    private bool _onlineSpline;
    private double _maxVelocity;
    private double _maxAcceleration;
    private double _maxDeceleration;
    private double _maxJerk;
    private double _smoothFactorAcc;
    private double _smoothFactorDec;
    #endregion

    #region Constructors :2

    public SplinesTableEditingModel()
      : base()
    {
      // _onlineSpline starts false, so every new instance gets the point-to-point defaults:
      // absolute positions, relative times and a third-order curve.
      OnlineSplineChanged();
    }

    public SplinesTableEditingModel(TableTypeEnum tableType)
      : base(tableType)
    {
      OnlineSplineChanged();
    }

    #endregion

    #region Properties :6

    public bool OnlineSpline
    {
      get { return _onlineSpline; }
      set
      {
        if (_onlineSpline != value)
        {
          _onlineSpline = value;
          RaisePropertyChanged("OnlineSpline");
          // Defaults are re-applied only on a real change, after listeners have been told the flag
          // changed.
          OnlineSplineChanged();
        }
      }
    }

    public double MaxVelocity
    {
      get { return _maxVelocity; }
      set
      {
        if (_maxVelocity != value)
        {
          _maxVelocity = value;
          RaisePropertyChanged("MaxVelocity");
        }
      }
    }
    public double MaxAcceleration
    {
      get { return _maxAcceleration; }
      set
      {
        if (_maxAcceleration != value)
        {
          _maxAcceleration = value;
          RaisePropertyChanged("MaxAcceleration");
        }
      }
    }
    public double MaxDeceleration
    {
      get { return _maxDeceleration; }
      set
      {
        if (_maxDeceleration != value)
        {
          _maxDeceleration = value;
          RaisePropertyChanged("MaxDeceleration");
        }
      }
    }
    public double MaxJerk
    {
      get { return _maxJerk; }
      set
      {
        if (_maxJerk != value)
        {
          _maxJerk = value;
          RaisePropertyChanged("MaxJerk");
        }
      }
    }
    public double SmoothFactorAcc
    {
      get { return _smoothFactorAcc; }
      set
      {
        if (_smoothFactorAcc != value)
        {
          _smoothFactorAcc = value;
          RaisePropertyChanged("SmoothFactorAcc");
        }
      }
    }
    public double SmoothFactorDec
    {
      get { return _smoothFactorDec; }
      set
      {
        if (_smoothFactorDec != value)
        {
          _smoothFactorDec = value;
          RaisePropertyChanged("SmoothFactorDec");
        }
      }
    }

    #endregion

    #region Methods - Private :1

    /// <summary>
    /// Either branch overwrites CurveStyle, so a curve style chosen earlier is replaced each time
    /// OnlineSpline changes.
    /// </summary>
    private void OnlineSplineChanged()
    {
      if (OnlineSpline)//turn to spline (online)
      {
        CurveStyle = CurveStyleEnum.Polynomic5;
        // Position tables in online mode are also forced to the constant-velocity spline type.
        if (TableType == TableTypeEnum.Position)
        {
          (this as P_TableEditingModel).SplineType = P_SplineTypeEnum.ConstantVel;
        }
      }
      else//turn to point2point
      {
        AbsolutePosition = true;
        AbsoluteTime = false;
        CurveStyle = CurveStyleEnum.Polynomic3;
      }
    }

    #endregion

  }
  #endregion

  #region PT_TableEditingModel

  /// <summary>
  /// Position-time table whose rows get times from a fixed gap, or 0 for variable timing.
  /// </summary>
  public class PT_TableEditingModel : SplinesTableEditingModel
  {

    #region Fields - Private :2

    private PT_SplineTypeEnum _splineType;
    private double _timeGap;

    #endregion

    #region Constructors :2

    public PT_TableEditingModel()
      : base()
    {
      // Explicitly initialized to false in both constructors.
      TimeGapChangingTime = false;
    }

    public PT_TableEditingModel(TableTypeEnum tableType)
      : base(tableType)
    {
      TimeGapChangingTime = false;
    }

    #endregion

    #region Properties :3

    public bool TimeGapChangingTime
    {
      get;
      set;
    }

    public PT_SplineTypeEnum SplineType
    {
      get { return _splineType; }
      set
      {
        if (_splineType != value)
        {
          _splineType = value;
          RaisePropertyChanged("SplineType");
          // Switching timing mode clears the gap, which fires the TimeGap notifications when the
          // old gap was non-zero.
          TimeGap = 0;
        }
      }
    }

    /// <summary>
    /// Spacing between rows used in fixed-time mode.
    /// </summary>
    public double TimeGap
    {
      get { return _timeGap; }
      set
      {
        if (_timeGap != value)
        {
          _timeGap = value;
          RaisePropertyChanged("TimeGap");
          // Besides the standard notification, the base class's own named event is raised, if
          // anyone subscribed.
          if (PropetyChangedEvent != null)
            PropetyChangedEvent(this, "TimeGap");
        }
      }
    }

    #endregion

    #region Methods - Public :1

    /// <summary>
    /// Builds the row through the base class, then sets its Time from the timing mode and the
    /// absolute-time flag.
    /// </summary>
    public override PathTableRowModel CreateNewRow()
    {
      PathTableRowModel row = base.CreateNewRow();

      if (this.SplineType == PT_SplineTypeEnum.FixedTime)
      {
        if (AbsoluteTime)
        {
          // Absolute times grow with the row index, starting at 0 for index 1. For example, index
          // 3 with a gap of 0.5 gives 1.0.
          row.Time = (row.Index - 1) * TimeGap;
        }
        else
        {
          // Relative times give every row the same gap as its increment from the previous row.
          row.Time = TimeGap;
        }
        // A time derived from the gap is treated as consistent, so the row's error flag is
        // cleared. The variable-time branch leaves the flag as the base class set it.
        row.TimePosConsistentError = false;
      }
      else
      {
        row.Time = 0;
      }


      return row;
    }

    #endregion

  }
  #endregion

  #region PVT_TableEditingModel

  /// <summary>
  /// Position-velocity-time table that adds nothing to the base model.
  /// </summary>
  public class PVT_TableEditingModel : PathTableEditingModel
  {

    #region Constructors :2

    public PVT_TableEditingModel()
      : base()
    {
    }

    public PVT_TableEditingModel(TableTypeEnum tableType)
      : base(tableType)
    {
    }

    #endregion

  }
  #endregion


  /// <summary>
  /// Position-only spline table. Unlike the position-time table, changing its spline type resets no
  /// other setting.
  /// </summary>
  public class P_TableEditingModel : SplinesTableEditingModel
  {

    #region Fields - Private :2

    private P_SplineTypeEnum _splineType;
    private double _constantVelocity;

    #endregion

    #region Constructors :2

    public P_TableEditingModel()
      : base()
    {
    }

    public P_TableEditingModel(TableTypeEnum tableType)
      : base(tableType)
    {
    }

    #endregion

    #region Properties :2

    public P_SplineTypeEnum SplineType
    {
      get { return _splineType; }
      set
      {
        if (_splineType != value)
        {
          _splineType = value;
          RaisePropertyChanged("SplineType");
        }
      }
    }

    public double ConstantVelocity
    {
      get { return _constantVelocity; }
      set
      {
        if (_constantVelocity != value)
        {
          _constantVelocity = value;
          RaisePropertyChanged("ConstantVelocity");

        }
      }
    }

    #endregion

  }


  /// <summary>
  /// Plain limit holder. Its setters raise no change notifications, and IsLoaded is only a flag
  /// kept for callers.
  /// </summary>
  public class UpperLimits
  {

    #region Fields - Private :3

    private double _maxJerk;
    private double _maxVelocity;
    private double _maxAcceleration;

    #endregion

    #region Properties :4

    public bool IsLoaded { get; set; }

    public double MaxJerk
    {
      get { return _maxJerk; }
      set { _maxJerk = value; }
    }
    public double MaxVelocity
    {
      get { return _maxVelocity; }
      set { _maxVelocity = value; }
    }
    public double MaxAcceleration
    {
      get { return _maxAcceleration; }
      set { _maxAcceleration = value; }
    }

    #endregion

  }
}
