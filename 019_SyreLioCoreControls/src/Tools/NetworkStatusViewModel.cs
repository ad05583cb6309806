/*
 * Holds EtherCAT master diagnostics for binding. UpdaetMasterDiagnosticState decodes a bitmask and
 * four counters from MMCComStatisticsEx into properties. Each setter acts only on a real change:
 * it raises PropertyChanged and, while a ToolModel is set, publishes UpdateToolModelUIEvent
 * through the Messenger; flag setters also call UpdateNetworkStatus. The derived IsNetworkErrors,
 * NetworkStatus and NetworkErrors are computed on each read from the flags and the ToolModel's
 * selected target. Nothing here watches the target itself, so when its connection changes, a
 * caller must call UpdateNetworkStatus to refresh the bound text.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.UI.WPF.Converters;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Core.Controls.Tools
{
  public class NetworkStatusViewModel : INotifyPropertyChanged
  {
    private IToolModel _toolModel;
    private FontSize _fontSize;
    /// <summary>
    /// Counters are copied as-is from the statistics; unlike the flags, they feed no derived
    /// property.
    /// </summary>
    private uint _sendErrors;
    private uint _receiveErrors;
    private uint _wrongWorkingCounter;
    private uint _parseErrorsCounter;
    /// <summary>
    /// Flags decoded from single bits of the master diagnostic state.
    /// </summary>
    private bool _isSendReciveError;
    private bool _isFrameParseError;
    private bool _isConnectionLost;
    private bool _isWatchdogTimeout;
    private bool _isWrongConfigurationError;
    private bool _isDefInputsError;
    private bool _isSlaveToSlaveTimeout;

    #region Initialization

    /// <summary>
    /// Assigns the field directly, so no notification or event fires for the initial tool model.
    /// </summary>
    public NetworkStatusViewModel(IToolModel tm = null)
    {
      _toolModel = tm;
      FontSize = FontSize.Size12;
    }

    #endregion

    #region Properties

    public IToolModel ToolModel
    {
      get { return _toolModel; }
      set
      {
        if (_toolModel != value)
        {
          _toolModel = value;
          OnPropertyChanged("ToolModel");
          // Derived status depends on the selected target, so it is re-raised whenever the model
          // changes, including to null.
          UpdateNetworkStatus();
          if (ToolModel != null)
          {
            // Publishing is skipped when the model is cleared to null.
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    public FontSize FontSize
    {
      get { return _fontSize; }
      set
      {
        if (_fontSize != value)
        {
          _fontSize = value;
          OnPropertyChanged("FontSize");
        }
      }
    }

    /// <summary>
    /// Counter setters notify and publish but skip UpdateNetworkStatus, since no derived property
    /// reads counters.
    /// </summary>
    public uint SendErrors
    {
      get { return _sendErrors; }
      set
      {
        if (_sendErrors != value)
        {
          _sendErrors = value;
          OnPropertyChanged("SendErrors");
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    public uint ReceiveErrors
    {
      get { return _receiveErrors; }
      set
      {
        if (_receiveErrors != value)
        {
          _receiveErrors = value;
          OnPropertyChanged("ReceiveErrors");
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    public uint WrongWorkingCounter
    {
      get { return _wrongWorkingCounter; }
      set
      {
        if (_wrongWorkingCounter != value)
        {
          _wrongWorkingCounter = value;
          OnPropertyChanged("WrongWorkingCounter");
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    public uint ParseErrorsCounter
    {
      get { return _parseErrorsCounter; }
      set
      {
        if (_parseErrorsCounter != value)
        {
          _parseErrorsCounter = value;
          OnPropertyChanged("ParseErrorsCounter");
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    /// <summary>
    /// The seven flag setters share this pattern: notify, recompute derived status, then publish if
    /// a tool model is set.
    /// </summary>
    public bool IsSendReciveError
    {
      get { return _isSendReciveError; }
      set
      {
        if (_isSendReciveError != value)
        {
          _isSendReciveError = value;
          OnPropertyChanged("IsSendReciveError");
          UpdateNetworkStatus();
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    public bool IsFrameParseError
    {
      get { return _isFrameParseError; }
      set
      {
        if (_isFrameParseError != value)
        {
          _isFrameParseError = value;
          OnPropertyChanged("IsFrameParseError");
          UpdateNetworkStatus();
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    public bool IsConnectionLost
    {
      get { return _isConnectionLost; }
      set
      {
        if (_isConnectionLost != value)
        {
          _isConnectionLost = value;
          OnPropertyChanged("IsConnectionLost");
          UpdateNetworkStatus();
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    public bool IsWatchdogTimeout
    {
      get { return _isWatchdogTimeout; }
      set
      {
        if (_isWatchdogTimeout != value)
        {
          _isWatchdogTimeout = value;
          OnPropertyChanged("IsWatchdogTimeout");
          UpdateNetworkStatus();
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    public bool IsWrongConfigurationError
    {
      get { return _isWrongConfigurationError; }
      set
      {
        if (_isWrongConfigurationError != value)
        {
          _isWrongConfigurationError = value;
          OnPropertyChanged("IsWrongConfigurationError");
          UpdateNetworkStatus();
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    public bool IsDefInputsError
    {
      get { return _isDefInputsError; }
      set
      {
        if (_isDefInputsError != value)
        {
          _isDefInputsError = value;
          OnPropertyChanged("IsDefInputsError");
          UpdateNetworkStatus();
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    public bool IsSlaveToSlaveTimeout
    {
      get { return _isSlaveToSlaveTimeout; }
      set
      {
        if (_isSlaveToSlaveTimeout != value)
        {
          _isSlaveToSlaveTimeout = value;
          OnPropertyChanged("IsSlaveToSlaveTimeout");
          UpdateNetworkStatus();
          if (ToolModel != null)
          {
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(_toolModel);
          }
        }
      }
    }

    //Ether CAT errors...
    public bool IsNetworkErrors
    {
      get
      {
        // Offline or CAN targets report no errors even if stale flags are still set.
        if (!IsOnlineEtherCAT)
        {
          return false;
        }
        return IsSendReciveError || IsFrameParseError || IsConnectionLost || IsWatchdogTimeout || IsWrongConfigurationError || IsDefInputsError || IsSlaveToSlaveTimeout;
      }
    }

    public bool IsEtherCAT
    {
      get
      {
        // Only the concrete ToolModel exposes SelectedTarget, so any other IToolModel
        // implementation yields false.
        var toolModel = ToolModel as ToolModel;
        if (toolModel == null)
        {
          return false;
        }
        var targetModel = toolModel.SelectedTarget;
        if (targetModel == null)
        {
          return false;
        }
        return targetModel.IsEthercatMaestro();
      }
    }

    public bool IsOnlineEtherCAT
    {
      get
      {
        var toolModel = ToolModel as ToolModel;
        if (toolModel == null)
        {
          return false;
        }
        var targetModel = toolModel.SelectedTarget;
        // Unlike IsEtherCAT, this rejects only CAN targets, so a connected target that is neither
        // kind still counts as online.
        if (targetModel == null || targetModel.IsCanMaestro())
        {
          return false;
        }
        return targetModel.Connected;
      }
    }

    public string NetworkStatus
    {
      get
      {
        string networkStatus = IsNetworkErrors ? Properties.Resources.NetworkStatus_EtherCATErrors : Properties.Resources.NetworkStatus_NoEtherCATErrors;
        return networkStatus;
      }
    }

    public string NetworkErrors
    {
      get
      {
        // Builds a comma-separated list in fixed order; with send/receive and watchdog flags set
        // it yields the send/receive name, ", ", then the watchdog name. It stays empty when
        // offline or when no flag is set.
        string errors = string.Empty;
        if (IsOnlineEtherCAT)
        {
          if (IsSendReciveError)
          {
            errors += Properties.Resources.SendReceiveErrorName;
          }
          if (IsFrameParseError)
          {
            if (!string.IsNullOrEmpty(errors))
            {
              errors += ", ";
            }
            errors += Properties.Resources.FrameParseErrorName;
          }
          if (IsConnectionLost)
          {
            if (!string.IsNullOrEmpty(errors))
            {
              errors += ", ";
            }
            errors += Properties.Resources.ConnectionLostName;
          }
          if (IsWatchdogTimeout)
          {
            if (!string.IsNullOrEmpty(errors))
            {
              errors += ", ";
            }
            errors += Properties.Resources.WatchdogTimeoutName;
          }
          if (IsWrongConfigurationError)
          {
            if (!string.IsNullOrEmpty(errors))
            {
              errors += ", ";
            }
            errors += Properties.Resources.WrongConfigurationName;
          }
          if (IsDefInputsError)
          {
            if (!string.IsNullOrEmpty(errors))
            {
              errors += ", ";
            }
            errors += Properties.Resources.DefInputValuesName;
          }
          if (IsSlaveToSlaveTimeout)
          {
            if (!string.IsNullOrEmpty(errors))
            {
              errors += ", ";
            }
            errors += Properties.Resources.SlaveToSlaveTimeoutName;
          }
        }
        return errors;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Raises change notifications only; the three values are recomputed by their getters when
    /// bindings read them.
    /// </summary>
    public void UpdateNetworkStatus()
    {
      OnPropertyChanged("IsNetworkErrors");
      OnPropertyChanged("NetworkStatus");
      OnPropertyChanged("NetworkErrors");
    }

    /// <summary>
    /// Bit values map to flags: 2 send/receive, 4 frame parse, 8 connection lost, 16 wrong
    /// configuration, 32 slave-to-slave timeout, 64 default inputs, 128 watchdog. For example, a
    /// state of 10 sets only the send/receive and connection-lost flags. Each changed value fires
    /// its own notification and event, so one call can publish up to eleven times. Null statistics
    /// reset everything.
    /// </summary>
    public void UpdaetMasterDiagnosticState(MMCComStatisticsEx comStatistics)
    {
      if (comStatistics != null)
      {
        var masterDiagnosticState = comStatistics.ucMasterDiagnosticState;
        IsSendReciveError = (masterDiagnosticState & 2) != 0;
        IsFrameParseError = (masterDiagnosticState & 4) != 0;
        IsConnectionLost = (masterDiagnosticState & 8) != 0;
        IsWrongConfigurationError = (masterDiagnosticState & 16) != 0;
        IsSlaveToSlaveTimeout = (masterDiagnosticState & 32) != 0;
        IsDefInputsError = (masterDiagnosticState & 64) != 0;
        IsWatchdogTimeout = (masterDiagnosticState & 128) != 0;
        SendErrors = comStatistics.dwSendErrors;
        ReceiveErrors = comStatistics.dwReceiveErrors;
        ParseErrorsCounter = comStatistics.dwParseErrors;
        WrongWorkingCounter = comStatistics.dwWrongWC;
      }
      else
      {
        Reset();
      }
    }

    /// <summary>
    /// Goes through the property setters, so every value that changes still raises notifications
    /// and events.
    /// </summary>
    public void Reset()
    {
      ResetErrors();
      ResetCounters();
    }

    public void ResetErrors()
    {
      IsSendReciveError = false;
      IsFrameParseError = false;
      IsConnectionLost = false;
      IsWrongConfigurationError = false;
      IsSlaveToSlaveTimeout = false;
      IsDefInputsError = false;
      IsWatchdogTimeout = false;
    }

    public void ResetCounters()
    {
      SendErrors = 0;
      ReceiveErrors = 0;
      ParseErrorsCounter = 0;
      WrongWorkingCounter = 0;
    }
    #endregion

    #region Notification

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// All callers pass the name explicitly; CallerMemberName only fills it for calls made without
    /// an argument.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      // Copying the handler to a local avoids a null invocation if the last subscriber detaches
      // between the check and the call.
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
  }
}
