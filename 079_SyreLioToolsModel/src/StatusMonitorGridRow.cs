/*
 * Holds one bindable row of the status monitor grid: a target name and its typed text, a signal
 * with a description looked up in a command reference dictionary, an echo value, and display
 * flags, each raising PropertyChanged when it changes. Changing TargetName asks the owning
 * StatusMonitorToolModel's Targets for that target and picks which command reference dictionary
 * SignalList uses. Changing SingalText clears Echo, copies the text into Signal and refreshes
 * Description from SignalList. Echo and ShowGauge changes both pass through OnThumbPropertyChange,
 * which moves the gauge thumb to the parsed echo value.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SyreLio.Settings.Model;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF;
using SyreLio.Target.Model;
using System.Text.RegularExpressions;
using System.ComponentModel;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tools.Model
{
    public class StatusMonitorGridRow : INotifyPropertyChanged
    {
        #region Members and Properties

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private
        /// <summary>
        /// Owning tool model; it must be set before TargetName changes, because
        /// UpdateToRelevantSignalList reads its Targets.
        /// </summary>
        private StatusMonitorToolModel toolModel;

        /// <summary>
        /// Rows start with the NoneAstr target and the None signal; FindIndexToAppend in the tool
        /// model treats a row holding both placeholders as empty.
        /// </summary>
        private string _targetName = NotationConventions.NoneAstr;
        private string _echo;
        private string _echoTooltip;
        private bool _pinned;
        private string _targetText;
        private string _signal = NotationConventions.None;
        private string _singalText;
        private string _description;
        private bool _isSelected;
        private bool _showGauge;
        private LinearGaugeViewModel _guageVM;
        private bool _openGuageConfigPopUP;
        /// <summary>
        /// Starts as the Gold command reference taken from the application context when the row is
        /// created, until a target change switches it.
        /// </summary>
        private Dictionary<string, CommandReferenceObject> signalList = EASApplicationContext.Instance.GoldCommandReferenceModel.CommandReference;

        private static Regex indexedIdentifier = new Regex(@"^[a-z]{2}\[[0-9]+\]$",
                                                          RegexOptions.IgnoreCase);
        private static Regex legalParmeter = new Regex(@"^[a-z][a-z,0-9,_]{0,11}$",
                                                      RegexOptions.IgnoreCase);
        #endregion

        #region Public
        /// <summary>
        /// Holds the value that TargetName had before its most recent actual change.
        /// </summary>
        public string OldTargetName { get; private set; }

        public string TargetName
        {
            get { return _targetName; }
            set
            {
                // Null or empty becomes the placeholder, so setting "" on a row that already shows
                // NoneAstr counts as no change and raises nothing.
                if (string.IsNullOrEmpty(value))
                    value = NotationConventions.NoneAstr;

                if (_targetName != value)
                {
                    OldTargetName = _targetName;
                    _targetName = value;
                    OnPropertyChanged("TargetName");
                    // The signal list is re-chosen only after listeners have been told about the
                    // new name.
                    UpdateToRelevantSignalList(_targetName);
                }
            }
        }

        public string TargetText
        {
            get { return _targetText; }
            set
            {
                // An empty string is ignored and the previous text is kept.
                if (_targetText != value && value != "")
                {
                    _targetText = value;
                    OnPropertyChanged("TargetText");
                }
            }
        }

        public string Signal
        {
            get { return _signal; }
            set
            {
                if (_signal != value)
                {
                    if (string.IsNullOrEmpty(value))
                        _signal = NotationConventions.None;
                    else
                        _signal = value;
                    OnPropertyChanged("Signal");
                }
            }
        }

        public string SingalText
        {
            get { return _singalText; }
            set
            {
                if (_singalText != value)
                {                    
                    Echo = string.Empty;
                    // The chained assignment stores the incoming value itself in _singalText, so
                    // an empty text stays empty here while Signal becomes None.
                    _singalText = Signal = value;
                    OnPropertyChanged("SingalText");
                    
                    // The lookup key is the first two characters upper-cased, e.g. "mf[24]" gives
                    // "MF"; a null text gives an empty key, which normally finds nothing and
                    // clears Description.
                    string key = _singalText ?? string.Empty;
                    if (key.Count() > 2)
                        key = key.Substring(0, 2);
                    key = key.ToUpper();

                    // if signal exists updated description
                    if (SignalList != null && SignalList.ContainsKey(key))
                        Description = SignalList[key].Description;
                    else
                        Description = string.Empty;
                }
            }
        }

        /// <summary>
        /// The setter raises a notification on every assignment, even when the same dictionary is
        /// assigned again.
        /// </summary>
        public Dictionary<string, CommandReferenceObject> SignalList
        {
            get { return signalList; }
            set
            {
                signalList = value;
                OnPropertyChanged("SignalList");
            }
        }
        #endregion
        #endregion
        #region Methods

        public StatusMonitorGridRow(StatusMonitorToolModel toolModel)
        {
            ToolModel = toolModel;
        }

        /// <summary>
        /// Bus and Gib targets use the SimplIQ command reference; any other type, or a name that
        /// Targets does not resolve, falls back to the Gold reference.
        /// </summary>
        void UpdateToRelevantSignalList(string targetName)
        {
            TargetModel targetModel = this.toolModel.Targets.GetTarget(targetName);

            if (targetModel != null && (targetModel.TargetType == TargetType.Bus || targetModel.TargetType == TargetType.Gib))
                SignalList = EASApplicationContext.Instance.SimplIQCommandReferenceModel.CommandReference;
            else
                SignalList = EASApplicationContext.Instance.GoldCommandReferenceModel.CommandReference;
        }
        #endregion

        #region Properties

        public StatusMonitorToolModel ToolModel
        {
            get { return toolModel; }
            set { toolModel = value; }
        }

        public string Echo
        {
            get { return _echo; }
            set
            {
                if (_echo != value)
                {
                    _echo = value;
                    OnPropertyChanged("Echo");
                    OnThumbPropertyChange();
                }
            }
        }

        public string EchoTooltip
        {
            get { return _echoTooltip; }
            set
            {
                if (_echoTooltip != value)
                {
                    _echoTooltip = value;
                    OnPropertyChanged("EchoTooltip");
                }
            }
        }

        public bool Pinned
        {
            get { return _pinned; }
            set
            {
                if (_pinned != value)
                {
                    _pinned = value;
                    OnPropertyChanged("Pinned");
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool ShowGauge
        {
            get { return _showGauge; }
            set
            {
                if (_showGauge != value)
                {
                    _showGauge = value;
                    OnPropertyChanged("ShowGauge");
                    // The gauge model is created with the arguments 0 and 100 the first time
                    // ShowGauge changes, whichever way it changes.
                    if (GaugeVM == null)
                    {
                        GaugeVM = new LinearGaugeViewModel(0, 100);
                    }
                    OnThumbPropertyChange();
                }
            }
        }

        /// <summary>
        /// The setter notifies on every assignment without comparing values.
        /// </summary>
        public LinearGaugeViewModel GaugeVM
        {
            get { return _guageVM; }
            set
            {
                _guageVM = value;
                OnPropertyChanged("GaugeVM");
            }
        }

        public bool OpenGuageConfigPopUP
        {
            get { return _openGuageConfigPopUP; }
            set
            {
                if (_openGuageConfigPopUP != value)
                {
                    _openGuageConfigPopUP = value;
                    OnPropertyChanged("OpenGuageConfigPopUP");
                }
            }
        }
        #endregion
        #region Event and EventHandlers

        /// <summary>
        /// Handlers attached by the tool model from its RowPropertyChanged event receive these
        /// notifications.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Event and EventHandler
        #region Validation

        /// <summary>
        /// Does nothing unless the gauge is shown and exists; e.g. an echo of "42" sets the thumb
        /// to 42, while text that parses to NaN sets the illegal thumb index.
        /// </summary>
        private void OnThumbPropertyChange()
        {
            if (ShowGauge && GaugeVM != null)
            {
                double newEcho = _echo.ParseDouble();
                // Double.Equals is used because it treats NaN as equal to NaN, whereas the ==
                // operator returns false for NaN.
                if (newEcho.Equals(double.NaN))
                {
                    GaugeVM.ThumbIndex = LinearGaugeViewModel.IlegalTumbIndex;
                }
                else
                {
                    GaugeVM.ThumbIndex = newEcho;
                }
            }
        }        
        #endregion
    }
}
