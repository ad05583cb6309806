/*
 * Runs the user-programs stage of a workspace download: it connects the targets of three program
 * collections, then downloads drive program images and copies IEC and C/C++ program files to
 * Maestro controllers. Drive downloads run asynchronously and report back through events; the
 * handlers find the drive in a shared concurrent dictionary, compare a checksum, remove the entry
 * and raise a completion flag once every drive has started and the dictionary is empty, and
 * Execute polls that flag before it finishes. Maestro files are staged in the temp folder and
 * uploaded over MMCConnection after the runtime is stopped, with .gexe and .pexe files also
 * getting their permissions changed. An optional startup script can be uploaded next, and a cancel
 * latched from DownloadModel's status is checked between steps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using DraleLix.Drive.EASComponents;
using SyreLio.Main.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.Base.Elements;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using System.Windows.Forms;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Core.Base.Strings;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Enums;
using SyreLio.GmasIEC61131Programming.Helper.Com;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands
{
    public class UserProgramsStageCommand : StageCommandBase
    {
        private static ILog log = LogManager.GetLogger(typeof(UserProgramsStageCommand));

        /// <summary>
        /// Maps each drive download that is still in flight to its drive. Entries are added in
        /// DownloadDriveImage and removed when Start fails, in OnFailed or in OnFinish, so an empty
        /// map after all drives have started means the drive part is done.
        /// </summary>
        private ConcurrentDictionary<IUploadDownloadModel, SingleAxisTargetModel> _driveDownloadModels = new ConcurrentDictionary<IUploadDownloadModel, SingleAxisTargetModel>();
        /// <summary>
        /// Checksum cache keyed by image path, so an image sent to several drives is read and
        /// summed once per run.
        /// </summary>
        private ConcurrentDictionary<string, int> _checkSums = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// Set after the drive loop ends, or when it is aborted, so CheckIfDownloadDrivesCompleted
        /// can't report completion while more drives may still be registered.
        /// </summary>
        private bool _allDrivesStartedDownload = false;
        /// <summary>
        /// Polled by Execute and set only by CheckIfDownloadDrivesCompleted, which runs either on
        /// the calling thread or inside the download event handlers.
        /// </summary>
        private bool _downloadDrivesCompleted = false;
        /// <summary>
        /// Latched by CheckProcessCancel and never cleared here; the Maestro loops and
        /// DownloadFile2Maestro stop at it.
        /// </summary>
        private bool _downloadCanceled = false;

        /// <summary>
        /// The stage runs in a fixed order: connect, then drives, then IEC, then C/C++, then wait
        /// for the drives. Any connect failure or cancel ends the stage through StageFinished and
        /// returns before base.Execute is called.
        /// </summary>
        public override void Execute(object parameter)
        {
            UserProgramsModel model = parameter as UserProgramsModel;
            if (model != null)
            {
                // Becomes true as soon as any program other than None is chosen in any collection.
                // It decides whether the "no targets" message is shown at the end.
                bool exists = false;
                if (!ConnectTargetOfCollect(model.DrivePrograms))
                {
                    StageFinished();
                    return;
                }
                if (!ConnectTargetOfCollect(model.GmasIECPrograms))
                {
                    StageFinished();
                    return;
                }
                // The C/C++ collection is connected with isCPP set, so a controller shared by
                // several C/C++ programs is passed to ConnectTargets once.
                if (!ConnectTargetOfCollect(model.GmasC_CPP_Programs, true))
                {
                    StageFinished();
                    return;
                }

                CheckProcessCancel();
                if (_downloadCanceled)
                {
                    StageFinished();
                    return;
                }

                // Cleared per run, so a checksum from an earlier run is never compared with an
                // image that has been rebuilt since.
                this._checkSums.Clear();

                bool drvDownloadAbort = false;
                DownloadModel.Begin();
                foreach (UserProgramBase prog in model.DrivePrograms)
                {
                    if (prog != null && prog.SelectedProgram != null && prog.SelectedProgram.ProgramName != NotationConventions.None)
                    {
                        exists = true;
                        string imageFilePath = UserProgramUtils.GetUserProgramImagePath(prog.SelectedProgram, prog.SettingsModel.LoadSavePath);
                        // Only the abort flag is used here. A false result for other reasons, such
                        // as a target that is not a drive or is in recording mode, just skips that
                        // program.
                        DownloadDriveImage(imageFilePath, prog.TargetUserPrograms, out drvDownloadAbort);
                        if (drvDownloadAbort)
                        {
                            // On abort the flag must still be set, otherwise
                            // CheckIfDownloadDrivesCompleted could never raise completion for
                            // downloads that were already started.
                            _allDrivesStartedDownload = true;
                            CheckIfDownloadDrivesCompleted();
                            StageFinished();
                            return;
                        }
                    }
                }
                _allDrivesStartedDownload = true;
                // Covers the case where every started download already finished or failed before
                // the loop ended, or where none was started at all. In either case no later event
                // would set the completion flag.
                CheckIfDownloadDrivesCompleted();

                CheckProcessCancel();
                if (_downloadCanceled)
                {
                    StageFinished();
                    return;
                }

                foreach (UserProgramBase prog in model.GmasIECPrograms)
                {
                    if (_downloadCanceled) { break; }

                    if (prog != null && prog.SelectedProgram != null && prog.SelectedProgram.ProgramName != NotationConventions.None)
                    {
                        exists = true;
                        string filePath = UserProgramUtils.GetUserProgramImagePath(prog.SelectedProgram, prog.SettingsModel.LoadSavePath);
                        // Every IEC program is stored on the controller under this fixed name, so
                        // each new download replaces the previous one.
                        string destFileNameOnMaestro = "t5.cod";
                        MaestroTargetModel maestro = prog.TargetUserPrograms as MaestroTargetModel;
                        if (maestro != null)
                        {
                            // Replaces the last four characters of the path with an extension
                            // chosen by the controller's byte order. For example, "prog.bin"
                            // becomes "prog.XTM" when IsBigEndians returns true and "prog.XTI"
                            // otherwise. Programs whose target is not a Maestro are skipped.
                            filePath = filePath.Substring(0, filePath.Length-4) + (maestro.IsBigEndians()?".XTM":".XTI");
                            DownloadFile2Maestro(filePath, maestro, destFileNameOnMaestro);
                            if (prog.AutoEnable && !_downloadCanceled)
                            {
                                SetAutoStart(maestro, destFileNameOnMaestro);
                            }
                        }
                    }
                }

                foreach (UserProgramBase prog in model.GmasC_CPP_Programs)
                {
                    if (_downloadCanceled) { break; }

                    if (prog != null && prog.SelectedProgram != null && prog.SelectedProgram.ProgramName != NotationConventions.None)
                    {
                        exists = true;
                        string filePath = UserProgramUtils.GetUserProgramImagePath(prog.SelectedProgram, prog.SettingsModel.LoadSavePath);
                        // C/C++ programs keep their own file name on the controller. A null
                        // maestro here is rejected inside DownloadFile2Maestro.
                        string destFileNameOnMaestro = Path.GetFileName(filePath);
                        MaestroTargetModel maestro = prog.TargetUserPrograms as MaestroTargetModel;
                        DownloadFile2Maestro(filePath, maestro, destFileNameOnMaestro);
                        if (prog.AutoEnable && !_downloadCanceled)
                        {
                            SetAutoStart(maestro, destFileNameOnMaestro);
                        }
                    }
                }

                // Blocks the stage thread, checking every 100 ms, until the event handlers have
                // removed every registered drive download.
                while (!_downloadDrivesCompleted)
                {
                    Thread.Sleep(100);
                }

                if (!exists)
                {
                    DownloadModel.SetImportant(Resource.StageDoneNoTargetsMessageLog);
                }

                StageFinished();
            }
            base.Execute(parameter);
        }

        /// <summary>
        /// Starts one asynchronous drive download. The abort output is set only when the user
        /// declines to go on after a firmware mismatch, and Execute treats that as ending the whole
        /// stage.
        /// </summary>
        private bool DownloadDriveImage(string imagePath, TargetModel targetModel, out bool abort)
        {
            abort = false;

            SingleAxisTargetModel drive = targetModel as SingleAxisTargetModel;
            if (drive == null)
            {
                return false;
            }
            if (drive.IsInRecordingMode)
            {
                log.Info(String.Format("Unable to download program {0} to {1} - target is in recording mode",
                                  Path.GetFileNameWithoutExtension(imagePath), drive.Name));
                DownloadModel.SetText(string.Format(Resource.UnableDownloadTargetInRecordingMode, drive.Name, Path.GetFileNameWithoutExtension(imagePath)));
                return false;
            }
            string error;
            // Returns null when the drive cannot produce a download model, and that program is
            // then skipped. The error text is not used.
            IUploadDownloadModel dwnMdl = drive.DownloadProgram(imagePath, out error);
            if (dwnMdl == null)
            {
                return false;
            }

            // The handlers are attached and the map entry is added before Start, because the
            // handlers look the drive up by the model.
            dwnMdl.OnStart += _upDownModel_OnStart;
            dwnMdl.OnProgress += _upDownModel_OnProgress;
            dwnMdl.OnFailed += _upDownModel_OnFailed;
            dwnMdl.OnFinish += _upDownModel_OnFinish;
            _driveDownloadModels[dwnMdl] = drive;

            // The platform is taken from the name of the image's parent folder. For example,
            // ".../X1/prog.img" gives "X1", which is then compared with the drive's
            // FirmwareVersion string.
            string firmwarePlatform = Path.GetFileName(Path.GetDirectoryName(imagePath));
            if (drive.FirmwareVersion != firmwarePlatform)
            {
                string downloadFile = Path.GetFileNameWithoutExtension(imagePath);
                string message = String.Format(Resource.UserProgramProjectVersionMismatchMessage, 
                    downloadFile, firmwarePlatform, drive.Name, drive.FirmwareVersion);
                // Answering No aborts the stage. Any other answer carries on and starts the
                // download anyway.
                if (MessagePanel.ShowMessagePanel(Resource.UserProgramProjectVersionMismatchTitle, message, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
                {
                    abort = true;
                    return false;
                }
            }

            IDriveErrorObject drvErr;
            if (!dwnMdl.Start(out drvErr))
            {
                // Start failed, so no finish or failed event is expected for this model. Its entry
                // is removed here to keep the completion count right.
                _driveDownloadModels.TryRemove(dwnMdl, out _);
                log.Info(String.Format("Fail to download program {0} to {1}, {2}",
                    Path.GetFileNameWithoutExtension(imagePath), drive.Name, drvErr.LibraryErrorDescription));
                DownloadModel.SetError(string.Format(Resource.UserProgramDownloadDriveImageFailed, drive.Name, Path.GetFileNameWithoutExtension(imagePath), drvErr.LibraryErrorDescription));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Progress events only move the endless progress indicator, because these downloads give
        /// no percentage here.
        /// </summary>
        private void _upDownModel_OnProgress(object sender, EventArgs e)
        {
            DownloadModel.EndlessLoopIncrement();
        }

        private void _upDownModel_OnStart(object sender, EventArgs e)
        {
            DownloadModel.EndlessLoopIncrement();

            IUploadDownloadModel dwnMdl = sender as IUploadDownloadModel;
            if (dwnMdl != null)
            {
                // The indexer expects an entry added in DownloadDriveImage before Start.
                SingleAxisTargetModel drive = _driveDownloadModels[dwnMdl];
                if (drive != null)
                {
                    log.Info(String.Format("Start to download program {0} to {1}",
                        Path.GetFileNameWithoutExtension(dwnMdl.StorePath), drive.Name));
                    DownloadModel.SetImportant(string.Format(Resource.LogUserProgramStart, drive.Name, Path.GetFileNameWithoutExtension(dwnMdl.StorePath)));
                }
            }
        }

        private void _upDownModel_OnFailed(object sender, EventArgs e)
        {
            DownloadModel.EndlessLoopIncrement();
            IUploadDownloadModel dwnMdl = sender as IUploadDownloadModel;
            if (dwnMdl != null)
            {
                SingleAxisTargetModel drive = _driveDownloadModels[dwnMdl];
                if (drive != null)
                {
                    log.Error(String.Format("Fail to download program {0} to {1}, message: {2}",
                        Path.GetFileNameWithoutExtension(dwnMdl.StorePath), drive.Name, dwnMdl.Description));
                    DownloadModel.SetError(string.Format(Resource.UserProgramDownloadDriveProgramFailed, drive.Name, Path.GetFileNameWithoutExtension(dwnMdl.StorePath), dwnMdl.Description));
                }
                // Removal comes before the completion check, so the last download to fail can
                // raise the flag that Execute waits on.
                _driveDownloadModels.TryRemove(dwnMdl, out _);
                CheckIfDownloadDrivesCompleted();
            }
        }

        /// <summary>
        /// Verifies a finished drive download by comparing the checksum the drive reports for the
        /// "CC" command with one computed locally from the image file. The download is reported as
        /// done unless the two differ.
        /// </summary>
        private void _upDownModel_OnFinish(object sender, EventArgs e)
        {
            bool isOk = true;
            DownloadModel.EndlessLoopIncrement();
            
            IUploadDownloadModel dwnMdl = sender as IUploadDownloadModel;
            if (dwnMdl != null)
            {
                SingleAxisTargetModel drive = _driveDownloadModels[dwnMdl];
                if (drive != null)
                {
                    //log to project log
                    log.Info(String.Format("Finish to download program {0} to {1}",
                        Path.GetFileNameWithoutExtension(dwnMdl.StorePath), drive.Name, dwnMdl.Description));
                    //calculate checkSum
                    int checkSumBin = 0;
                    string checkSumText;
                    BinaryReader br;
                    byte[] imageSource;
                    // Reads the whole image and caches its checksum. If CalcChecksum fails,
                    // nothing is cached, the comparison below is skipped and the download counts
                    // as done.
                    if (!_checkSums.ContainsKey(dwnMdl.StorePath))
                    {
                        br = new BinaryReader(File.Open(dwnMdl.StorePath, FileMode.Open, FileAccess.Read, FileShare.Read));
                        imageSource = new byte[br.BaseStream.Length];
                        br.Read(imageSource, 0, (int)br.BaseStream.Length);
                        br.Close();
                        if (ProgramImgChecksumCalc.CalcChecksum(imageSource, out checkSumBin, out checkSumText))
                        {
                            _checkSums.TryAdd(dwnMdl.StorePath, checkSumBin);
                        }
                    }
                    
                    string checkSumDrive;
                    // Waits up to the 500 given as a timeout for the drive's reply. A reply that
                    // does not parse as an integer also skips the comparison.
                    drive.SendCommand("CC", out checkSumDrive, 500);
                    int driveInt = 0;
                    //compare checksum
                    if (Int32.TryParse(checkSumDrive, out driveInt) && _checkSums.ContainsKey(dwnMdl.StorePath) )
                    {
                        //convert 
                        checkSumBin = _checkSums[dwnMdl.StorePath];
                        // The cached value goes through these two conversion helpers before it is
                        // compared with the drive's integer. The order of the calls is kept as
                        // written.
                        checkSumBin = DataConverter.InvertSwap_4(checkSumBin);
                        checkSumBin = DataConverter.convertBig2LittelEndian(checkSumBin);

                        if (checkSumBin != driveInt)
                        {
                            isOk = false;
                            DownloadModel.SetError(string.Format(Resource.UserProgramDownloadUserProgramFailed, drive.Name));
                        }
                    }
                    if (isOk)
                    {
                    DownloadModel.SetDone(string.Format(Resource.UserProgramDownloadDriveProgram, drive.Name, 
                                    Path.GetFileNameWithoutExtension(dwnMdl.StorePath), dwnMdl.Description));
                    }
                }
                // Removed for every sender, even when no drive is found, so completion can still
                // be reached.
                _driveDownloadModels.TryRemove(dwnMdl, out _);
                CheckIfDownloadDrivesCompleted();
            }
        }

        /// <summary>
        /// Completion needs both conditions. For example, after two drives have started, the first
        /// finish leaves one entry, and only the second finish, or the line after the loop in
        /// Execute, sets the flag.
        /// </summary>
        private void CheckIfDownloadDrivesCompleted()
        {
            if (_allDrivesStartedDownload && _driveDownloadModels.Count == 0)
            {
                _downloadDrivesCompleted = true;
            }
        }

        /// <summary>
        /// Copies the file to the temp folder under its name on the controller, uploads it with
        /// DownloadMaestroProgram, then deletes the temp copy. It returns false on cancel, on a
        /// null or disconnected target, on a bad path or on a failed copy.
        /// </summary>
        private bool DownloadFile2Maestro(string imagePath, MaestroTargetModel maestroTarget, string fileNameOnMaestro)
        {
            CheckProcessCancel();
            if (_downloadCanceled) return false;
            if (maestroTarget == null)
            {
                log.Error("Target is not valid");
                return false;
            }
            if (!maestroTarget.Connected) return false;

            if (string.IsNullOrEmpty(imagePath))
            {
                log.Error("file path is not valid");
                DownloadModel.SetError(string.Format(Resource.LogUserProgramPathInvalid, maestroTarget.Name));
                
                return false;
            }
            string fileName = Path.GetFileName(imagePath);
            if (!File.Exists(imagePath))
            {
                log.Error("File does not exist");
                DownloadModel.SetError(string.Format(Resource.LogUserProgramFileNotExist, maestroTarget.Name, fileName));
                
                return false;
            }

            string fileDest = Path.Combine(Path.GetTempPath(), fileNameOnMaestro);
            // When the source already is the temp path, no copy is made. In that case the delete
            // below removes the source itself, which is what happens to the startup script written
            // by SetAutoStart.
            if (fileDest != imagePath)
            {
                try
                {
                    File.Copy(imagePath, fileDest, true);
                }
                catch (Exception)
                {
                    log.Error(string.Format("Fail to copy file\n{0}->{1}", imagePath, fileDest));
                    DownloadModel.SetError(string.Format(Resource.LogUserProgramCopyFileFailed, maestroTarget.Name, imagePath, fileDest));
                    return false;
                }
            }
            else
            {
                fileDest = imagePath;
            }
            bool retOk = DownloadMaestroProgram(imagePath, maestroTarget, fileNameOnMaestro, fileDest);
            try
            {
                // Waits a second before deleting the temp file. Delete errors are ignored so that
                // they can't change the download result.
                Thread.Sleep(1000);
                File.Delete(fileDest);
            }
            catch (Exception)
            {
            }
            return retOk;
        }

        /// <summary>
        /// Picks the program to start at boot and uploads a one-line UserStartUp.sh that launches
        /// it. For IEC programs on a controller with embedded IEC 61131 support, it first switches
        /// on the IEC auto-run parameter over TCP.
        /// </summary>
        private bool SetAutoStart(MaestroTargetModel maestroTarget,
            string fileNameOnMaestro)
        {
            if (maestroTarget == null)
            {
                log.Error("invalid target object");
                return false;
            }
            // Any name that does not end in ".gexe" counts as IEC. For example, "t5.cod" starts
            // "iecruntime.gexe", while "app.gexe" starts itself.
            bool isAutoStartIec = (string.IsNullOrEmpty(fileNameOnMaestro) ||
                                    !fileNameOnMaestro.EndsWith(".gexe"));
            if (isAutoStartIec && maestroTarget.IsIec61131Embedded())
            {
                GMASCommunicationTCP comTcp = maestroTarget.Communication as GMASCommunicationTCP;
                if (comTcp == null || !comTcp.IsOnline())
                {
                    log.Error("offline target");
                    return false;
                }
                try
                {
                    // The IEC auto-run boolean parameter is written with value 1 and then
                    // SaveParameters is called. Any result other than COMMAND_OK, or an
                    // MMCException, makes SetAutoStart return false before a script is written.
                    comTcp.WriteGlobalBoolParameterBase(1u,
                        MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_PV_IEC61131_AUTO_RUN, 0, 1);
                    GMAS_ERROR GmasErr = new GMAS_ERROR();
                    COMMAND_RESULT Res = comTcp.SaveParameters(ref GmasErr);
                    if (Res != COMMAND_RESULT.COMMAND_OK)
                    {
                        log.Error(String.Format("Save Parameters Error {0}", GmasErr.errorID));
                        return false;
                    }
                }
                catch (MMCException mmcE)
                {
                    log.Error(mmcE.What);
                    return false;
                }
            }
            string onStartProgram = isAutoStartIec ? "iecruntime.gexe" : fileNameOnMaestro;

            // Single quotes in the name are rewritten as '\'' so the name stays inside the
            // single-quoted shell path, and the trailing & runs the program in the background. For
            // example, a'b.gexe becomes '/mnt/jffs/usr/a'\''b.gexe'.
            string strCommand = string.Format("cd /mnt/jffs/usr && '/mnt/jffs/usr/{0}'  &", onStartProgram.Replace("'", "'\\''"));
            string fileDest = Path.Combine(Path.GetTempPath(), "UserStartUp.sh");

            StreamWriter sw =  File.CreateText(fileDest);
            sw.WriteLine(strCommand);
            sw.Close();
            DownloadFile2Maestro(fileDest, maestroTarget, "UserStartUp.sh");
            return true;
        }
        
        /// <summary>
        /// Uploads a staged file to a Maestro controller and waits for it. It stops a running
        /// runtime first, rejects a file type that does not match the connection, then waits for
        /// the asynchronous upload callback and finally changes permissions on executables.
        /// </summary>
        private bool DownloadMaestroProgram(string imagePath, MaestroTargetModel maestroTarget,
            string fileNameOnMaestro, string tempFilePath)
        {
            string fileName = Path.GetFileName(imagePath);

            int cnt;
            if (MaestroHelper.IsRuntimeStarted(maestroTarget))
            {
                if (!MaestroHelper.StopRuntime(MaestroHelper.GetGmasCommunicationFromTarget(maestroTarget)))
                {
                    log.Error("fail to stop runtime");
                    DownloadModel.SetError(string.Format(Resource.LogUserProgramFailedStopRuntime, maestroTarget.Name, fileName));

                    return false;
                }
                // Allows 100 checks 200 ms apart, about 20 seconds, for the runtime to stop. After
                // that it carries on without another check.
                cnt = 100;
                while (MaestroHelper.IsRuntimeStarted(maestroTarget))
                {
                    --cnt;
                    Thread.Sleep(200);
                    if (cnt <= 0)
                        break;
                }
            }
            IGMASCommunication com = maestroTarget.Communication as IGMASCommunication;
            if (com == null)
            {
                log.Error("invalid comunication object");
                DownloadModel.SetError(string.Format(Resource.LogUserProgramCommunicationInvalid, maestroTarget.Name, fileName));

                return false;
            }
            bool isOk = false;
            // A .gexe is refused on a little-endian connection and a .pexe on a big-endian one.
            // The check looks at the temp path's extension, which is the file's name on the
            // controller.
            if (Path.GetExtension(tempFilePath) == ".gexe" && MMCConnection.IsLittleEndianConnetion(com.ConnectionHandle))
            {
                log.Error("GEXE file can be downloaded to G-MAS only");
                DownloadModel.SetError(string.Format(Resource.LogUserProgramFailedGEXE_ToGmas, maestroTarget.Name, fileName));

                return false;
            }
            if (Path.GetExtension(tempFilePath) == ".pexe" && MMCConnection.IsBigEndianConnetion(com.ConnectionHandle))
            {
                log.Error("PEXE file can be downloaded to P-MAS only");
                DownloadModel.SetError(string.Format(Resource.LogUserProgramFailedPEXE_ToPmas, maestroTarget.Name, fileName));

                return false;
            }
            DownloadModel.SetImportant(string.Format(Resource.LogUserProgramStart, maestroTarget.Name, fileName));
            var isFinish = false;

            // The callback records the result and sets isFinish. The method returns false at once
            // only when the upload cannot be started.
            if (!MMCConnection.DownloadUserFile(com.ConnectionHandle, tempFilePath, 
                    null, null, (cmdh, type, err) =>
                {
                    isOk = err == Error.ERR_SUCCESS;
                    isFinish = true;
                    return;
                }))
            {
                log.Error(string.Format("Can not download file {0} to {1}",
                    tempFilePath, maestroTarget.Name));
                DownloadModel.SetError(string.Format(Resource.LogUserProgramCantDownloading, maestroTarget.Name, fileName));

                return false;
            }
            // Polls every 100 ms until the completion callback fires; isOk is meaningful only
            // after this point.
            while (!isFinish){ System.Threading.Thread.Sleep(100); }

            if (!isOk)
            {
                log.Error(string.Format("fail to download file {0}", tempFilePath));
                DownloadModel.SetError(string.Format(Resource.LogUserProgramFailedDownloading, maestroTarget.Name, fileName));
                
                return false;
            }
            else
            {
                if (Path.GetExtension(tempFilePath) == ".gexe" || Path.GetExtension(tempFilePath) == ".pexe")
                {
                    if (!this.ChangeFilePermission(maestroTarget, com, fileName))
                    {
                        return false;
                    }
                }
            }
            DownloadModel.SetDone(string.Format(Resource.LogUserProgramDownloadSucceeded, maestroTarget.Name, fileName));
         
            return true;
        }

        /// <summary>
        /// Returns false only when ConnectTargets fails. A null collection, or one whose targets
        /// are all already connected or have None selected, returns true without connecting
        /// anything.
        /// </summary>
        private bool ConnectTargetOfCollect(IEnumerable<UserProgramBase> maestroProgramsCollect, bool isCPP = false)
        {
            if (maestroProgramsCollect != null)
            {
                var targetsToConnect = maestroProgramsCollect.Where(x =>x.TargetUserPrograms !=null 
                    && !x.TargetUserPrograms.Connected && x.SelectedProgram.ProgramName != NotationConventions.None).Select(y => y.TargetUserPrograms);
                if (targetsToConnect != null &&  targetsToConnect.Count() > 0)
                {
                    if (isCPP)
                    {
                        // GroupBy on the target itself keeps one entry per distinct target.
                        targetsToConnect = targetsToConnect.GroupBy(x=>x).Select(y=>y.First());
                    }
                    if (!ConnectTargets(targetsToConnect, Resource.UserProgramsHeadLine))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Latches cancellation when DownloadModel reports Closing. A null DownloadModel never
        /// cancels.
        /// </summary>
        private void CheckProcessCancel()
        {
            if ((DownloadModel != null) && (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing))
            {
                _downloadCanceled = true;
            }
        }

        private bool ChangeFilePermission(MaestroTargetModel maestroTarget, IGMASCommunication com, string fileName)
        {
            // Controllers without the SCARA robot support feature are treated as unable to change
            // permissions, so the download is reported as failed even though the file was
            // uploaded.
            if (!maestroTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_SCARA_ROBOT_SUPPORT))
            {
                log.Error("cannot change file permission");
                DownloadModel.SetError(string.Format(Resource.LogUserProgramCantChangePermission, maestroTarget.Name, fileName));
                
                return false;
            }
            MMCUserCommand mMCUserCommand = new MMCUserCommand(com.ConnectionHandle);
            // A zero result from ChangeFilePermissions means success. Any other value logs and
            // reports an error.
            if (mMCUserCommand.ChangeFilePermissions(fileName) == 0)
            {

                return true;
            }
            else
            {
                log.Error("cannot change file permission");
                DownloadModel.SetError(string.Format(Resource.LogUserProgramCantChangePermission, maestroTarget.Name, fileName));
                
                return false;
            }
        }
    }
}
