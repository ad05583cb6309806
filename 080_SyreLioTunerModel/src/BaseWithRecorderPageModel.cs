/*
 * A view-model base that owns a recorder model and keeps the recorder's selected target in step
 * with the tool model's selected target. Each time the global tuning-wizard settings are saved,
 * their CancelFrequencyLimitation value is copied into CancelFrequencyLimit. A change in that flag
 * raises CancelFrequencyLimitChanged.
 */
using System;
using SyreLio.Core.WPF;
using SyreLio.Core.Model;
using SyreLio.Recorder.Model;
using SyreLio.Tools.Model;

namespace SyreLio.Tuner.Model
{
    public class BaseWithRecorderPageModel : ValidationViewModelBase
    {
        protected ParametersToolModelWithPages _toolModel;
        private RecorderToolModel _recorderToolModel;
        private bool _cancelFrequencyLimit;

        public event EventHandler CancelFrequencyLimitChanged;

        public BaseWithRecorderPageModel()
        {
            // The recorder is created here and has no setter, so RecorderModel is never null.
            _recorderToolModel = new RecorderToolModel();
            _recorderToolModel.AllowSaveRecordingSetups = false;
            // we can listen for the settings to changed event because the settings are global
            EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent += TuningWizardToolSettings_SettingsSavedEvent;
        }

        public virtual RecorderToolModel RecorderModel
        {
            get { return _recorderToolModel; }
        }

        public virtual TunerToolModel ToolModel
        {
            // The as-cast returns null when _toolModel holds a ParametersToolModelWithPages that
            // is not a TunerToolModel.
            get { return _toolModel as TunerToolModel; }
            set
            {
                // Detaches from the old model before the swap, so only the current tool model
                // drives target updates.
                if (_toolModel != null)
                {
                    _toolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
                }
                _toolModel = value;
                if (_toolModel != null)
                {
                    _toolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
                }
                
                // Syncs the recorder immediately; a null tool model clears the recorder's target.
                RecorderModel.SelectedTarget = _toolModel == null ? null : _toolModel.SelectedTarget;
            }
        }

        public bool CancelFrequencyLimit
        {
            get { return _cancelFrequencyLimit; }
            set
            {
                // The event is raised only on an actual change, so saving unchanged settings
                // raises nothing.
                if (_cancelFrequencyLimit != value)
                {
                    _cancelFrequencyLimit = value;
                    OnCancelFrequencyLimit();
                }
            }
        }

        private void OnCancelFrequencyLimit()
        {
            if (CancelFrequencyLimitChanged != null)
            {
                CancelFrequencyLimitChanged(this, EventArgs.Empty);
            }
        }

        private void TuningWizardToolSettings_SettingsSavedEvent(object sender, EventArgs e)
        {
            CancelFrequencyLimit = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CancelFrequencyLimitation;
        }

        void ToolModel_SelectedTargetChanged(object sender, SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
        {
            // Reads _toolModel, which is non-null whenever this handler is attached.
            RecorderModel.SelectedTarget = _toolModel.SelectedTarget;
        }
    }
}
