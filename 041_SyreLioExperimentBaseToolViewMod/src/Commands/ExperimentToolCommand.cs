/*
 * Base command that keeps its enabled flag in step with a tool view model, the experiment model
 * under it, and that model's process and settings. Assigning ToolModel rewires event subscriptions
 * down that chain. Every change notification ends in UpdateCanExecute, as does any communication
 * event for the selected target, which arrives on the UI thread. Subclasses override
 * UpdateCanExecute to set CanExecuteProp from the current state. CanExecute just returns the
 * cached flag, and a change to that flag raises the can-execute notification.
 */
using System.Diagnostics.CodeAnalysis;
using SyreLio.Core.Base.Errors;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.UI.WPF;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Tools.Model;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.ExperimentBaseTool.ViewModel.Commands
{
    public class ExperimentToolCommand : CommandImpl, ICommandWithToolModel
    {
        #region members

        /// <summary>
        /// Protected so subclasses can read the selected target and experiment model through it. It
        /// is null when ToolModel was set to anything that is not an ExperimentBaseToolViewModel.
        /// </summary>
        protected ExperimentBaseToolViewModel toolModel;
        private ExperimentBaseModel _model;

        #endregion

        #region ICommandWithToolModel interface API

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public IToolModel ToolModel
        {
            get
            {
                return this.toolModel;
            }

            set
            {
                if (this.toolModel != value)
                {
                    // The as cast turns any other IToolModel into null, which then behaves like
                    // clearing the tool model.
                    ExperimentBaseToolViewModel newToolModel = value as ExperimentBaseToolViewModel;
                    // The field is updated first, so CanExecute is computed for the new view model;
                    // the old one is handed over so the handler can unsubscribe from it.
                    ExperimentBaseToolViewModel oldToolModel = this.toolModel;
                    this.toolModel = newToolModel;

                    this.OnToolModelChanged(oldToolModel, newToolModel);
                }
            }
        }

        public ExperimentBaseModel Model
        {
            get
            {
                return this._model;
            }

            set
            {
                // The change handler runs before the field is assigned, so it unsubscribes from
                // the old model and subscribes to the new one while the field still holds the old
                // value.
                if (this._model != value)
                {
                    ExperimentBaseModel temp = value;
                    this.OnExperimentModelChanged(this._model, temp);

                    this._model = temp;
                }
            }
        }

        #endregion

        /// <summary>
        /// The subscription is made once per instance with delivery on the UI thread, so the
        /// handler can touch UI-bound state.
        /// </summary>
        public ExperimentToolCommand()
        {
            Messenger.Instance.GetEvent<Target.Model.CommunicationEvent>().Subscribe(this.SelectedTarget_CommunicationEvent, ThreadOption.UIThread);
        }

        #region overridables

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        protected virtual void OnToolModelChanged(ExperimentBaseToolViewModel oldToolModel, ExperimentBaseToolViewModel newToolModel)
        {
            if (oldToolModel != null)
            {
                oldToolModel.ModelChangedEvent -= this.ToolModel_ModelChangedEvent;
            }

            if (newToolModel != null)
            {
                newToolModel.ModelChangedEvent += this.ToolModel_ModelChangedEvent;
                // Assigning Model hooks the experiment model's events and, through
                // OnExperimentModelChanged, the process and settings events as well.
                this.Model = newToolModel.Model;
            }

            this.UpdateCanExecute();
        }

        protected void OnExperimentModelChanged(ExperimentBaseModel oldModel, ExperimentBaseModel newModel)
        {
            if (oldModel != null)
            {
                oldModel.ExperimentSettingsModelChangedEvent -= this.Model_ExperimentSettingsModelChangedEvent;
                oldModel.ExperimentProcessModelChangedEvent -= this.Model_ExperimentProcessModelChangedEvent;
            }

            if (newModel != null)
            {
                newModel.ExperimentSettingsModelChangedEvent += this.Model_ExperimentSettingsModelChangedEvent;
                newModel.ExperimentProcessModelChangedEvent += this.Model_ExperimentProcessModelChangedEvent;
            }

            // Process handlers are rewired before settings handlers. Both paths end in
            // UpdateCanExecute, so the flag is recomputed for the new model.
            this.OnExperimentProcessModelChanged(oldModel == null ? null : oldModel.ExperimentProcess, newModel == null ? null : newModel.ExperimentProcess);
            this.OnExperimentSettingsModelChanged(oldModel == null ? null : oldModel.ExperimentSettings, newModel == null ? null : newModel.ExperimentSettings);
        }

        protected virtual void OnExperimentSettingsModelChanged(ExperimentSettingsModel oldExperimentSettings, ExperimentSettingsModel newExperimentSettings)
        {
            this.UpdateCanExecute();
        }

        /// <summary>
        /// Moves the thread-running and state-changed subscriptions from the old process to the new
        /// one, so a process swapped inside the same model keeps refreshing the flag.
        /// </summary>
        protected virtual void OnExperimentProcessModelChanged(ExperimentProcessModel oldExperimentProcess, ExperimentProcessModel newExperimentProcess)
        {
            if (oldExperimentProcess != null)
            {
                oldExperimentProcess.ThreadRunningChanged -= this.ExperimentProcess_ThreadRunningChanged;
                oldExperimentProcess.StateChanged -= this.ExperimentProcess_StateChanged;
            }

            if (newExperimentProcess != null)
            {
                newExperimentProcess.ThreadRunningChanged += this.ExperimentProcess_ThreadRunningChanged;
                newExperimentProcess.StateChanged += this.ExperimentProcess_StateChanged;
            }

            this.UpdateCanExecute();
        }

        #endregion

        #region event handlers

        private void ExperimentProcess_StateChanged(object sender, System.EventArgs e)
        {
            this.UpdateCanExecute();
        }

        private void ExperimentProcess_ThreadRunningChanged(object sender, System.EventArgs e)
        {
            this.UpdateCanExecute();
        }

        private void ToolModel_ModelChangedEvent(object sender, ValueChangedEventArgs<ExperimentBaseModel> e)
        {
            this.Model = this.toolModel.Model;
            this.OnExperimentModelChanged(e.OldValue, this.toolModel.Model);
        }

        private void Model_ExperimentSettingsModelChangedEvent(object sender, ValueChangedEventArgs<ExperimentSettingsModel> e)
        {
            // The new settings value is read from the tool view model rather than from the event
            // arguments.
            this.OnExperimentSettingsModelChanged(e.OldValue, this.toolModel.Model.ExperimentSettings);
        }

        private void Model_ExperimentProcessModelChangedEvent(object sender, ValueChangedEventArgs<ExperimentProcessModel> e)
        {
            this.OnExperimentProcessModelChanged(e.OldValue, this.toolModel.Model.ExperimentProcess);
        }

        #endregion

        #region ICommand

        private bool _canExecute = false;
        protected bool CanExecuteProp
        {
            get
            {
                return this._canExecute;
            }

            // Raises the notification only when the value actually changes, so repeated updates
            // with the same result stay quiet.
            set
            {
                if (this._canExecute != value)
                {
                    this._canExecute = value;
                    this.RaiseCanExecute();
                }
            }
        }

        /// <summary>
        /// The default rule is enabled whenever a tool view model is set. This version raises the
        /// notification even when the flag did not change.
        /// </summary>
        protected virtual void UpdateCanExecute()
        {
            this.CanExecuteProp = this.toolModel != null;
            this.RaiseCanExecute();
        }

        public override bool CanExecute(object parameter)
        {
            return this._canExecute;
        }
        
        #endregion

        #region Messages received handlers

        /// <summary>
        /// Ignores events without a target and events for any target other than the tool view
        /// model's selected one.
        /// </summary>
        private void SelectedTarget_CommunicationEvent(Target.Model.CommunicationEventData value)
        {
            if (value.TargetModel != null)
            {
                if (this.ToolModel != null && value.TargetModel == this.ToolModel.SelectedTarget)
                {
                    this.UpdateCanExecute();
                }
            }
        }

        #endregion
    }
}
