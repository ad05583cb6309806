/*
 * Page model for a current identification experiment. Phase selections and the maximum current
 * level are stored on a CurrentIdentModel, whose PropertyChanged events are re-raised under the
 * same names. The minimum level is read from application settings at construction and read again
 * whenever those settings are saved, and MaxCurrentLevel is validated between MinLevel and
 * MaxLevel. CurrentIdData must be assigned before the phase, level or RecorderModel members are
 * used. OnExperimentCompleted lets the caller announce the end of a run.
 */
using SyreLio.Core.UI.WPF.ValidationRules;
using System;

using System.ComponentModel;
using SyreLio.Core.Model;
using SyreLio.Tuner.Model.CurrentLoop;
using SyreLio.Core.Base.Utils;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Action;
namespace SyreLio.Tuner.CurrentPageModel.Model
{
    public class CurrentIdentificationPageModel : CurrentBasePageModel
    {


        #region Public Constants

        /// <summary>
        /// MaxLevel parameter name
        /// </summary>
        public const string MaxCurrentLevel_PARAM = "MaxCurrentLevel";

        /// <summary>
        /// Summary Parameter name.
        /// </summary>
        public const string Summary_PARAM = "Summary";

        #endregion

        #region Private Fields
        /// <summary>
        /// Default upper bound of 80 for MaxCurrentLevel until MaxLevel is set.
        /// </summary>
        private double _maxLevel = 80;

        /// <summary>
        /// Read once, through the application context singleton, when the instance is created;
        /// later updates arrive through the settings-saved handler.
        /// </summary>
        private double _minLevel = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CurrentExperimentSettings.MinCurrentLevel;

        private CurrentIdentModel _currentIdData;

        private string _summary;

        #endregion


        #region IModel Members
        /// <summary>
        /// Raised when the experiment is completed
        /// </summary>
        public event EventHandler ExperimentCompleted;
        #endregion

        #region C'tor

        public CurrentIdentificationPageModel() : base()
        {
            // The handler runs on every settings save, not only when the minimum level changes;
            // MinLevel's equality check filters out saves that leave it unchanged.
            EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent += new EventHandler(TuningWizardToolSettings_MinCurrentLevelChanged);
        }
        #endregion

        
        #region Public Functions

        void TuningWizardToolSettings_MinCurrentLevelChanged(object sender, EventArgs e)
        {
            MinLevel = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CurrentExperimentSettings.MinCurrentLevel;
        }

        /// <summary>
        /// Event handler for Current Identification page model property changes event.
        /// <br>
        /// For Recorder page model property changes raise property changed event 
        /// with same name. (For Recorder page model)
        /// </br>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CurrentIdData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications with a null or empty property name, which by convention mean all
            // properties changed, are dropped rather than forwarded.
            if (e != null && !string.IsNullOrEmpty(e.PropertyName))
            {
                    OnPropertyChanged(e.PropertyName, true);
            }
            
        }

        public override RecorderToolModel RecorderModel
        {
            // Throws NullReferenceException if CurrentIdData has not been assigned.
            get { return CurrentIdData.RecorderModel; }
        }

        public CurrentIdentModel CurrentIdData
        {
            get
            {
                return _currentIdData;
            }
            set
            {
                _currentIdData = value;
                // Each assignment subscribes to the new object; assigning null stores null in the
                // field and then throws at this line.
                _currentIdData.PropertyChanged += new PropertyChangedEventHandler(CurrentIdData_PropertyChanged);
            }
        }

        public double MaxLevel
        {
            get { return _maxLevel; }
            set
            {
                if (_maxLevel != value)
                {
                    _maxLevel = value;
                    OnPropertyChanged("MaxLevel", true);
                    // DynamicRange bounds MaxCurrentLevel by MinLevel and MaxLevel, so changing
                    // either bound re-raises it for revalidation. For example, with the level at
                    // 60, lowering MaxLevel from 80 to 50 makes it invalid.
                    OnPropertyChanged(MaxCurrentLevel_PARAM, true);
                }
            }
        }

        public double MinLevel
        {
            get { return _minLevel; }
            // The setter is private, so only the settings handler changes the lower bound.
            private set
            {
                if (_minLevel != value)
                {
                    _minLevel = value;
                    OnPropertyChanged("MinLevel", true);
                    OnPropertyChanged(MaxCurrentLevel_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Current level for the experiment
        /// </summary>
        [DynamicRange("MinLevel", "MaxLevel")]
        public int MaxCurrentLevel
        {
            get
            {
                // Returns 0 while the base GenericModel is null; otherwise it reads the level from
                // CurrentIdData.
                if (GenericModel != null)
                {
                    return CurrentIdData.MaxCurrentLevel;
                }

                return 0;
            }
            set
            {
                // There is no equality check, so every assignment raises MaxCurrentLevel;
                // CurrentIdData must be non-null.
                CurrentIdData.MaxCurrentLevel = value;
                OnPropertyChanged(MaxCurrentLevel_PARAM, true);
            }
        }

        /// <summary>
        /// Phase A chosen value.
        /// </summary>
        public bool PhaseA
        {
            get
            {
                return CurrentIdData.PhaseA;
            }
            set
            {
                // The phase flags live only in CurrentIdData; this model keeps no copy.
                CurrentIdData.PhaseA = value;
                OnPropertyChanged("PhaseA", true);
            }
        }

        /// <summary>
        /// Phase B chosen value.
        /// </summary>
        public bool PhaseB
        {
            get
            {
                return CurrentIdData.PhaseB;
            }
            set
            {
                CurrentIdData.PhaseB = value;
                OnPropertyChanged("PhaseB", true);
            }
        }

        /// <summary>
        /// Phase C chosen value.
        /// </summary>
        public bool PhaseC
        {
            get
            {
                return CurrentIdData.PhaseC;
            }
            set
            {
                CurrentIdData.PhaseC = value;
                OnPropertyChanged("PhaseC", true);
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification.
        /// </summary>
        public bool[] IdentifiedPhases { get; set; }

        public string Summary
        {
            get
            {
                return _summary;
            }
            set
            {
                // Raises Summary on every assignment, even when the text is the same.
                _summary = value;
                OnPropertyChanged(Summary_PARAM, true);
            }
        }

        #endregion


        #region Public methods

        public void OnExperimentCompleted()
        {
            // Nothing happens when no handler is attached.
            if (ExperimentCompleted != null)
            {
                ExperimentCompleted(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
