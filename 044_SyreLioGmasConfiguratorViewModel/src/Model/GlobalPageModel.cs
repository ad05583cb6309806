using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
  /// <summary>
  /// Global Page Model 
  /// </summary>
  public class GlobalPageModel : GmasConfiguratorPageModel
  {
    #region Private Data Member

    private bool _isGMASInFatalError;
    private int _gMASInFatalError;

    private int _bitValue;
    private bool _autoloadErrorCorrectionA;
    private bool _autoloadErrorCorrectionB;
    private bool _autoloadErrorCorrectionC;
    private bool _autoloadErrorCorrectionD;
    private bool _autoloadErrorCorrectionE;
    private bool _autoloadErrorCorrectionF;

    private string _lastSystemErrorString;
    private int _lastSystemErrorCode;

    private int _bitValueCyclicErrPolicy;
    private bool _cyclicErrEvent;
    private bool _cyclicErrPowerOff;
    private bool _cyclicErrStop;
    private bool _cyclicErrSafeOp;

    private int _cyclicErrThreshold;

    private int _bitValueMissFramePolicy;
    private bool _missFrameEvent;
    private bool _missFramePowerOff;
    private bool _missFrameStop;
    private bool _missFrameSafeOp;

    private int _missFrameThreshold;

    private bool _globalErrorPoliciesEnabled;
    private string _globalErrorPoliciesVisibility;

    private string _etherCatVisibility;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public GlobalPageModel()
    {
      this.ID = GmasConfiguratorPageModelID.Global;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets the is GMAS in fatal error.
    /// </summary>
    /// <value>The is GMAS in fatal error.</value>
    public bool IsGMASInFatalError
    {
      get => this._isGMASInFatalError;

      set
      {
        this._isGMASInFatalError = value;

        // The incoming value is overridden by the target's own fatal-error flag, so the page can
        // display but never change it; the parameter event always carries the target's state.
        if (this.ToolModel.GmasTarget.IsFatalError != this._isGMASInFatalError)
        {
          this._isGMASInFatalError = this.ToolModel.GmasTarget.IsFatalError;
        }

        this.OnPropertyChanged("IsGMASInFatalError");
        this.OnParameterChanged("IS_FATAL_ERROR", this._isGMASInFatalError);
      }
    }

    /// <summary>
    /// Gets or sets the GMAS in fatal error
    /// </summary>
    /// <value>The GMAS in fatal error.</value>
    public int GMASInFatalError
    {
      get => this._gMASInFatalError;

      set
      {
        this._gMASInFatalError = value;
        // Only exactly 1 counts as fatal; 0, 2 or any other code maps to false.
        this.IsGMASInFatalError = Convert.ToInt32(value) == 1;
      }
    }

    /// <summary>
    /// Gets or sets the value bit auto-loading.
    /// </summary>
    public int BitValue
    {
      get => this._bitValue;

      set
      {
        this._bitValue = value;
        // BitArray over a one-element int array holds 32 bits, bit 0 being the least significant,
        // so 5 gives A and C true and the rest false.
        var bitArray = new BitArray(new[] { value });

        // Each flag setter raises its own ErCr_AUTOLOAD update, so one assignment here sends six
        // parameter changes, the first five built from a mix of new and old flags.
        this.AutoloadErrorCorrectionA = bitArray.Get(0);
        this.AutoloadErrorCorrectionB = bitArray.Get(1);
        this.AutoloadErrorCorrectionC = bitArray.Get(2);
        this.AutoloadErrorCorrectionD = bitArray.Get(3);
        this.AutoloadErrorCorrectionE = bitArray.Get(4);
        this.AutoloadErrorCorrectionF = bitArray.Get(5);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [auto- loading Error Correction A].
    /// </summary>
    public bool AutoloadErrorCorrectionA
    {
      get => this._autoloadErrorCorrectionA;

      set
      {
        this._autoloadErrorCorrectionA = value;
        this.OnPropertyChanged("AutoloadErrorCorrectionA");
        this.OnParameterChangedGlobal();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [auto-loading Error Correction B].
    /// </summary>
    public bool AutoloadErrorCorrectionB
    {
      get => this._autoloadErrorCorrectionB;

      set
      {
        this._autoloadErrorCorrectionB = value;
        this.OnPropertyChanged("AutoloadErrorCorrectionB");
        this.OnParameterChangedGlobal();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [auto-loading Error Correction C].
    /// </summary>
    public bool AutoloadErrorCorrectionC
    {
      get => this._autoloadErrorCorrectionC;

      set
      {
        this._autoloadErrorCorrectionC = value;
        this.OnPropertyChanged("AutoloadErrorCorrectionC");
        this.OnParameterChangedGlobal();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [auto-loading Error Correction D].
    /// </summary>
    public bool AutoloadErrorCorrectionD
    {
      get => this._autoloadErrorCorrectionD;

      set
      {
        this._autoloadErrorCorrectionD = value;
        this.OnPropertyChanged("AutoloadErrorCorrectionD");
        this.OnParameterChangedGlobal();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [auto-loading Error Correction E].
    /// </summary>
    public bool AutoloadErrorCorrectionE
    {
      get => this._autoloadErrorCorrectionE;

      set
      {
        this._autoloadErrorCorrectionE = value;
        this.OnPropertyChanged("AutoloadErrorCorrectionE");
        this.OnParameterChangedGlobal();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [auto-loading Error Correction F].
    /// </summary>
    public bool AutoloadErrorCorrectionF
    {
      get => this._autoloadErrorCorrectionF;

      set
      {
        this._autoloadErrorCorrectionF = value;
        this.OnPropertyChanged("AutoloadErrorCorrectionF");
        this.OnParameterChangedGlobal();
      }
    }

    /// <summary>
    /// Gets or sets the last system error string.
    /// </summary>
    public string LastSystemErrorString
    {
      get => this._lastSystemErrorString;

      set
      {
        this._lastSystemErrorString = value;
        this.OnPropertyChanged("LastSystemErrorString");
      }
    }

    /// <summary>
    /// Gets or sets the last system error code.
    /// </summary>
    public int LastSystemErrorCode
    {
      get => this._lastSystemErrorCode;

      set
      {
        this._lastSystemErrorCode = value;
        // Outside fatal error the code is forced to 0 whatever was assigned, which also clears the
        // description below.
        if (this.ToolModel.GmasTarget.IsFatalError)
        {
          // When the target reports a fatal error, its last message code wins over the assigned
          // value; int.Parse throws if CodeID is not a plain integer.
          if (this.ToolModel.GmasTarget.LastErrorMessage != null
              && this.ToolModel.GmasTarget.LastErrorMessage.CodeID !=
              this._lastSystemErrorCode.ToString(CultureInfo.InvariantCulture))
          {
            this._lastSystemErrorCode = int.Parse(this.ToolModel.GmasTarget.LastErrorMessage.CodeID);
          }
        }
        else
        {
          this._lastSystemErrorCode = 0;
        }

        // Code 0 means no error, so no lookup is attempted and the description is emptied.
        if (this._lastSystemErrorCode != 0)
        {
          var result = DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(
            this._lastSystemErrorCode,
            _toolModel.SelectedTarget.Version,
            out var errorMessage);
          if (result)
          {
            // Newlines are flattened so the details fit a single-line display field.
            this.LastSystemErrorString = errorMessage.Details.Replace('\n', ' ');
          }
          else
          {
            this.LastSystemErrorString = string.Empty;
          }
        }
        else
        {
          this.LastSystemErrorString = string.Empty;
        }
      }
    }

    /// <summary>
    /// Gets or sets the value bit cyclic error policy.
    /// </summary>
    public int BitValueCyclicErrPolicy
    {
      get => this._bitValueCyclicErrPolicy;

      set
      {
        this._bitValueCyclicErrPolicy = value;
        // Bit order here is event, stop, power off, safe op, matching the weights 1, 2, 4, 8 used
        // when the value is rebuilt.
        var bitArray = new BitArray(new[] { value });

        // Each setter recomputes CYCLIC_ERR_POLICY, so intermediate values are sent before all
        // four bits are applied.
        this.CyclicErrEvent = bitArray.Get(0);
        this.CyclicErrStop = bitArray.Get(1);
        this.CyclicErrPowerOff = bitArray.Get(2);
        this.CyclicErrSafeOp = bitArray.Get(3);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [cyclic error event].
    /// </summary>
    public bool CyclicErrEvent
    {
      get => this._cyclicErrEvent;

      set
      {
        this._cyclicErrEvent = value;
        this.OnPropertyChanged("CyclicErrEvent");
        this.OnParameterChangedCyclicErr();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [cyclic error power off].
    /// </summary>
    public bool CyclicErrPowerOff
    {
      get => this._cyclicErrPowerOff;

      set
      {
        this._cyclicErrPowerOff = value;
        this.OnPropertyChanged("CyclicErrPowerOff");
        this.OnParameterChangedCyclicErr();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [cyclic error stop].
    /// </summary>
    public bool CyclicErrStop
    {
      get => this._cyclicErrStop;

      set
      {
        this._cyclicErrStop = value;
        this.OnPropertyChanged("CyclicErrStop");
        this.OnParameterChangedCyclicErr();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [cyclic error safe op].
    /// </summary>
    public bool CyclicErrSafeOp
    {
      get => this._cyclicErrSafeOp;

      set
      {
        this._cyclicErrSafeOp = value;
        this.OnPropertyChanged("CyclicErrSafeOp");
        this.OnParameterChangedCyclicErr();
      }
    }

    /// <summary>
    /// Gets or sets the cyclic error threshold.
    /// </summary>
    public int CyclicErrThreshold
    {
      get => this._cyclicErrThreshold;

      set
      {
        this._cyclicErrThreshold = value;
        this.OnPropertyChanged("CyclicErrThreshold");
        this.OnParameterChanged("CYCLIC_ERR_THRESHOLD", this._cyclicErrThreshold);
      }
    }

    /// <summary>
    /// Gets or sets the value bit miss frame policy.
    /// </summary>
    public int BitValueMissFramePolicy
    {
      get => this._bitValueMissFramePolicy;

      set
      {
        this._bitValueMissFramePolicy = value;
        // Same bit layout as the cyclic policy: event 1, stop 2, power off 4, safe op 8.
        var bitArray = new BitArray(new[] { value });

        // Each setter recomputes MISS_FRAME_POLICY, so intermediate values are sent before all
        // four bits are applied.
        this.MissFrameEvent = bitArray.Get(0);
        this.MissFrameStop = bitArray.Get(1);
        this.MissFramePowerOff = bitArray.Get(2);
        this.MissFrameSafeOp = bitArray.Get(3);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [miss frame event].
    /// </summary>
    public bool MissFrameEvent
    {
      get => this._missFrameEvent;

      set
      {
        this._missFrameEvent = value;
        this.OnPropertyChanged("MissFrameEvent");
        this.OnParameterChangedMissFrame();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [miss frame power off].
    /// </summary>
    public bool MissFramePowerOff
    {
      get => this._missFramePowerOff;

      set
      {
        this._missFramePowerOff = value;
        this.OnPropertyChanged("MissFramePowerOff");
        this.OnParameterChangedMissFrame();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [miss frame stop].
    /// </summary>
    public bool MissFrameStop
    {
      get => this._missFrameStop;

      set
      {
        this._missFrameStop = value;
        this.OnPropertyChanged("MissFrameStop");
        this.OnParameterChangedMissFrame();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [miss frame safe op ].
    /// </summary>
    public bool MissFrameSafeOp
    {
      get => this._missFrameSafeOp;

      set
      {
        this._missFrameSafeOp = value;
        this.OnPropertyChanged("MissFrameSafeOp");
        this.OnParameterChangedMissFrame();
      }
    }

    /// <summary>
    /// Gets or sets the miss frame threshold.
    /// </summary>
    public int MissFrameThreshold
    {
      get => this._missFrameThreshold;

      set
      {
        this._missFrameThreshold = value;
        this.OnPropertyChanged("MissFrameThreshold");
        this.OnParameterChanged("MISS_FRAME_THRESHOLD", this._missFrameThreshold);
      }
    }

    /// <summary>
    /// specification the global Error Policies is enabled.
    /// </summary>
    public bool GlobalErrorPoliciesEnabled
    {
      get => this._globalErrorPoliciesEnabled;
      set
      {
        _globalErrorPoliciesEnabled = value;
        OnPropertyChanged("GlobalErrorPoliciesEnabled");
      }
    }

    /// <summary>
    /// specification the global error policies visibility
    /// </summary>
    public string GlobalErrorPoliciesVisibility
    {
      get => this._globalErrorPoliciesVisibility;
      set
      {
        _globalErrorPoliciesVisibility = value;
        OnPropertyChanged("GlobalErrorPoliciesVisibility");
      }
    }

    /// <summary>
    /// specification the ECAT_XX parameters visibility
    /// </summary>
    public string EtherCatVisibility
    {
      get => this._etherCatVisibility;
      set
      {
        _etherCatVisibility = value;
        OnPropertyChanged("EtherCatVisibility");
      }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// When one of Autoloading properties is changed, new parameter value is calculated and send to configurator.
    /// </summary>
    private void OnParameterChangedGlobal()
    {
      // equivalent mode-5 value of the parameter in the ring buffer. Each algorithm has bit value (see Description parameter)
      var modeValue = 0;
      // Rebuilt only from the six flags, so bits above bit 5 of BitValue are not carried back; A
      // to F set gives 63.
      if (this._autoloadErrorCorrectionA)
      {
        modeValue += 1;
      }

      if (this._autoloadErrorCorrectionB)
      {
        modeValue += 2;
      }

      if (this._autoloadErrorCorrectionC)
      {
        modeValue += 4;
      }

      if (this._autoloadErrorCorrectionD)
      {
        modeValue += 8;
      }

      if (this._autoloadErrorCorrectionE)
      {
        modeValue += 16;
      }

      if (this._autoloadErrorCorrectionF)
      {
        modeValue += 32;
      }

      // Sent on every single flag change, not only when the total differs from before.
      this.OnParameterChanged("ErCr_AUTOLOAD", modeValue);
    }

    protected override void OnToolModelChange(GmasConfiguratorToolModel oldModel)
    {
      // Detach from the previous tool model first so a replaced model no longer drives this page.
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
      this.GetRangeParameter();
    }

    /// <summary>
    /// When one of Cyclic error properties is changed, new parameter value is calculated and send to configurator
    /// </summary>
    private void OnParameterChangedCyclicErr()
    {
      // equivalent mode-5 value of the parameter in the ring buffer. Each algorithm has bit value (see Description parameter)
      var modeValue = this._bitValueCyclicErrPolicy & 0xFFF0; //delete bits 0,1,2,3

      if (this.CyclicErrEvent)
      {
        modeValue += 1;
      }

      if (this.CyclicErrStop)
      {
        modeValue += 2;
      }

      if (this.CyclicErrPowerOff)
      {
        modeValue += 4;
      }

      if (this.CyclicErrSafeOp)
      {
        modeValue += 8;
      }

      this.OnParameterChanged("CYCLIC_ERR_POLICY", modeValue);
    }

    /// <summary>
    /// When one of miss frame properties is changed, new parameter value is calculated and send to configurator
    /// </summary>
    private void OnParameterChangedMissFrame()
    {
      // equivalent mode-5 value of the parameter in the ring buffer. Each algorithm has bit value (see Description parameter)
      var modeValue = this._bitValueMissFramePolicy & 0xFFF0; //delete bits 0,1,2,3

      if (this.MissFrameEvent)
      {
        modeValue += 1;
      }

      if (this.MissFrameStop)
      {
        modeValue += 2;
      }

      if (this.MissFramePowerOff)
      {
        modeValue += 4;
      }

      if (this.MissFrameSafeOp)
      {
        modeValue += 8;
      }

      this.OnParameterChanged("MISS_FRAME_POLICY", modeValue);
    }

    /// <summary>
    /// Handles the update of the page data.
    /// </summary>
    public override void UpdatePage(UpdateSource source)
    {
      this.OnUpdatePage(source);
    }
    #endregion
  }
}
