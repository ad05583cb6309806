/*
 * Base class for one step of an experiment run. Execute stores the runtime model, its experiment
 * model and the executor on the instance, posts the step's status message, then calls the subclass
 * ExecuteStep. Any exception is passed to ExperimentUtils.HandleError, and its result becomes the
 * step's result. Subclasses customize through the status, log and step-state overridables.
 * GetExperimentState reads the shared process state with null-safe fallbacks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Settings.Model;
using SyreLio.Main.Model;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public abstract class CommandStep : ICommandStep
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CommandStep));

        /// <summary>
        /// Each instance starts with a fresh Guid, which can be replaced through ID.
        /// </summary>
        private Guid _id = Guid.NewGuid();

        #region ICommandStep

        public ExperimentRuntimeModel RuntimeModel { get; set; }

        public ExperimentProcessExecutor ExperimentExecutor { get; set; }

        public ExperimentBaseModel ExperimentModel { get; set; }

        public bool? CanPause { get; set; }

        public Guid ID
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public virtual string CommandDescription
        {
            get { return string.Empty; }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public virtual bool Execute(IExperimentRuntimeModel runtimeModel, ExperimentProcessExecutor experimentProcessExecutor)
        {
            bool success = true;

            try
            {
                // The as cast leaves RuntimeModel null for any other implementation. The next line
                // then throws, and the exception goes to the error handler below.
                this.RuntimeModel = runtimeModel as ExperimentRuntimeModel;
                this.ExperimentModel = RuntimeModel.ExperimentModel;

                this.ExperimentExecutor = experimentProcessExecutor;

                // Update Main App Status bar
                UpdateStatusMessage();

                // Execute step
                success = this.ExecuteStep();
            }
            catch (Exception ex)
            {
                // Handle any error - Do not pass exception. The exception is already handled when it's thrown.
                success = ExperimentUtils.HandleError(ex, this.RuntimeModel, this);
            }

            return success;
        }

        #endregion

        protected ExperimentState GetExperimentState()
        {
            // Falls back to NoExperiment when the runtime model, its experiment model or the
            // process is missing, for example before Execute has run.
            var state = ExperimentState.NoExperiment;
            if (this.RuntimeModel != null && this.RuntimeModel.ExperimentModel != null && this.RuntimeModel.ExperimentModel.ExperimentProcess != null)
            {
                state = this.RuntimeModel.ExperimentModel.ExperimentProcess.ExperimentState;
            }

            return state;
        }

        protected abstract bool ExecuteStep();

        /// <summary>
        /// A null result model is ignored.
        /// </summary>
        protected virtual void SetStepState(ExpStepResultModel expStepResult, TestProcessState testProcessState)
        {
            if (expStepResult != null)
            {
                expStepResult.TestProcessState = testProcessState;
            }
        }

        /// <summary>
        /// The default empty message makes UpdateStatusMessage post nothing.
        /// </summary>
        protected virtual string GetStatusMassage()
        {
            return string.Empty;
        }

        protected virtual string GetInfoLogText()
        {
            return string.Empty;
        }

        protected virtual string GetDebugLogText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Posts only when a runtime model is set and the message is non-empty, so steps that do
        /// not override GetStatusMassage leave the status bar untouched.
        /// </summary>
        protected void UpdateStatusMessage()
        {
            // Update application status message (in Main status bar, leftmost).
            string statusMessage = GetStatusMassage();
            if (this.RuntimeModel != null && !string.IsNullOrEmpty(statusMessage))
            {
                MainModel.Instance.StatusModel.PostDefaultMessage(statusMessage);
            }
        }

        [SuppressMessage("Design", "CC0091:Use static method.", Justification = "Until the functionality isn't implemened this method is implement with dumb code.")]
        private void WriteToLog()
        {
        }
    }
}
