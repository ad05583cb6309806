/*
 * Keeps the single-run Start button's tooltip in step with the experiment type through a chain of
 * subscriptions. When the command is set, it hooks the tool model's model-changed event. Each
 * model change moves the handler for settings-model changes from the old model to the current one,
 * and each settings change moves the PropertyChanged handler in the same way. Each level then
 * calls the next with empty arguments, so the tooltip is refreshed at once and not just on the
 * next change.
 */
using System.ComponentModel;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.ViewModel.Commands;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.View.Model.Toolbar;

namespace SyreLio.AutomatedIdentification.ViewModel
{
    /// <summary>
    /// To change the Start Toolbar Item Button in Single Experiment Run (Start Sinlge Experiment Execute Window).
    /// </summary>
    public class StartSingleExperimentVMCommand : ToolbarButtonVM
    {
        /// <summary>Identification Tool View Model</summary>
        private AutomatedIdentificationToolViewModel _toolModel;

        protected override void OnCommandChanged()
        {
            base.OnCommandChanged();
            AutomatedIdentificationSingleExperimentRunCommand command = Command as AutomatedIdentificationSingleExperimentRunCommand;
            if (command != null && command.ToolModel != null)
            {
                _toolModel = command.ToolModel as AutomatedIdentificationToolViewModel;
                if (_toolModel != null)
                {
                    _toolModel.ModelChangedEvent += OnModelChanged;
                    // The empty arguments have a null OldValue, so nothing is detached and only
                    // the current model is hooked.
                    OnModelChanged(this, new ValueChangedEventArgs<ExperimentBaseModel>());
                }
            }
        }

        private void OnModelChanged(object sender, ValueChangedEventArgs<ExperimentBaseModel> e)
        {
            if (e.OldValue != null)
            {
                e.OldValue.ExperimentSettingsModelChangedEvent -= OnExperimentSettingsModelChanged;
            }

            // When there is no current model, the old one is still detached and the settings
            // handler still runs, leaving the tooltip as it was.
            if (_toolModel.Model != null)
            {
                _toolModel.Model.ExperimentSettingsModelChangedEvent += OnExperimentSettingsModelChanged;
            }
            OnExperimentSettingsModelChanged(this, new ValueChangedEventArgs<ExperimentSettingsModel>());
        }

        private void OnExperimentSettingsModelChanged(object sender, ValueChangedEventArgs<ExperimentSettingsModel> e)
        {
            if (e.OldValue != null)
            {
                e.OldValue.PropertyChanged -= ExperimentSettings_PropertyChanged;
            }

            // Both the model and its settings must exist before the handler is attached.
            if (_toolModel.Model != null && _toolModel.Model.ExperimentSettings != null)
            {
                _toolModel.Model.ExperimentSettings.PropertyChanged += ExperimentSettings_PropertyChanged;
            }
            ApplyExperimentType();
        }

        private void ExperimentSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The literal must match the property name the settings raise; any other property
                // is ignored.
                case "ExperimentType":
                    ApplyExperimentType();
                    break;
            }
        }

        /// <summary>
        /// Sets the tooltip according to the experiment type.
        /// </summary>
        private void ApplyExperimentType()
        {
            // Null settings leave the previous tooltip as it was. Only ClosedLoopBodeVerification
            // selects the verify key, and every other type selects the identify key.
            if (_toolModel.AutomatedIdentificationSettings != null)
            {
                ToolTip = _toolModel.AutomatedIdentificationSettings.ExperimentType == ExperimentType.ClosedLoopBodeVerification
                    ? "AutomatedIdentification_Verify"
                    : "AutomatedIdentification_Identify";
            }
        }
    }
}
