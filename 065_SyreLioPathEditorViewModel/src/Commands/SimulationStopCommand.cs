/*
 * Stops a running path simulation: Execute asks the tool's runtime worker to stop, and the command
 * is enabled only while the runtime model reports IsRunning. Assigning ToolModel moves the
 * OnIsRunningChangedEvent subscription from the previous tool's runtime model to the new one, so
 * enablement follows the current simulation's state.
 */
using System;
using System.Windows.Input;
using SyreLio.Core.UI.WPF;
using SyreLio.Tools.Model;
using SyreLio.Core.UI;
using SyreLio.View.Model.Commands;
using SyreLio.Target.Model;
using Common.Logging;
using SyreLio.GmasScriptManager.Model;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    [ToolCommand()]
    public class SimulationStopCommand : CommandImpl, ICommandWithToolModel
    {
        #region Fields
        /// <summary>
        /// Changed only through CanExecuteProp, so listeners are notified whenever the cached value
        /// flips.
        /// </summary>
        private bool _canExecute;

        protected PathEditorToolViewModel toolModel;

        private static readonly ILog log = LogManager.GetLogger(typeof(SimulationRunCommand));
        #endregion //Fields

        #region Methods

        #region ICommand implementation
        /// <summary>
        /// The parameter is ignored; Stop only clears the worker's flag, so the simulation ends at
        /// its next check and IsRunning stays set until the worker completes.
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(this.toolModel))
            {
                PathSimulationViewModel pathSimulationViewModel = this.toolModel.PathSimulationViewModel;

                // Nothing happens when there is no simulation view model or table model.
                if (pathSimulationViewModel == null || pathSimulationViewModel.TableModel == null)
                {
                    return;
                }

                pathSimulationViewModel.RuntimeWorker.Stop();

            }

        }

        public override bool CanExecute(object parameter)
        {
            return _canExecute;
        }


        #endregion

        #region Helpers
        protected bool CanExecuteProp
        {
            get
            {
                return _canExecute;
            }
            set
            {
                // Notification is raised only when the value actually changes.
                if (_canExecute != value)
                {
                    _canExecute = value;
                    RaiseCanExecute();
                }
            }
        }
        #endregion
        #endregion //Methods

        #region ICommandWithToolModel
        public IToolModel ToolModel
        {
            get { return this.toolModel; }
            set
            {
                if (this.toolModel != value)
                {
                    // Unsubscribing first stops the old runtime model from driving this command's
                    // state.
                    if (this.toolModel != null)
                    {
                        this.toolModel.PathSimulationViewModel.RuntimeModel.OnIsRunningChangedEvent -= RuntimeModel_OnIsRunningChangedEvent;
                    }

                    this.toolModel = value as PathEditorToolViewModel;
                    this.toolModel.PathSimulationViewModel.RuntimeModel.OnIsRunningChangedEvent += RuntimeModel_OnIsRunningChangedEvent;
                    UpdateCanExecute();
                }
            }
        }

        void RuntimeModel_OnIsRunningChangedEvent(object sender, EventArgs e)
        {
            UpdateCanExecute();
        }
        #endregion //ICommandWithToolModel

        /// <summary>
        /// Enabled only when every link of the chain exists and the state is IsRunning; any missing
        /// link disables the command.
        /// </summary>
        private void UpdateCanExecute()
        {
            if (toolModel != null && toolModel.PathSimulationViewModel != null &&
                toolModel.PathSimulationViewModel.RuntimeModel != null &&
                toolModel.PathSimulationViewModel.RuntimeModel.IsRunning == IsRunningState.IsRunning)
            {
                CanExecuteProp = true;
            }
            else
            {
                CanExecuteProp = false;
            }

        }
    }
}
