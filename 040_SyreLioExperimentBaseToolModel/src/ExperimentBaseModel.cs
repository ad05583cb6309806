/*
 * Top-level container for one experiment, holding its settings, its run-time process state and its
 * result data. Each setter ignores assignment of the same reference; otherwise it stores the new
 * object, raises PropertyChanged, and for settings and process also raises a typed changed event
 * carrying the previous object. Listeners thus get the replaced object from the event args and the
 * new one from the sender's property. Experiment data has no typed event and is announced only
 * through PropertyChanged.
 */
using SyreLio.Core.Base.EventsArgs;
using System;
using System.ComponentModel;


namespace SyreLio.ExperimentBaseTool.Model
{
    public class ExperimentBaseModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when experiment model changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<ExperimentSettingsModel>> ExperimentSettingsModelChangedEvent;

        /// <summary>
        /// Occurs when experiment process changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<ExperimentProcessModel>> ExperimentProcessModelChangedEvent;

        #region Fields

        // The experiment settings from the file
        private ExperimentSettingsModel experimentModel;

        // The experiment process model
        // this is the stuff that changes during the experiment
        private ExperimentProcessModel experimentProcess;

        // The experiment data model- results.
        private ExperimentDataModel experimentData;
        #endregion

        #region Properties

        /// <summary>
        /// Get or set the experiment settings.
        /// </summary>
        public ExperimentSettingsModel ExperimentSettings
        {
            get
            {
                return experimentModel;
            }
            set
            {
                if (experimentModel != value)
                {
                    // The previous object must be captured before the field is overwritten,
                    // because it is the only value handed to the changed event.
                    ExperimentSettingsModel oldExperimentModel = experimentModel;
                    experimentModel = value;
                    // PropertyChanged is raised before the typed event, so its handlers run first,
                    // and both sets of handlers see the new value already stored.
                    OnPropertyChanged("ExperimentSettings");
                    // On the first assignment OldValue is null; when a settings object is replaced
                    // with null, OldValue holds the old one and the property now returns null.
                    OnExperimentModelChanged(oldExperimentModel);
                }
            }
        }

        /// <summary>
        /// Get or set the experiment process model.
        /// </summary>
        public ExperimentProcessModel ExperimentProcess
        {
            get
            {
                return experimentProcess;
            }
            set
            {
                if (experimentProcess != value)
                {
                    // Captured before the overwrite for the same reason as the settings setter:
                    // the event needs the replaced process model.
                    ExperimentProcessModel oldExperimentProcess = experimentProcess;
                    experimentProcess = value;
                    OnPropertyChanged("ExperimentProcess");
                    OnExperimentProcessModelChanged(oldExperimentProcess);
                }
            }
        }

        /// <summary>
        /// Get or set the experiment process return value.
        /// </summary>
        public ExperimentDataModel ExperimentData
        {
            get
            {
                return experimentData;
            }
            set
            {
                if (experimentData != value)
                {
                    experimentData = value;
                    OnPropertyChanged("ExperimentData");
                }
            }
        }

        #endregion

        #region Event's Methods

        /// <summary>
        /// Invokes when the experiment model proeprty has changed.
        /// </summary>
        /// <param name="oldExperimentModel">The old value.</param>
        private void OnExperimentModelChanged(ExperimentSettingsModel oldExperimentModel)
        {
            if(ExperimentSettingsModelChangedEvent != null)
            {
                // Only OldValue is filled in; handlers read the new settings from the sender's
                // ExperimentSettings property.
                ExperimentSettingsModelChangedEvent(this, new ValueChangedEventArgs<ExperimentSettingsModel>() { OldValue = oldExperimentModel } );
            }
        }

        /// <summary>
        /// Invokes when the experiment process proeprty has changed.
        /// </summary>
        /// <param name="oldExperimentProcess">The old value.</param>
        private void OnExperimentProcessModelChanged(ExperimentProcessModel oldExperimentProcess)
        {
            if (ExperimentProcessModelChangedEvent != null)
            {
                // Same pattern as the settings event: the args carry only the replaced process
                // model, and the new one is read from the sender.
                ExperimentProcessModelChangedEvent(this, new ValueChangedEventArgs<ExperimentProcessModel>() { OldValue = oldExperimentProcess });
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when the value of property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Trigger the property change event.
        /// </summary>
        /// <param name="name">The property name.</param>
        public void OnPropertyChanged(string name)
        {
            // With no subscribers the notification is skipped; unlike the typed events, this one
            // is raised for all three properties.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion


    }
}
