/*
 * Base view model for a ribbon panel that follows a programming model through weak event managers
 * and keeps CommandData in step with it. Assigning ToolModel moves both subscriptions to the new
 * model and seeds CommandData at once. After that, active-project events set CommandData to the
 * model and its active project, while programming events replace it with the raw event parameters.
 * Commands are looked up by type in the shared command repository and run with CommandData by
 * default. Subclasses react through the virtual hooks, and events are skipped while the model is
 * not visible.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming
{
	public class GmasProgrammingPanelBaseVM : INotifyPropertyChanged, IWeakEventListener
    {
        public GmasProgrammingPanelBaseVM()
        {
            AccessibleForProgrammingEvents = true;
        }

        private string _text;
        public string Text
        {
            get { return _text; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        private bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        private ProgrammingModel toolModel;
		public ProgrammingModel ToolModel
		{
            get { return toolModel; }
            // Listeners are detached from the old model before attaching to the new one, so one
            // panel never receives events from two models. Assigning the same model again detaches
            // and reattaches it. Assigning null only detaches and leaves CommandData as it was.
            set
            {
                if (toolModel != null)
                {
                    ProgrammingWeakEventManager.RemoveListener(toolModel, this);
                    ActiveProjectWeakEventManager.RemoveListener(toolModel, this);
                }
                toolModel = value;
                if (toolModel != null)
                {
                    ProgrammingWeakEventManager.AddListener(toolModel, this);
                    ActiveProjectWeakEventManager.AddListener(toolModel, this);

                    // Runs the active-project refresh right away so CommandData is filled before
                    // any event arrives. It does nothing if the model is currently not visible.
                    OnActiveProjectChanged(null, EventArgs.Empty);
                }
            }
        }

		public object[] CommandData { get; protected set; }

        public bool IsCommandDataEmpty
        {
            get { return (CommandData == null || CommandData.Length == 0); }
        }

        public bool IsCommandCanBeExecuted(Type commandType)
        {
            return IsCommandCanBeExecuted(commandType, CommandData);
        }

		/// <summary>
		/// Returns false when the type is null, there is no model, the model is hidden, or the
		/// repository has no command for the type. Otherwise the command's own CanExecute decides.
		/// </summary>
		public bool IsCommandCanBeExecuted(Type commandType, object parameter)
		{
            if (commandType == null || ToolModel == null || !ToolModel.Visible)
                return false;

            var command = Controller.Command.CommandRepository.Instance.GetCommand(commandType);
            if (command == null)
                return false;

            return command.CanExecute(parameter);
		}

		/// <summary>
		/// Unlike IsCommandCanBeExecuted, this does not check the model's visibility. The
		/// post-process hook runs only after a command was found and executed.
		/// </summary>
		public void ExecuteCommand(Type commandType, object parameter)
        {
            if (commandType == null)
                return;

		    var command = Controller.Command.CommandRepository.Instance.GetCommand(commandType);
            if (command == null)
                return;

            command.Execute(parameter);
            ExecuteCommandPostProcess(command, parameter);
        }

        public void ExecuteCommand(Type commandType)
        {
            ExecuteCommand(commandType, CommandData);
        }

        private void OnActiveProjectChanged(object sender, EventArgs e)
        {
            if (ToolModel == null || !ToolModel.Visible)
                return;

            // CommandData is rebuilt before the subclass hook runs, so ActiveProjectChanged
            // already sees the new project.
            CommandDataFromActiveProject();
            ActiveProjectChanged();
        }

	    private void OnProgrammingModelEvent(object[] parameters)
        {
            // Event data judged empty is dropped and leaves the previous CommandData in place.
            if (ProgrammingModel.IsProgrammingEventDataEmpty(parameters))
                return;

            if (!ToolModel.Visible)
                return;

            CommandDataFromEventData(parameters);
            ProgrammingModelEvent(ProgrammingModel.GetProgrammingEventType(parameters));
	    }

        /// <summary>
        /// Returns true for both subscribed managers, which marks the event as handled. When e is
        /// not ProgrammingEventArgs, a null parameter array is passed on.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(ProgrammingWeakEventManager))
            {
                object[] parameters = null;
                var programmingEventArgs = e as ProgrammingEventArgs;
                if (programmingEventArgs != null)
                {
                    parameters = programmingEventArgs.Parameters;
                }

                OnProgrammingModelEvent(parameters);
                return true;
            }

            if (managerType == typeof (ActiveProjectWeakEventManager))
            {
                OnActiveProjectChanged(sender, e);
                return true;
            }

            return false;
        }

		public event EventHandler UpdateToolTipText;
		public void FireUpdateToolTipText()
		{
			if (UpdateToolTipText != null)
				UpdateToolTipText(this, EventArgs.Empty);
		}

        public bool AccessibleForProgrammingEvents { get; protected set; }

        /// <summary>
        /// Default payload is a two-element array {model, active project}, or null when there is no
        /// model.
        /// </summary>
        public virtual void CommandDataFromActiveProject()
        { CommandData = ToolModel == null ? null : new object[] {ToolModel, ToolModel.ActiveProject}; }

        public virtual void CommandDataFromEventData(object[] parameters)
        { CommandData = parameters; }

        public virtual void ActiveProjectChanged() { }

        public virtual void ProgrammingModelEvent(ProgrammingModelEventType eventType) { }

        public virtual string GetToolTipText()
        { return string.Empty; }

        public virtual void ExecuteCommandPostProcess(ICommand command, object parameter) { }

		public void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
