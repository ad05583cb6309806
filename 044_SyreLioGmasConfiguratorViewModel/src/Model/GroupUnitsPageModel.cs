/*
 * Keeps the units settings of one axis group: a group-wide position and velocity unit index and
 * ratio, plus one ItemModelUnits row per axis in the group. InitializationArrays builds the rows
 * from the workspace's group-reference targets. Group-level setters push a value down to every
 * row. Axis edits come back through iModel_ParameterAxesChanged, which recomputes the group view.
 * The _updateGroup flag stops that recomputation while the page itself is writing to the rows.
 * Keys of the form "axis:parameter" are routed to the matching row by its label; keys without a
 * colon go to the base page.
 */
using System;
using System.Collections.ObjectModel;
using SyreLio.Core.Base.Utils;
using SyreLio.GmasConfigurator.Model;
using SyreLio.Target.Model;

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
  using Common.Logging;

  using SyreLio.Core.Base.Elements;
  using SyreLio.Core.Base.Strings;
  using SyreLio.Main.Model;
  using SyreLio.Target.Model.TargetDevices;

  /// <summary>
  /// Group Units Page Model 
  /// </summary>
  public class GroupUnitsPageModel : GmasConfiguratorPageModel
  {
    #region Private Data Member
    /// <summary>
    /// True only while an index setter is pushing a value into the rows; GetUnitsIndex and
    /// GetUnitsIndexNew return at once while it is set.
    /// </summary>
    private bool _updateGroup;

    private static readonly ILog Log = LogManager.GetLogger(typeof(GroupUnitsPageModel));

    private ObservableCollection<ItemModelUnits> _itemsUnits;
    private double _positionUnitsRatio;
    private double _positionUnitsRatioMinValue;
    private double _positionUnitsRatioMaxValue;
    private bool _positionUnitsRatioEnabled;
    private string _positionUnitsRatioBackground;
    private double _velocityUnitsRatio;
    private double _velocityUnitsRatioMinValue;
    private double _velocityUnitsRatioMaxValue;
    private bool _velocityUnitsRatioEnabled;
    private string _velocityUnitsRatioBackground;

    private PositionDisplayUnits _positionUnitsIndex;
    private VelocityDisplayUnits _velocityUnitsIndex;
    /// <summary>
    /// Axis names indexed by each axis's NumberAxis; slot 0 is never read, because rows are built
    /// from slot 1 up to _numberAxisInGroup.
    /// </summary>
    private string[] _nameAxis = new string[17];
    /// <summary>
    /// Count of group-reference targets found for this group by the last InitializationArrays call.
    /// </summary>
    private int _numberAxisInGroup;
    #endregion

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public GroupUnitsPageModel()
    {
      this.ID = GmasConfiguratorPageModelID.GroupUnits;
      // The ratio fields are written directly because their property setters loop over ItemsUnits,
      // which is still null at this point.
      _positionUnitsRatio = 1.0;
      _velocityUnitsRatio = 1.0;

      this.ItemsUnits = new ObservableCollection<ItemModelUnits>();
      PositionUnitsRatioMinValue = 1;
      PositionUnitsRatioMaxValue = Int32.MaxValue;
      VelocityUnitsRatioMinValue = 1;
      VelocityUnitsRatioMaxValue = Int32.MaxValue;

    }
    #endregion

    #region Public Properties
    public ObservableCollection<ItemModelUnits> ItemsUnits
    {
      get => _itemsUnits;
      set => _itemsUnits = value;
    }

    public double PositionUnitsRatio
    {
      get => _positionUnitsRatio;
      set
      {
        _positionUnitsRatio = value;
        OnPropertyChanged("PositionUnitsRatio");
        // Every row receives the same ratio, so a group edit overwrites any per-axis ratio.
        foreach (var item in this.ItemsUnits)
        {
          item.PositionUnitsRatio = _positionUnitsRatio;
        }
      }
    }

    public double PositionUnitsRatioMinValue
    {
      get => _positionUnitsRatioMinValue;
      set
      {
        _positionUnitsRatioMinValue = value;
        OnPropertyChanged("PositionUnitsRatioMinValue");
      }
    }

    public double PositionUnitsRatioMaxValue
    {
      get => _positionUnitsRatioMaxValue;
      set
      {
        _positionUnitsRatioMaxValue = value;
        OnPropertyChanged("PositionUnitsRatioMaxValue");
      }
    }

    public bool PositionUnitsRatioEnabled
    {
      get => _positionUnitsRatioEnabled;
      set
      {
        _positionUnitsRatioEnabled = value;
        OnPropertyChanged("PositionUnitsRatioEnabled");
      }
    }

    public string PositionUnitsRatioBackground
    {
      get => _positionUnitsRatioBackground;
      set
      {
        _positionUnitsRatioBackground = value;
        OnPropertyChanged("PositionUnitsRatioBackground");
      }
    }

    public double VelocityUnitsRatio
    {
      get => _velocityUnitsRatio;
      set
      {
        _velocityUnitsRatio = value;
        OnPropertyChanged("VelocityUnitsRatio");
        foreach (var item in this.ItemsUnits)
        {
          item.VelocityUnitsRatio = _velocityUnitsRatio;
        }
      }
    }

    public double VelocityUnitsRatioMinValue
    {
      get => _velocityUnitsRatioMinValue;
      set
      {
        _velocityUnitsRatioMinValue = value;
        OnPropertyChanged("VelocityUnitsRatioMinValue");
      }
    }

    public double VelocityUnitsRatioMaxValue
    {
      get => _velocityUnitsRatioMaxValue;
      set
      {
        _velocityUnitsRatioMaxValue = value;
        OnPropertyChanged("VelocityUnitsRatioMaxValue");
      }
    }

    public bool VelocityUnitsRatioEnabled
    {
      get => _velocityUnitsRatioEnabled;
      set
      {
        _velocityUnitsRatioEnabled = value;
        OnPropertyChanged("VelocityUnitsRatioEnabled");
      }
    }

    public string VelocityUnitsRatioBackground
    {
      get => _velocityUnitsRatioBackground;
      set
      {
        _velocityUnitsRatioBackground = value;
        OnPropertyChanged("VelocityUnitsRatioBackground");
      }
    }

    public PositionDisplayUnits PositionUnitsIndex
    {
      get => _positionUnitsIndex;
      set
      {
        if (_positionUnitsIndex != value)
        {
          _positionUnitsIndex = value;
          OnPropertyChanged("PositionUnitsIndex");

          if (_positionUnitsIndex != PositionDisplayUnits.Undefined)
          {
            // Set while items are updated so GetUnitsIndex and GetUnitsIndexNew return early
            // instead of recomputing the group from half-updated axes. It is cleared once the items
            // and the velocity index have been updated.
            _updateGroup = true;
            // The tool model is updated before the rows, so it holds the new index by the time the
            // rows change.
            this.ToolModel.PositionUnitsIndex = _positionUnitsIndex;
            foreach (var item in this.ItemsUnits)
            {
              item.PositionUnitsIndex = _positionUnitsIndex;
            }

            // Enum values up to Radians are also treated as valid velocity values by a direct
            // cast, so the two enums must share numbering in that range.
            if (_positionUnitsIndex <= PositionDisplayUnits.Radians) //when change position to Maestro units velocity also
            {
              VelocityUnitsIndex = (VelocityDisplayUnits)_positionUnitsIndex;
            }

            _updateGroup = false;
          }
          else
          {
            // Undefined means the axes disagree, so the group ratio is shown as 1 and the field is
            // locked with the pale yellow background.
            _positionUnitsRatio = 1.0;
            OnPropertyChanged("PositionUnitsRatio");
            this.PositionUnitsRatioEnabled = false;
            this.PositionUnitsRatioBackground = "#FFFDFAB7";
          }
        }

        // NoConversion and Undefined (axes differ) have no ratio, so it is reset to 1 and the field locked; this runs even
        // when the index is unchanged.
        if (_positionUnitsIndex == PositionDisplayUnits.NoConversion || _positionUnitsIndex == PositionDisplayUnits.Undefined)
        {
          _positionUnitsRatio = 1.0;
          this.PositionUnitsRatioEnabled = false;
          this.PositionUnitsRatioBackground = "#FFFDFAB7";
        }
        else
        {
          this.PositionUnitsRatioEnabled = true;
          this.PositionUnitsRatioBackground = "White";
        }
      }
    }

    public VelocityDisplayUnits VelocityUnitsIndex
    {
      get => _velocityUnitsIndex;
      set
      {
        if (_velocityUnitsIndex != value)
        {
          _velocityUnitsIndex = value;
          OnPropertyChanged("VelocityUnitsIndex");

          if (_velocityUnitsIndex != VelocityDisplayUnits.Undefined)
          {
            // Unlike the position setter, this one never changes the position index, so velocity
            // edits stay one-way.
            _updateGroup = true;
            this.ToolModel.VelocityUnitsIndex = _velocityUnitsIndex;
            foreach (var item in this.ItemsUnits)
            {
              item.VelocityUnitsIndex = _velocityUnitsIndex;
            }

            _updateGroup = false;
          }
          else
          {
            _velocityUnitsRatio = 1.0;
            OnPropertyChanged("VelocityUnitsRatio");
            this.VelocityUnitsRatioEnabled = false;
            this.VelocityUnitsRatioBackground = "#FFFDFAB7";
          }
        }

        // NoConversion and Undefined (axes differ) have no ratio, so it is reset to 1 and the field locked; this
        // runs even when the index is unchanged.
        if (_velocityUnitsIndex == VelocityDisplayUnits.NoConversion || _velocityUnitsIndex == VelocityDisplayUnits.Undefined)
        {
          _velocityUnitsRatio = 1.0;
          this.VelocityUnitsRatioEnabled = false;
          this.VelocityUnitsRatioBackground = "#FFFDFAB7";
        }
        else
        {
          this.VelocityUnitsRatioEnabled = true;
          this.VelocityUnitsRatioBackground = "White";
        }
      }
    }

    public ObservableCollection<ComboObject> PositionUnitsName { get; set; }

    public ObservableCollection<ComboObject> VelocityUnitsName { get; set; }
    #endregion

    #region Public Methods
    /// <summary>
    /// The handler is moved from the old tool model to the new one, so target changes are only
    /// heard from the current tool model.
    /// </summary>
    protected override void OnToolModelChange(GmasConfiguratorToolModel oldModel)
    {
      if (oldModel != null)
      {
        oldModel.SelectedTargetChanged -= this.TargetChanged;
      }

      if (this.ToolModel != null)
      {
        this.ToolModel.SelectedTargetChanged += this.TargetChanged;
      }

      base.OnToolModelChange(oldModel);
    }

    private void TargetChanged(object sender, TargetSelectionEventArgs eventArgs)
    {
      // A new target can change parameter ranges, so they are fetched again.
      this.GetRangeParameter();
    }

    public void InitializationArrays()
    {
      // The selected target's name is the group name that each group-reference child must match.
      string name = this.ToolModel.SelectedTarget.Name;
      TargetModelsCollection targetModelsCollection = new TargetModelsCollection();

      var model = MainModel.Instance.Workspace;
      // GetMaestroChildren fills targetModelsCollection through its ref parameter with the
      // children of the current GMAS target.
      model.Targets.GetMaestroChildren(this.ToolModel.GmasTarget.Name, ref targetModelsCollection);
      this._numberAxisInGroup = 0;

      foreach (TargetModel target in targetModelsCollection)
      {
        if (target.TargetType == TargetType.GroupReference)
        {
          GMASGroupsReferenceTargetModel targetModel = target as GMASGroupsReferenceTargetModel;
          if (targetModel != null)
          {
            if (targetModel.GroupName.Equals(name))
            {
              // Axes are placed by axis number, not by the order they are found, so rows come out
              // in axis-number order. For example, axis 2 found before axis 1 still ends up
              // second.
              _nameAxis[targetModel.NumberAxis] = targetModel.Name;
              _numberAxisInGroup++;
            }
          }
        }
      }

      if (ItemsUnits.Count > 0)
      {
        foreach (ItemModelUnits item in ItemsUnits)
        {
          // Handlers are detached before Clear, so discarded rows can no longer call back into
          // this page.
          item.ParameterAxesChanged -= this.iModel_ParameterAxesChanged;
        }
        ItemsUnits.Clear();
      }

      for (int i = 1; i <= _numberAxisInGroup; i++)
      {
        // All rows share the page's two combo collections and the target's PI mode setting.
        ItemModelUnits iModel = new ItemModelUnits()
        {
            Label = this._nameAxis[i],
            PositionUnitsName = PositionUnitsName,
            VelocityUnitsName = VelocityUnitsName,
            PIModes = this.ToolModel.GmasTarget.GmasPIMode
        };
        iModel.ParameterAxesChanged += this.iModel_ParameterAxesChanged;
        ItemsUnits.Add(iModel);
      }
    }

    public void GetUnitsIndexNew()
    {
      if (_updateGroup == true)
      {
        return;
      }

      // With no rows there is nothing to compare, and the group values are left as they are.
      if (ItemsUnits.Count == 0)
      {
        return;
      }

      // The first row is the reference. Each later row is compared against it, and the first
      // difference ends the loop.
      PositionDisplayUnits positionUnitsIndex = ItemsUnits[0].PositionUnitsIndex;
      VelocityDisplayUnits velocityUnitsIndex = ItemsUnits[0].VelocityUnitsIndex;
      double positionUnitsRatio = ItemsUnits[0].PositionUnitsRatio;
      double velocityUnitssRatio = ItemsUnits[0].VelocityUnitsRatio;
      int count = this.ItemsUnits.Count;
      for (int i = 1; i < count; i++)
      {
        // Axes with different indexes show the group as Undefined with ratio 1.
        if (positionUnitsIndex != this.ItemsUnits[i].PositionUnitsIndex)
        {
          positionUnitsIndex = PositionDisplayUnits.Undefined;
          positionUnitsRatio = 1;
          break;
        }

        // The ratio is compared within Epsilon. A ratio mismatch alone resets only the ratio to 1
        // and keeps the shared index. For example, rows with ratios 2.0 and 2.0 give 2.0, while
        // 2.0 and 3.0 give 1.
        if (Math.Abs(positionUnitsRatio - this.ItemsUnits[i].PositionUnitsRatio) > Epsilon)
        {
          positionUnitsRatio = 1;
          break;
        }
      }

      for (int i = 1; i < count; i++)
      {
        if (velocityUnitsIndex != this.ItemsUnits[i].VelocityUnitsIndex)
        {
          velocityUnitsIndex = VelocityDisplayUnits.Undefined;
          velocityUnitssRatio = 1;
          break;
        }

        if (Math.Abs(velocityUnitssRatio - this.ItemsUnits[i].VelocityUnitsRatio) > Epsilon)
        {
          velocityUnitssRatio = 1;
          break;
        }
      }

      // These setters may push a changed index back into every row, which is harmless here because
      // the rows already agree or the value is Undefined.
      this.PositionUnitsIndex = positionUnitsIndex;
      this.VelocityUnitsIndex = velocityUnitsIndex;

      // The ratios are written to their fields after the index setters. This replaces the reset to
      // 1 that the setters apply for NoConversion or Undefined, and it avoids pushing the ratio
      // into every row.
      _positionUnitsRatio = positionUnitsRatio;
      OnPropertyChanged("PositionUnitsRatio");
      _velocityUnitsRatio = velocityUnitssRatio;
      OnPropertyChanged("VelocityUnitsRatio");
    }

    public void GetUnitsIndex()
    {
      if (_updateGroup == true)
      {
        return;
      }

      // Only the indexes are recomputed here; the group ratios keep their current values.
      var posUnitIndex = this.ItemsUnits[0].PositionUnitsIndex;
      var velUnitIndex = this.ItemsUnits[0].VelocityUnitsIndex;
      int count = this.ItemsUnits.Count;
      for (int i = 1; i < count; i++)
      {
        if (posUnitIndex != this.ItemsUnits[i].PositionUnitsIndex)
        {
          posUnitIndex = PositionDisplayUnits.Undefined;
          break;
        }
      }

      for (int i = 1; i < count; i++)
      {
        if (velUnitIndex != this.ItemsUnits[i].VelocityUnitsIndex)
        {
          velUnitIndex = VelocityDisplayUnits.Undefined;
          break;
        }
      }

      this.PositionUnitsIndex = posUnitIndex;
      this.VelocityUnitsIndex = velUnitIndex;
    }

    public void iModel_ParameterAxesChanged(string axesName, string changedParamName, object value)
    {
      // The axis name is passed with the parameter name so that the update is addressed to that
      // axis.
      this.SafelyUpdateParamByFullName(axesName, changedParamName, value);

      // Each axis edit recomputes the group selection, which shows Undefined once axes differ.
      this.GetUnitsIndex();
    }

    public override void SetMinMaxValue(string nameEnum, double min, double max)
    {
      // The range is applied to the page first and then to each row, and each row resolves the
      // name through the shared ParamPropertyNames.
      base.SetMinMaxValue(nameEnum, min, max);

      foreach (var item in this.ItemsUnits)
      {
        item.SetMinMaxValue(nameEnum, min, max, this.ParamPropertyNames);
      }
    }

    /// <summary>
    /// Handles the update of the page data.
    /// </summary>
    public override void UpdatePage(UpdateSource source)
    {
      this.OnUpdatePage(source);
    }
    #endregion

    /// <summary>
    /// Applies a value read for the whole group. It writes the fields directly, so the new value is
    /// reported without being copied into the rows.
    /// </summary>
    public void SetValueGroup(string sparam, object value)
    {
      switch (sparam)
      {
        case "USER_UNITS_POSITION":
          {
            // The unboxing cast needs a boxed double; a boxed int or other numeric type throws
            // InvalidCastException.
            _positionUnitsRatio = (double)value;
            OnPropertyChanged("PositionUnitsRatio");
            OnParameterChanged("USER_UNITS_POSITION", _positionUnitsRatio);
            break;
          }

        case "USER_UNITS_VELOCITY":
        case "USER_UNITS_KINEMATICS":
          {
            _velocityUnitsRatio = (double)value;
            OnPropertyChanged("VelocityUnitsRatio");
            // Either incoming name sets the same ratio, and the outgoing name depends on whether
            // the target reports the PI_MANAGER2 feature.
            if (this.ToolModel.GmasTarget.IsContainsFeature(SyreLio.Core.Base.Strings.NotationConventions.MaestroFeatureVersion_PI_MANAGER2))
            {
                OnParameterChanged("USER_UNITS_VELOCITY", _velocityUnitsRatio);
            }
            else
            {
                OnParameterChanged("USER_UNITS_KINEMATICS", _velocityUnitsRatio);
            }

            break;
          }

        case "UU_ENUM_POS":
          {
            // Convert.ToUInt32 accepts any convertible numeric or string value before the enum
            // cast. For example, a boxed 3 or "3" both give enum value 3.
            _positionUnitsIndex = (PositionDisplayUnits)Convert.ToUInt32(value);
            OnPropertyChanged("PositionUnitsIndex");
            OnParameterChanged("UU_ENUM_POS", _positionUnitsIndex);
            // The tool model is kept in step here as well, because the property setter that
            // normally does this is bypassed.
            this.ToolModel.PositionUnitsIndex = _positionUnitsIndex;
            break;
          }

        case "UU_ENUM_VEL":
          {
            _velocityUnitsIndex = (VelocityDisplayUnits)Convert.ToUInt32(value);
            OnPropertyChanged("VelocityUnitsIndex");
            OnParameterChanged("UU_ENUM_VEL", _velocityUnitsIndex);
            this.ToolModel.VelocityUnitsIndex = _velocityUnitsIndex;
            break;
          }
      }
    }

    public override void SetValue(string sparam, object value)
    {
      // A key such as "X1:POS" splits into the row label "X1" and the parameter "POS". A key with
      // no colon goes only to the base page, and a key with two or more colons is ignored.
      string[] field = sparam.Split(':');

      if (field.Length == 1)
      {
        base.SetValue(sparam, value);
      }

      if (field.Length != 2)
      {
        return;
      }

      ItemModelUnits item = null;
      foreach (ItemModelUnits iModel in this.ItemsUnits)
      {
        // Labels are matched with a case-sensitive ordinal comparison, and the first match wins.
        if (iModel.Label.Equals(field[0]))
        {
          item = iModel;
          break;
        }
      }

      if (item == null)
      {
        // An unknown axis name is logged and the value is dropped.
        Log.Error("Error axes name " + field[0]);
        return;
      }

      item.SetValue(field[1], value, this.ParamPropertyNames);
    }

    /// <summary>
    /// The key is routed exactly as in SetValue, but any exception raised while colouring a row is
    /// logged and does not reach the caller.
    /// </summary>
    public override void SetBackground(string sparam, string color)
    {
      string[] field = sparam.Split(':');

      if (field.Length == 1)
      {
        base.SetBackground(sparam, color);
      }

      if (field.Length != 2)
      {
        return;
      }

      try
      {
        ItemModelUnits item = null;
        foreach (ItemModelUnits iModel in this.ItemsUnits)
        {
          if (iModel.Label.Equals(field[0]))
          {
            item = iModel;
            break;
          }
        }

        if (item == null)
        {
          Log.Error("Error axes name " + field[0]);
          return;
        }

        item.SetBackground(field[1], color, this.ParamPropertyNames);
      }
      catch (Exception ex)
      {
        Log.Error("SetBackground ex-", ex);
      }
    }
  }
}
