using System;
using System.ComponentModel;
using System.Xml.Serialization;
using SyreLio.Settings.Model.Tuner;

namespace SyreLio.Settings.Model.ToolSettings
{
    /// <summary>
    /// Settings of the tuner: where its files go, the frequency limitation switch and the
    /// parameters of each identification, design and verification step.
    /// </summary>
    [Serializable]
    public class TuningWizardToolSettingsModel : ToolSettingsModel, ICloneable, INotifyPropertyChanged
    {
        private bool _cancelFrequencyLimitation;
        private string _autoSavePath;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by OnSettingsSaved, after the settings page stored this instance.
        /// </summary>
        public event EventHandler SettingsSavedEvent;

        public TuningWizardToolSettingsModel()
        {
        }

        public TuningWizardToolSettingsModel(UserFilesModel userFilesModel)
        {
            ResetFolders(userFilesModel);
            AutoSavePath = userFilesModel.TuningWizardFolder;
        }

        /// <summary>
        /// The folder the tuner saves its results to on its own.
        /// </summary>
        [XmlAttribute]
        public string AutoSavePath
        {
            get { return _autoSavePath; }
            set
            {
                if (_autoSavePath != value)
                {
                    _autoSavePath = value;
                    OnPropertyChanged("AutoSavePath");
                }
            }
        }

        [XmlAttribute]
        public bool CancelFrequencyLimitation
        {
            get { return _cancelFrequencyLimitation; }
            set
            {
                if (_cancelFrequencyLimitation != value)
                {
                    _cancelFrequencyLimitation = value;
                    OnPropertyChanged("CancelFrequencyLimitation");
                }
            }
        }

        [XmlElement]
        public CommutationAndSensorCalibrationSettings CommutationAndSensorCalibrationSettings { get; set; } = new CommutationAndSensorCalibrationSettings();

        [XmlElement]
        public CurrentExperimentSettings CurrentExperimentSettings { get; set; } = new CurrentExperimentSettings();

        [XmlElement]
        public CurrentOpenLoopIdSettings CurrentOpenLoopIdSettings { get; set; } = new CurrentOpenLoopIdSettings();

        [XmlElement]
        public CurrentClosedLoopIdSettings CurrentClosedLoopIdSettings { get; set; } = new CurrentClosedLoopIdSettings();

        [XmlElement]
        public CurrentControllerMakerSettings CurrentControllerMakerSettings { get; set; } = new CurrentControllerMakerSettings();

        [XmlElement]
        public LoopShapingCurrentControllerMakerSettings LoopShapingCurrentControllerMakerSettings { get; set; } = new LoopShapingCurrentControllerMakerSettings();

        [XmlElement]
        public StepResponseTestSettings StepResponseTestSettings { get; set; } = new StepResponseTestSettings();

        [XmlElement]
        public VelocityLoopFastIdSettings VelocityLoopFastIdSettings { get; set; } = new VelocityLoopFastIdSettings();

        [XmlElement]
        public VelocityLoopSineSweepSettings VelocityLoopSineSweepSettings { get; set; } = new VelocityLoopSineSweepSettings();

        [XmlElement]
        public VelocityControllerMakerSettings VelocityControllerMakerSettings { get; set; } = new VelocityControllerMakerSettings();

        [XmlElement]
        public LoopShapingVelocityControllerMakerSettings LoopShapingVelocityControllerMakerSettings { get; set; } = new LoopShapingVelocityControllerMakerSettings();

        [XmlElement]
        public PositionControllerMakerSettings PositionControllerMakerSettings { get; set; } = new PositionControllerMakerSettings();

        [XmlElement]
        public LoopShapingPositionControllerMakerSettings LoopShapingPositionControllerMakerSettings { get; set; } = new LoopShapingPositionControllerMakerSettings();

        [XmlElement]
        public VelocityPositionDesignSettings VelocityPositionDesignSettings { get; set; } = new VelocityPositionDesignSettings();

        [XmlElement]
        public VelocityBodeVerificationSettings VelocityBodeVerificationSettings { get; set; } = new VelocityBodeVerificationSettings();

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.TuningWizardFolder;
        }

        /// <summary>
        /// A first run starts from the factory values of the options the user can edit.
        /// </summary>
        public void OnFirstSetting(bool isSmallScreen)
        {
            ResetEditableSettings();
        }

        public void ResetToFactoryDefaults(UserFilesModel userFilesModel)
        {
            ResetFolders(userFilesModel);
            AutoSavePath = userFilesModel.TuningWizardFolder;
            ResetEditableSettings();
        }

        public void OnSettingsSaved()
        {
            if (SettingsSavedEvent != null)
            {
                SettingsSavedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The editable groups are copied, so changes on the clone leave this instance as it is.
        /// The fixed experiment parameters are shared.
        /// </summary>
        public object Clone()
        {
            var clone = (TuningWizardToolSettingsModel)MemberwiseClone();
            clone.VelocityLoopFastIdSettings = (VelocityLoopFastIdSettings)VelocityLoopFastIdSettings.Clone();
            clone.VelocityLoopSineSweepSettings = (VelocityLoopSineSweepSettings)VelocityLoopSineSweepSettings.Clone();
            clone.VelocityPositionDesignSettings = (VelocityPositionDesignSettings)VelocityPositionDesignSettings.Clone();
            clone.VelocityBodeVerificationSettings = (VelocityBodeVerificationSettings)VelocityBodeVerificationSettings.Clone();
            return clone;
        }

        private void ResetEditableSettings()
        {
            CancelFrequencyLimitation = false;
            VelocityLoopFastIdSettings.ResetToFactoryDefaults();
            VelocityLoopSineSweepSettings.ResetToFactoryDefaults();
            VelocityPositionDesignSettings.ResetToFactoryDefaults();
            VelocityBodeVerificationSettings.ResetToFactoryDefaults();
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
