/*
 * Base for commands that start an experiment or resume a paused one. Enablement follows the
 * connected target and the process state. Execute runs a fixed sequence: a resume-or-block check,
 * the subclass Validate, an OK/Cancel warning panel, then building the runtime model and starting
 * a thread with it. Subclasses supply the runtime model, the thread and the validation, and may
 * reuse ValidateExperimentSteps and ValidateFilePath, which report their failures through the
 * error service before returning false. The file-path check proves the experiment folder is
 * writable by creating and then deleting a probe file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.Properties;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ExperimentBaseTool.ViewModel.Commands
{
    public abstract class ExperimentRunCommand : ExperimentToolCommand
    {
        /// <summary>
        /// Set only by Execute, just before the thread starts, and passed to that thread; it stays
        /// null until the first confirmed run.
        /// </summary>
        protected ExperimentRuntimeModel RunTimeModel { get; private set; }

        protected override void UpdateCanExecute()
        {
            try
            {
                if (this.toolModel != null &&
                    this.toolModel.SelectedTarget != null &&
                    this.toolModel.SelectedTarget.Connected &&
                    this.toolModel.Model != null &&
                    this.toolModel.Model.ExperimentProcess != null)
                {
                    // Enabled while paused or pausing, so the same command resumes. It is also
                    // enabled when the process is stopped and its thread has finished. A running
                    // experiment, or a stopped one whose thread is still alive, disables it.
                    if (this.toolModel.Model.ExperimentProcess.ExperimentState == ExperimentState.ExperimentPause ||
                        this.toolModel.Model.ExperimentProcess.ExperimentState == ExperimentState.ExperimentPausing ||
                        (this.toolModel.Model.ExperimentProcess.IsExperimentStopped && !this.toolModel.Model.ExperimentProcess.IsThreadRunning))
                    {
                        this.CanExecuteProp = true;
                    }
                    else
                    {
                        this.CanExecuteProp = false;
                    }
                }
                else
                {
                    this.CanExecuteProp = false;
                }
            }
            catch
            {
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                // A paused experiment is resumed here and Execute returns without validating or
                // prompting; a running one simply returns.
                if (!CanStartNewExperiment())
                {
                    return;
                }

                if (!Validate())
                {
                    return;
                }

                // Cancel, or any result other than OK, aborts before any runtime model is built.
                DialogResult resultOKCancel = MessagePanel.ShowWarningMessagePanel(GetStartExperimentMsgCaption(), GetStartExperimentWarningMsg(), MessageBoxButtons.OKCancel);

                if (resultOKCancel != DialogResult.OK)
                {
                    return;
                }

                // Built only after confirmation; the same instance is stored and handed to the new
                // thread.
                this.RunTimeModel = GetRuntimeModel();

                // Start the thread:
                ExperimentThread mctsSampleThread = GetThreadInstance();
                mctsSampleThread.Start(this.RunTimeModel);
            }
            catch
            {
            }
        }

        protected virtual string GetStartExperimentMsgCaption()
        {
            return Resources.StartExperimentCaption;
        }

        protected virtual string GetStartExperimentWarningMsg()
        {
            return Resources.StartExperimentMessage;
        }

        /// <summary>
        /// Resuming only switches the shared process state back to running; subclasses can override
        /// this to do more.
        /// </summary>
        protected virtual void ResumeRunningAfterPause()
        {
            this.SetExperimentState(ExperimentState.ExperimentRunning);
        }

        /// <summary>
        /// Shows a NoExperimentSteps error when the step list is null or empty. When there are no
        /// settings at all, it returns false without any message.
        /// </summary>
        protected virtual bool ValidateExperimentSteps()
        {
            ExperimentSettingsModel experimentSettings = this.toolModel.Model.ExperimentSettings;
            if (experimentSettings != null)
            {
                BetterObservableCollection<ExpStepModel> experimentSteps = experimentSettings.ExperimentSteps;
                if (experimentSteps == null || experimentSteps.Count == 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "NoExperimentSteps");
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the target's file name without extension and rejects names with invalid
        /// characters. It then requires the experiment folder to exist and be writable; each
        /// failure shows its own error before false is returned.
        /// </summary>
        protected bool ValidateFilePath()
        {
            string fileName = this.toolModel.SelectedTargetVM.SettingsFilePathModel.FileNameWithoutExtension;

            bool validToContinue = true;

            if (StringHelper.IsContainInvalidFileNameChar(fileName))
            { // FileName with invalid chars
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "FilesNameInavlidChars");
                validToContinue = false;
            }
            else
            {
                // Check if the custom path exists.
                if (!Directory.Exists(this.toolModel.Model.ExperimentSettings.ExperimentPath))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "InvalidPath");
                    return false;
                }
                else if (!TryOpenExperimentFiles(fileName))
                {
                    validToContinue = false;
                }
            }

            return validToContinue;
        }

        protected abstract ExperimentRuntimeModel GetRuntimeModel();

        protected abstract ExperimentThread GetThreadInstance();

        protected abstract bool Validate();

        /// <summary>
        /// Returns NoExperiment whenever the tool view model, model or process is missing, so
        /// callers need no null checks.
        /// </summary>
        protected ExperimentState GetExperimentState()
        {
            var state = ExperimentState.NoExperiment;
            if (this.toolModel != null && this.toolModel.Model != null && this.toolModel.Model.ExperimentProcess != null)
            {
                state = this.toolModel.Model.ExperimentProcess.ExperimentState;
            }

            return state;
        }

        /// <summary>
        /// Does nothing when any link in that chain is null.
        /// </summary>
        protected void SetExperimentState(ExperimentState experimentState)
        {
            if (this.toolModel != null && this.toolModel.Model != null && this.toolModel.Model.ExperimentProcess != null)
            {
                this.toolModel.Model.ExperimentProcess.ExperimentState = experimentState;
            }
        }

        /// <summary>
        /// For example, in ExperimentPausing the state is set to running and false is returned, so
        /// Execute stops. Any state other than paused, pausing or running returns true.
        /// </summary>
        private bool CanStartNewExperiment()
        {
            bool result = true;

            ExperimentState state = GetExperimentState();
            if (state == ExperimentState.ExperimentPause || state == ExperimentState.ExperimentPausing)
            {
                ResumeRunningAfterPause();
                result = false;
            }
            else if (state == ExperimentState.ExperimentRunning)
            {
                result = false;
            }

            return result;
        }

        private bool TryOpenExperimentFiles(string experimentName)
        {
            string experimentFileDataPath;

            try
            {
                // The probe name is the experiment name, then _Data_, then a yyyy-MM-dd hh_mm_ss
                // stamp with a 12-hour hour, then .txt. Any exception while building or probing
                // the path counts as failure.
                experimentFileDataPath = Path.Combine(this.toolModel.Model.ExperimentSettings.ExperimentPath, string.Format(CultureInfo.InvariantCulture, "{0}_Data_{1}.txt", experimentName, DateTime.Now.AddYears(1).ToString("yyyy-MM-dd hh_mm_ss", CultureInfo.InvariantCulture)));

                if (!this.TryOpenFileAndWrite(experimentFileDataPath))
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the file for append and writes one line to prove write access. Whenever the file
        /// was opened, the finally block closes and deletes it, even after a failed write, and
        /// errors during that cleanup are ignored.
        /// </summary>
        private bool TryOpenFileAndWrite(string filePath)
        {
            StreamWriter writer = null;

            try
            {
                writer = new StreamWriter(filePath, true);
                writer.WriteLine(" ");
            }
            catch (Exception ex)
            {
                // A too-long path reports the exception text, access denial reports a fixed
                // message, and every other exception reports a generic unknown-error key; all of
                // them return false.
                if(ex is PathTooLongException)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "OpenFileFailed", ex.Message);
                    return false;
                }
                else if (ex is UnauthorizedAccessException)
                { // The program doesn't have permissions to write the file.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "OpenFileFailed", "Access is denied.");
                    return false;
                }
                else
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "OpenFileFailedUnknownError");
                    return false;
                }
            }
            finally
            {
                if (writer != null)
                {
                    try
                    {
                        writer.Close();
                        File.Delete(filePath);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return true;
        }
    }
}
