/*
 * Base for the download stage commands: an ICommand that can always execute, whose Execute and
 * StageCanceled do nothing until a subclass overrides them. A stage reports completion through
 * StageFinished, which ends the download model first and then notifies StageFinishedEvent
 * subscribers. Target connection is handed to a shared helper that works on the same model.
 */
using SyreLio.Target.Model;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SyreLio.UploadsAndDownloads.ViewModel;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands
{
    /// <summary>
    /// Base stage command.
    /// </summary>
    public class StageCommandBase : ICommand
    {
        #region PublicProperties
        /// <summary>
        /// Must be set before StageFinished or ConnectTargets is used; StageFinished dereferences
        /// it directly.
        /// </summary>
        public DownloadPageModel DownloadModel { get; set; }
        #endregion // PublicProperties

        #region Public Functions
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raised only through StageFinished, after the model has been ended.
        /// </summary>
        public EventHandler StageFinishedEvent;

        public virtual void Execute(object parameter)
        {
            // Does nothing.
        }

        public void StageFinished()
        {
            this.DownloadModel.End();
            this.RaiseStageFinishedEvent();
        }

        /// <summary>
        /// Rises event when stage has finished successfully.
        /// </summary>
        private void RaiseStageFinishedEvent()
        {
            // Nothing is raised when no handler is attached.
            if (this.StageFinishedEvent != null)
            {
                this.StageFinishedEvent(this, EventArgs.Empty);
            }
        }

        public virtual void StageCanceled()
        {
            // Does nothing.
        }
        #endregion // Public Functions

        #region Protected Functions
        /// <summary>
        /// Returns the helper's result for the given targets, passing stageDesc and DownloadModel
        /// through unchanged.
        /// </summary>
        protected bool ConnectTargets(IEnumerable<TargetModel> targetsList, string stageDesc)
        {
            return DownloadUtils.WFD_ConnectTargets(targetsList, stageDesc, DownloadModel);
        }

        #endregion // Protected Functions
    }
}
