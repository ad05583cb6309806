/*
 * Downloads a GMAS device's user files to its target, converting error-mapping and ECAM table
 * sources first when they are not already in the target format. Execute walks the file list and
 * sends each file either straight to DownloadSingleFile or through a converter, whose output files
 * DownloadConvertedFiles then sends one by one. Each transfer is asynchronous: DownloadFileToGmas
 * starts it with StartEvent, ProgressEvent and FinishEvent as callbacks. DownloadSingleFile then
 * blocks by polling the shared currentFileOnDownloading flag until FinishEvent or a failure path
 * clears it. Cancellation is picked up through CheckUserCanceledProcess and checked between files,
 * so a transfer already running is waited out rather than aborted.
 */
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Enums;
using SyreLio.Common.Interfaces;
using SyreLio.ErrorMapping.ViewModel.Commands;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands
{
    /// <summary>
    /// Stage command Download GMAS user files to target.
    /// </summary>
    public class DownloadGmasUserFilesCmd : ICommand
    {
        #region Public Properties

        /// <summary>
        /// Must be assigned before Execute runs; every status message, progress tick and
        /// cancellation check goes through it.
        /// </summary>
        public DownloadPageModel DownloadModel;

        #endregion // Public Properties

        #region Private Properties
        private const string ECamFileExtension = ".cam";
        private const string ErrorMappingFileExtension = ".txt";
        /// <summary>
        /// Error codes from the finish callback that, together with a non-empty last TFTP error
        /// text, select the TFTP-specific failure message.
        /// </summary>
        private const int TftpConnectionFailedError = 1;
        private const int TftpConnectionTerminatedError = -2;
        /// <summary>
        /// Poll period in milliseconds for the blocking wait in DownloadSingleFile.
        /// </summary>
        private const int DownloadWaitInterval = 100;
        /// <summary>
        /// Counts successful FinishEvent calls; reset for every user file so DownloadConvertedFiles
        /// can compare it with that file's number of converted outputs.
        /// </summary>
        private int succeedDownloadCounter;
        /// <summary>
        /// Set before a transfer starts and cleared by FinishEvent or by DownloadFileToGmas on
        /// failure; DownloadSingleFile spins while it is true.
        /// </summary>
        private bool currentFileOnDownloading;
        /// <summary>
        /// Set once the model reports Closing; nothing in this class clears it, so after a cancel
        /// this instance downloads nothing further.
        /// </summary>
        private bool userCanceled;
        private ILog log = LogManager.GetLogger(typeof(DownloadGmasUserFilesCmd));
        /// <summary>
        /// Name used in status messages by FinishEvent; holds a bare file name for direct downloads
        /// and a full converted-file path during DownloadConvertedFiles.
        /// </summary>
        private string fileName = string.Empty;
        /// <summary>
        /// The file as chosen in the list; FinishEvent compares against it to tell a direct
        /// download from one converted output.
        /// </summary>
        private string fileNameSelectedByUser = string.Empty;
        private string gmasName = string.Empty;
        #endregion // Private Properties

        #region Contructor
        public DownloadGmasUserFilesCmd()
        {
        }

        #endregion // Contructor

        #region Public Functions

        #region ICommand Interface

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Expects a GmasData; null or any other type is only logged. Runs synchronously, blocking
        /// the caller until every file has finished or a cancel is seen. Any exception thrown while
        /// converting or downloading ends the whole run with a single error for the GMAS.
        /// </summary>
        public void Execute(object parameter)
        {
            if (parameter != null)
            {
                GmasData gmasData = parameter as GmasData;
                if (gmasData != null)
                {
                    try
                    {
                        this.gmasName = gmasData.GmasName;
                        string tempset = System.IO.Path.GetTempPath();
                        string tempSubFolder = string.Empty;
                        foreach (FileData userFile in gmasData.FileList)
                        {
                            FileInfo fi = userFile.FileProp;
                            this.succeedDownloadCounter = 0;
                            if (fi != null)
                            {
                                this.fileName = Path.GetFileName(fi.FullName);
                                this.fileNameSelectedByUser = this.fileName;
                                // Only the immediate parent folder name decides the route: for a
                                // file in folder X, it is converted only when X matches the
                                // error-mapping or ECAM tables folder name.
                                string parentDir = Path.GetFileName(Path.GetDirectoryName(fi.FullName));
                                // check if file should convert
                                if (parentDir == Resource.ErrorMappingDirectoryName)
                                {
                                    // The extension is lower-cased first, so A.TXT is also sent
                                    // as-is.
                                    if (fi.Extension.ToLower() == ErrorMappingFileExtension)
                                    {
                                        DownloadSingleFile(gmasData, fi.FullName);
                                    }
                                    else
                                    {
                                        // Checked before conversion so a cancel seen after the
                                        // previous file also skips the conversion work.
                                        if (this.userCanceled)
                                        {
                                            return;
                                        }
                                        tempSubFolder = Path.Combine(tempset, Resource.ErrorMappingUserFilesTempFolderName);
                                        // Converted .txt files are written under a fixed subfolder
                                        // of the user's temp directory; a null or empty result
                                        // means nothing is downloaded for this file and no message
                                        // is set here.
                                        List<string> convertedFiles = ErrorMappingUtility.ConvertGmasFilesToTxt(fi.FullName, tempSubFolder);
                                        if (convertedFiles != null && convertedFiles.Count > 0)
                                        {
                                            DownloadConvertedFiles(gmasData, convertedFiles);
                                        }
                                    }
                                }
                                else if (parentDir == Resource.ECAMTablesDirectoryName)
                                {
                                    if (fi.Extension.ToLower() == ECamFileExtension)
                                    {
                                        DownloadSingleFile(gmasData, fi.FullName);
                                    }
                                    else
                                    {
                                        // The converter is looked up by name at run time; if the
                                        // factory returns nothing usable as an ICommand, the file
                                        // is skipped without a message.
                                        ICommand command = ClassFactory.Instance.GetObject("GenerateCamFiles") as ICommand;
                                        if (command != null)
                                        {
                                            IEcamData ecamData = new EcamData();
                                            ecamData.FilePath = fi.FullName;
                                            ecamData.Target = gmasData.GmasTarget;
                                            tempSubFolder = Path.Combine(tempset, Resource.EcamTablesUserFilesTempFolderName);
                                            ecamData.OutputFolder = tempSubFolder;
                                            // The conversion runs in silent mode because it is
                                            // triggered from inside the download.
                                            ecamData.SilentMode = true;

                                            if (this.userCanceled)
                                            {
                                                return;
                                            }
                                            // After the conversion runs, every .cam file found in
                                            // OutputFolder is downloaded, whether or not this run
                                            // created it; a missing folder throws and is handled
                                            // by the outer catch.
                                            command.Execute(ecamData);

                                            // download the converted files to the target
                                            string[] convertedFiles = Directory.GetFiles(tempSubFolder, string.Format("*{0}", ECamFileExtension));
                                            if (convertedFiles != null && convertedFiles.Count() > 0)
                                            {
                                                DownloadConvertedFiles(gmasData, convertedFiles);
                                            }
                                        }
                                    }
                                }
                                else if (!this.userCanceled)
                                {
                                    DownloadSingleFile(gmasData, fi.FullName);
                                }
                            }

                            // Stops after the current file once a cancel has been seen; no final
                            // message is set here.
                            if (this.userCanceled)
                            {
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.log.Error(string.Format("Failed on downloading files to {0}", this.gmasName), ex);
                        // The model is ended here on failure; on a normal finish Execute itself
                        // does not call End.
                        this.DownloadModel.SetError(string.Format(Resource.LogUserFilesDownloadingFailed, this.gmasName));
                        this.DownloadModel.End();
                    }
                }
                else
                {
                    this.log.Fatal("Parameter type isn't GmasData");
                    return;
                }
            }
            else
            {
                this.log.Fatal("Parameter is NULL");
                return;
            }
        }

        #endregion // ICommand Interface

        /// <summary>
        /// Completion callback from the GMAS library for one transfer. A non-zero error produces a
        /// failure message, while success increments succeedDownloadCounter. It clears
        /// currentFileOnDownloading in every case, which releases the wait in DownloadSingleFile,
        /// so it has to arrive once for each started transfer.
        /// </summary>
        public void FinishEvent(int comHandle, LoadType type, DraleLix.GMAS.MMCLibDotNET.Error error)
        {
            string name = Path.GetFileName(this.fileName);
            if (error != 0)
            {
                string lasTftperror = MMCConnection.GetLastTftpError(comHandle);
                // TFTP text is shown only for error 1 or -2 with a non-empty last error; any other
                // failure gets the generic message and a log entry.
                if (!string.IsNullOrEmpty(lasTftperror) && ((int)error == TftpConnectionFailedError || (int)error == TftpConnectionTerminatedError))
                {
                    this.DownloadModel.SetError(string.Format(Resource.LogUserFilesDownloadingFileFailedTFTP, this.gmasName, name, lasTftperror.ToString(CultureInfo.InvariantCulture)));
                }
                else
                {
                    this.DownloadModel.SetError(string.Format(Resource.LogUserFilesDownloadingFileFailed, this.gmasName, name));
                    this.log.Error(string.Format("Failed download file '{0}' to {1}", this.fileName, this.gmasName));
                }
            }
            else
            {
                this.succeedDownloadCounter++;
                // A converted output is named differently from the selected file, so it only gets
                // a progress line and DownloadConvertedFiles posts the final result; a direct
                // download matches the selected name and is marked done here.
                if (this.fileNameSelectedByUser != name)
                {
                    this.DownloadModel.SetText(string.Format(Resource.LogUserFilesDownloadingFileCompletedSuccessfully, this.gmasName, name));
                }
                else
                {
                    this.DownloadModel.SetDone(string.Format(Resource.LogUserFilesDownloadingFileCompletedSuccessfully, this.gmasName, name));
                }

                this.log.Info(string.Format("Download file '{0}' to {1} completed successfully", this.fileName, this.gmasName));
            }

            this.currentFileOnDownloading = false;
            this.DownloadModel.EndlessLoopIncrement();
            this.CheckUserCanceledProcess();
        }

        /// <summary>
        /// Turns the model's Closing status into the sticky userCanceled flag; called after each
        /// transfer is started and after each one finishes.
        /// </summary>
        public void CheckUserCanceledProcess()
        {
            if (this.DownloadModel != null)
            {
                if (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
                {
                    this.userCanceled = true;
                }
            }
        }
        #endregion
        #region Private Functions

        /// <summary>
        /// Skips when canceled; otherwise starts the transfer and blocks, sleeping 100 ms between
        /// checks, until the flag is cleared.
        /// </summary>
        private void DownloadSingleFile(GmasData gmasModel, string fileName)
        {
            if (this.userCanceled)
            {
                return;
            }
            this.currentFileOnDownloading = true;
            this.DownloadFileToGmas(gmasModel.GmasTarget.Communication as IGMASCommunication, fileName);
            while (this.currentFileOnDownloading)
            {
                System.Threading.Thread.Sleep(DownloadWaitInterval);
            }
        }

        /// <summary>
        /// Starts one transfer through the GMAS communication with this command's three callbacks.
        /// If the communication is missing or the file does not exist, it clears the flag at once
        /// so the caller's wait returns without a message.
        /// </summary>
        private void DownloadFileToGmas(IGMASCommunication gmas, string file)
        {
            GMASStartOperationCallback startOperationEvent = null;
            GMASProgressOperationCallback progressOperationEvent = null;
            GMASFinishOperationCallback finishOperationEvent = null;
            IGMASCommunication gmasCommunication = gmas;
            if (gmasCommunication != null && !string.IsNullOrEmpty(file) && File.Exists(file))
            {
                bool initOperation = true;

                if (startOperationEvent == null)
                {
                    startOperationEvent = new GMASStartOperationCallback(StartEvent);
                }
                if (progressOperationEvent == null)
                {
                    progressOperationEvent = new GMASProgressOperationCallback(ProgressEvent);
                }
                string fileName = Path.GetFileName(file);
                try
                {

                    if (finishOperationEvent == null)
                    {
                        finishOperationEvent = new GMASFinishOperationCallback(FinishEvent);
                    }
                    // A false return, like an exception, means the transfer never started, so no
                    // FinishEvent will come to clear the flag.
                    initOperation = gmasCommunication.DownloadUserFile(file, startOperationEvent, progressOperationEvent, finishOperationEvent);
                }
                catch (Exception ex)
                {
                    this.log.Error(string.Format("Failed download file '{0}' to {1}", file, this.gmasName), ex);
                    this.DownloadModel.SetError(string.Format(Resource.LogUserFilesDownloadingFileFailed, this.gmasName, fileName));
                    this.DownloadModel.End();
                    this.currentFileOnDownloading = false;
                }
                // Both failure paths end the model and clear the flag themselves; after an
                // exception initOperation is still true, so only one error is reported.
                if (!initOperation)
                {
                    this.log.Error(string.Format("Failed download file '{0}' to {1}", file, this.gmasName));
                    this.DownloadModel.SetError(string.Format(Resource.LogUserFilesDownloadingFileFailed, this.gmasName, fileName));
                    this.DownloadModel.End();
                    this.currentFileOnDownloading = false;
                }

                CheckUserCanceledProcess();
            }
            else
            {
                this.currentFileOnDownloading = false;
            }
        }

        /// <summary>
        /// Sends each converted file, then reports one outcome for the selected source file by
        /// comparing successes with the number of converted files. With 3 files, 3 successes mark
        /// it done, 0 reports failure, and 1 or 2 report partial completion. A cancel stops the
        /// loop early, so the files not yet sent count as not succeeded.
        /// </summary>
        private void DownloadConvertedFiles(GmasData gmasModel, IEnumerable<string> convertedFiles)
        {
            if (convertedFiles != null)
            {
                // Announces the successful conversion before any transfer starts.
                this.DownloadModel.SetText(string.Format(Resource.LogUserFilesConvertFileCompletedSuccessfully, gmasModel.GmasName, this.fileNameSelectedByUser));
                foreach (string file in convertedFiles)
                {
                    if (this.userCanceled)
                    {
                        break;
                    }

                    // FinishEvent reads this to name the file in its messages.
                    this.fileName = file;
                    this.DownloadSingleFile(gmasModel, file);
                }

                if (this.succeedDownloadCounter == convertedFiles.Count())
                {
                    this.DownloadModel.SetDone(string.Format(Resource.LogUserFilesDownloadingFileCompletedSuccessfully, gmasModel.GmasName, this.fileNameSelectedByUser));
                }
                else if (this.succeedDownloadCounter == 0)
                {
                    this.DownloadModel.SetError(string.Format(Resource.LogUserFilesDownloadingFileFailed, gmasModel.GmasName, this.fileNameSelectedByUser));
                }
                else
                {
                    this.DownloadModel.SetDone(string.Format(Resource.LogUserFilesDownloadingFileCompletedPartial, gmasModel.GmasName, this.fileNameSelectedByUser));
                }
            }
        }

        /// <summary>
        /// The start and progress callbacks only advance the model's endless progress indicator.
        /// </summary>
        private void StartEvent(int handle, LoadType type)
        {
            this.DownloadModel.EndlessLoopIncrement();
        }
        private void ProgressEvent(int comHandle, LoadType type, uint dataSize, Stage stage)
        {
            this.DownloadModel.EndlessLoopIncrement();
        }

        #endregion
    }

    /// <summary>
    /// Conversion request passed to the GenerateCamFiles command; SilentMode defaults to false.
    /// </summary>
    public class EcamData : IEcamData
    {
        public EcamData()
        {
            SilentMode = false;
        }

        #region IEcamData Members

        public string FilePath { get; set; }
        public string OutputFolder { get; set; }
        public TargetModel Target { get; set; }
        public bool SilentMode { get; set; }
        #endregion
    }

}
