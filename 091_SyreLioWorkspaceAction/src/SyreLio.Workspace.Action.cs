/*
 * Downloads a resource file, and for some targets a configuration file as well, to a connected
 * device. It then waits for the device to restart and reconnect, copies the files into the
 * target's Resources folder and reloads them. Execute checks the connection and offers to stop a
 * running runtime or GEXE program, then calls StartDownloadMaestroResource. If the device refuses
 * with code -33, it forces motors off, clears axis errors and retries once. The device reports
 * back through three callbacks, and on success the finish callback starts a 200 ms timer whose
 * ticks poll Connect. Status is set to Failure at each failed step and to Success only in a timer
 * tick after reconnecting.
 */
using System;
using System.IO;
using System.Linq;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using SyreLio.Communication.Base;
using SyreLio.Controls.Model;
using System.Windows.Forms;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.GMAS;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Main.Model;
using SyreLio.Workspace.Model;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.Controller.Action;
using SyreLio.UploadsAndDownloads.Model;


using SyreLio.Core.Messages;


namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// The parameterless Execute does nothing, so the work runs only through
    /// Execute(UpDownloadModel); a second call on the same instance overwrites all the fields
    /// below.
    /// </summary>
    public class DownloadMaestroResourceAction : IActionBaseExt<UpDownloadModel> ,IActionBase
    {
        UpDownloadModel _dmodel;
        private MaestroTargetModel _target;
        WorkspaceModel workspace; 
        /// <summary>
        /// Byte length of MMCResources.gxml, recorded before the download is started.
        /// </summary>
        private long _downloadResFileSize;
        /// <summary>
        /// Value reported under "Connecting": reset to 1 before the timer starts and raised by one
        /// each tick; reaching 100 ends reconnecting as a failure.
        /// </summary>
        private int reconnectTimerProgress;
        /// <summary>
        /// True while a tick has called Connect, so later ticks don't start another Connect; it is
        /// cleared only when Connect returns false.
        /// </summary>
        private bool isReconnecting;
        /// <summary>
        /// Set only when the progress limit is reached; after that every tick returns at once.
        /// </summary>
        private bool isReconnectingDone;
        /// <summary>
        /// Disposed and recreated for each finished download, and stopped with Change(-1, -1) on
        /// success or timeout.
        /// </summary>
        private System.Threading.Timer reconnectTimer;
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(DownloadMaestroResourceAction));

        /// <summary>
        /// Project folder holding MMCResources.gxml and optional Config.xml, where the temporary
        /// copies cfg.xml and MMCResources.xml are also written.
        /// </summary>
        string _path;


        public void Execute(UpDownloadModel model)
        {
            // Read in the finally block, so the duration is logged on early returns and on
            // exceptions too.
            DateTime start = DateTime.Now;
            try
            {
                TargetModel target = model.Target;
                _target = target as MaestroTargetModel;
                _dmodel = model;
                _path = model.Path;
                this.workspace = MainModel.Instance.Workspace;

                // Checked before any device call; a disconnected target fails at once with a
                // message.
                if (!_target.Connected)
                {
                    MessagePanel.ShowErrorMessagePanel(Properties.Resources.Download_GMAS_Resource, Properties.Resources.DownloadMaestroResource_TargetNotConnected, MessageBoxButtons.OK);
                    _dmodel.Status = UpDownloadStaus.Failure;
                    return;
                }
                bool isRuntimeRunning = false;
                // Both controls are built on the same connection handle taken from the target's
                // communication object.
                MMCIECRuntimeControl runtime = new MMCIECRuntimeControl(((IGMASCommunication)_target.Communication).ConnectionHandle);
                isRuntimeRunning = runtime.IsRuntimeStarted;

                bool isGEXERunning = false;
                // The GEXE check is made only when the target supports stopping it; otherwise
                // isGEXERunning stays false and only the runtime is considered.
                if (GMASStateVerification.IsSupportingGEXEStop(_target))
                {
                    MMCUserCommand userCommand = new MMCUserCommand(((IGMASCommunication)_target.Communication).ConnectionHandle);
                    // Any non-blank string returned by IsAnyGexeRunning counts as a running
                    // program.
                    isGEXERunning = !String.IsNullOrWhiteSpace(userCommand.IsAnyGexeRunning());
                }
                if (isRuntimeRunning || isGEXERunning)
                {

                    // OK stops whichever program is running; Cancel or any other result marks the
                    // download as failed.
                    DialogResult stopRuntimeRes = MessagePanel.ShowQuestionMessagePanel(Properties.Resources.Download_GMAS_Resource, Properties.Resources.DownloadMaestroResource_userProgramIsRunningMsg, MessageBoxButtons.OKCancel);
                    if (stopRuntimeRes == DialogResult.OK)
                    {
                        if (isRuntimeRunning)
                        {
                            runtime.StopRuntime();


                            // Polls up to 50 times at 20 ms, about one second; the counter ends at
                            // 50 only when the loop ran out without seeing the runtime stopped.
                            int cunt;
                            for (cunt = 0; cunt < 50; cunt++)
                            {
                                System.Threading.Thread.Sleep(20);
                                if (runtime.IsRuntimeStopped)
                                {
                                    break;
                                }
                            }
                            if (cunt == 50)
                            {
                                _dmodel.Status = UpDownloadStaus.Failure;
                                log.Error("Stop Runtime Timeout");
                                return;
                            }
                        }
                        if (isGEXERunning)
                        {
                            // The result of stopping GEXE is not checked; the download goes ahead
                            // either way.
                            GMASStateVerification.StopGEXE_Running(_target);
                        }
                        
                    }
                    else
                    {
                        _dmodel.Status = UpDownloadStaus.Failure;
                        return;
                    }
                }

                // Set by StartDownloadMaestroResource only when the device refused with code -33;
                // other failures report through Status instead.
                bool failedDueToMotorOnOrAxisInError;
                StartDownloadMaestroResource(out failedDueToMotorOnOrAxisInError);

                if (failedDueToMotorOnOrAxisInError)
                {
                    // Turns motors off and clears axis errors without first checking the device
                    // state; if that fails, no retry is made.
                    if (!GMASStateVerification.ForceHandelAllVerificationsWithoutCheckingMaestroState(_target, VerificationStates.AxesMotorIsOff, VerificationStates.AxesClearErrorState))
                    {
                        log.Error("force stoping all motors or clearing all axes erros failed");
                        _dmodel.Status = UpDownloadStaus.Failure;
                        return;
                    }
                    else
                    {
                        log.Error("stoping all motors or clearing all axes errors succeeded trying to download resources file again");
                        // Second and last attempt; a second -33 ends with a device error message
                        // built from that code and the target's version.
                        StartDownloadMaestroResource(out failedDueToMotorOnOrAxisInError);
                        if (failedDueToMotorOnOrAxisInError)
                        {
                            DeviceErrorMessage errorMessage;
                            DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(-33, _target.Version, out errorMessage);
                        
                            ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                            _dmodel.Status = UpDownloadStaus.Failure;
                            return;
                        }

                    }
                }

            }
            finally
            {
                TimeHelper.LogDuration(log, "DownloadMaestroResourceAction", start);
            }
        }

        /// <summary>
        /// Start callback: sets the progress entry named after the load type to 0.
        /// </summary>
        public void MaestroDownloadOnStart(int handle, global::DraleLix.GMAS.MMCLibDotNET.LoadType type)
        {
            string s = type.ToString();
            _dmodel.SetParam(s, 0);
        }
        /// <summary>
        /// Progress callback: the label is the configuration text for CONFIGURATION and the
        /// resource text for any other load type, and dataSize is passed as the progress value cast
        /// to int.
        /// </summary>
        public void MaestroDownloadOnProgress(int comHandle, global::DraleLix.GMAS.MMCLibDotNET.LoadType type, uint dataSize, global::DraleLix.GMAS.MMCLibDotNET.Stage stage)
        {
            string s;
            if (type == global::DraleLix.GMAS.MMCLibDotNET.LoadType.CONFIGURATION)
            {
                s = Properties.Resources.MaestroDownloadOnProgress_Config;
            }
            else
                s = Properties.Resources.MaestroDownloadOnProgress_Resource ;

            // Each progress event is written to the log with its type, size and stage.
            log.Fatal( type + "  " + dataSize + "  " + stage);

            _dmodel.SetParam(s, (int)dataSize);
        }
        /// <summary>
        /// Finish callback: on any error other than SUCCESS, it shows a message and marks failure
        /// without restarting; on success it sets the entry to 100 and goes on to restart and
        /// reconnect.
        /// </summary>
        public void MaestroDownloadOnFinish(int comHandle, global::DraleLix.GMAS.MMCLibDotNET.LoadType type, global::DraleLix.GMAS.MMCLibDotNET.Error error)
        {
            if (error != global::DraleLix.GMAS.MMCLibDotNET.Error.SUCCESS)
            {
                log.Error("Error in download resource file error = " + error.ToString());
                // INVALID_MODULES_FILE is reported as a validation message about reading the file;
                // any other code is reported with its name.
                if (error == global::DraleLix.GMAS.MMCLibDotNET.Error.INVALID_MODULES_FILE)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Validation, true, "PersonalityFileSystemReadAccessible", Path.Combine(this._path, "MMCResources.xml"));
                }
                else
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MaestroErrorMessage, true, "DownloadResourceFile", Path.Combine(this._path, "MMCResources.xml"), error.ToString());
                }
                _dmodel.Status = UpDownloadStaus.Failure;
                return;
            }

            string s = type.ToString();
            _dmodel.SetParam(s, 100);

            ProceedResourceDownloadFinish();
        }
        /// <summary>
        /// Prepares the temporary copies and starts the download. The outcome is reported through
        /// Status and the out flag. A started download leaves Status untouched, because the
        /// callbacks and the timer finish it.
        /// </summary>
        public void StartDownloadMaestroResource(out bool failedDueToMotorOnOrAxisInError)
        {
            string fileName = String.Empty;
            failedDueToMotorOnOrAxisInError = false;

            try
            {
                // Same path as maestroResourcePathAfterPatch below: the device is given the copied
                // .xml, not the .gxml.
                fileName = Path.Combine(_path, "MMCResources.xml");
                string resourceFilePathBeforePatch = Path.Combine(_path, "MMCResources.gxml");
                // Precondition: without the .gxml source nothing is deleted or copied.
                if (!File.Exists(resourceFilePathBeforePatch))
                {
                    _dmodel.Status = UpDownloadStaus.Failure;
                    MessagePanel.ShowErrorMessagePanel(Properties.Resources.Download_GMAS_Resource, Properties.Resources.Download_failed__source_file_not_found_, MessageBoxButtons.OK);
                    return;
                }

                
                // A communication object of another type fails with Status only, without a
                // message.
                IGMASCommunication comm = _target.Communication as IGMASCommunication;
                if (comm == null)
                {
                    _dmodel.Status = UpDownloadStaus.Failure;
                    return;
                }

                FileInfo file = new FileInfo(resourceFilePathBeforePatch);
                _downloadResFileSize = file.Length;


                // The delegates are bound to this instance, so the callbacks update this
                // instance's _dmodel and _path.
                GMASStartOperationCallback startCallBack = new GMASStartOperationCallback(MaestroDownloadOnStart);
                GMASProgressOperationCallback progressCallBack = new GMASProgressOperationCallback(MaestroDownloadOnProgress);
                GMASFinishOperationCallback finCallBack = new GMASFinishOperationCallback(MaestroDownloadOnFinish);
                bool res = false;
                try
                {
                    string cfgFilePath = Path.Combine(_path, "cfg.xml");
                    string tempConfigFilePath = Path.Combine(_path, "Config.xml");
                    string maestroResourcePathAfterPatch = Path.Combine(_path, "MMCResources.xml");
                    string resourceGxmlFile = Path.Combine(_path, "MMCResources.gxml");

                    //if previous copy of cfg.xml or MMCResources.xml exists delete them
                    if (File.Exists(cfgFilePath))
                        FileSystemUtil.Delete(cfgFilePath);
                    // Leftovers are removed because the two-argument File.Copy throws when the
                    // destination already exists.
                    if (File.Exists(maestroResourcePathAfterPatch))
                        FileSystemUtil.Delete(maestroResourcePathAfterPatch);

                    // Three cases: an EtherCAT target without Config.xml downloads resources only;
                    // an EtherCAT target with Config.xml downloads both files; a CAN target
                    // downloads resources only. Any other target leaves res false and gets the
                    // generic failure message.
                    if (_target.IsEthercatMaestro())
                    {
                        //cheack if Config.xml file exist
                        if (!File.Exists(tempConfigFilePath))
                        {
                            //cheack if MMCResources.gxml file exist
                            if (File.Exists(resourceGxmlFile))
                            {
                                // If the .gxml is gone at this point, res stays false and the
                                // generic failure message follows.
                                File.Copy(resourceGxmlFile, maestroResourcePathAfterPatch);
                                res = comm.DownloadResources(fileName, startCallBack, progressCallBack, finCallBack);
                            }
                        }
                        else
                        {
                            File.Copy(tempConfigFilePath, cfgFilePath);
                            File.Copy(resourceGxmlFile, maestroResourcePathAfterPatch);


                            //cehack if cfg.xml and MMCResources.xml were created

                            bool cfgFileExist = File.Exists(cfgFilePath);
                            // The copies are checked again before the device is called.
                            bool mmcResFileExist = File.Exists(maestroResourcePathAfterPatch);
                            if (!cfgFileExist || !mmcResFileExist)
                            {
                                // When both copies are missing, the MMCResources.xml path is the
                                // one reported.
                                string filePath;
                                if (!mmcResFileExist)
                                    filePath = maestroResourcePathAfterPatch;
                                else
                                    filePath = cfgFilePath;

                                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Validation, true, "fileNotExist", filePath);
                                _dmodel.Status = UpDownloadStaus.Failure;
                                return;
                            }

                            // Only the MMCResources.xml path is passed; cfg.xml has already been
                            // placed in the same folder.
                            res = comm.DownloadResourcesAndConfigFiles(fileName, startCallBack, progressCallBack, finCallBack);
                        }

                    }

                    else if (_target.IsCanMaestro())
                    {
                        File.Copy(resourceGxmlFile, maestroResourcePathAfterPatch);
                        //cehack if MMCResources.xml were created
                        if (!File.Exists(maestroResourcePathAfterPatch))
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Validation, true, "fileNotExist", maestroResourcePathAfterPatch);
                            _dmodel.Status = UpDownloadStaus.Failure;
                            return;
                        }
                        res = comm.DownloadResources(fileName, startCallBack, progressCallBack, finCallBack);
                    }

                }
                catch (MMCException ex)
                {
                    log.Error("excpteion in download resource file,  e = " + ex);
                    res = false;

                    // Code -33 is handed back through the out flag without a message, so Execute
                    // can force the axis state and retry.
                    const short txt_CHANGE_MOTOR_STATE_BEFORE_RESOURCE_FILE = -33;
                    if ((int)ex.MMCError == txt_CHANGE_MOTOR_STATE_BEFORE_RESOURCE_FILE)
                    {
                        failedDueToMotorOnOrAxisInError = true;
                        return;
                    }

                    DeviceErrorMessage errorMessage;

                    // Other codes that have a known device description show that message; SUCCESS
                    // or an unknown code falls through with res false to the generic message.
                    if (ex.MMCError != MMCErrors.SUCCESS && DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality((int)ex.MMCError, _target.Version, out errorMessage))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                        _dmodel.Status = UpDownloadStaus.Failure;
                        return;
                    }

                }

                // res is false when the download call returned false, when no target type matched,
                // or after an unhandled device exception.
                if (!res)
                {
                    MessagePanel.ShowErrorMessagePanel(Properties.Resources.Download_GMAS_Resource, Properties.Resources.Download_resource_failed_for_ + _target.Name, MessageBoxButtons.OK);
                    _dmodel.Status = UpDownloadStaus.Failure;
                    return;
                }
                
            }
            catch (Exception ex)
            {
                // Any other exception is logged, marks failure, and posts entry 5 of
                // ErrorMessage.Errors, formatted with the target name, to the workspace.
                log.Error("Exception in download resoures file ex= " + ex);
                _dmodel.Status = UpDownloadStaus.Failure;
                workspace.InvokeNewMessage(new ErrorMessage(this.workspace, string.Format(Properties.Resources.With, ErrorMessage.Errors[5], _target.Name), 5));
            }
        }
        /// <summary>
        /// Runs after a successful finish callback. It shows 100 "Restarting" steps of 150 ms each,
        /// about 15 seconds, pumping messages so the progress bar repaints. It then disconnects and
        /// starts the reconnect timer.
        /// </summary>
        private void ProceedResourceDownloadFinish()
        {
            for (int i = 1; i <= 100; i++)
            {
                _dmodel.SetParam("Restarting", i);
                Application.DoEvents(); // enable the fill of progress bar                

                System.Threading.Thread.Sleep(150);

            }

            //disconnect
            this._target.Disconnect();
            //Start reconnect check timer
            //Only when the timer signals that we are connected return the control to the user
            this.reconnectTimerProgress = 1;
            // Resets both flags so a timer from an earlier download cannot leave this one already
            // marked done.
            this.isReconnecting = false;
            this.isReconnectingDone = false;



            // The previous timer is disposed so that only one timer drives the ticks.
            if (reconnectTimer != null)
            {
                reconnectTimer.Dispose();
                reconnectTimer = null;
            }


            // First tick fires at once, then every 200 ms; the new object is used only as the lock
            // in ReconnectTimer_Tick.
            this.reconnectTimer = new System.Threading.Timer(this.ReconnectTimer_Tick, new object(), 0, 200);


        }
        /// <summary>
        /// Drops the last two backslash-separated segments of SettingsPath and appends Targets, the
        /// target name and Resources. For example, C:\Proj\Settings\ws.xml with target T1 gives
        /// C:\Proj\Targets\T1\Resources. SettingsPath needs at least two segments.
        /// </summary>
        private static string GetPathFolderMaestroResource(TargetModel trg)
        {
            char[] split = new char[] { '\\' };
            string[] arr = MainModel.Instance.Workspace.SettingsPath.Split(split);
            string path = string.Join("\\", arr, 0, arr.Length - 2);
            path = System.IO.Path.Combine(path, "Targets");
            path = System.IO.Path.Combine(path, trg.Name);
            return System.IO.Path.Combine(path, "Resources");
        }
        /// <summary>
        /// Each tick raises and reports progress, then calls Connect if no call is in progress.
        /// When Connect returns true but Connected is false, isReconnecting stays true, so later
        /// ticks only count up to the timeout.
        /// </summary>
        private void ReconnectTimer_Tick(object state)
        {
            if (this.isReconnectingDone) return;
            // Timer callbacks can run at the same time on pool threads, so the increment is made
            // under the lock shared by every tick of this timer.
            lock (state)
            {
                this.reconnectTimerProgress += 1;
            }

            this._dmodel.SetParam("Connecting", this.reconnectTimerProgress);
            Application.DoEvents();

            if (!this.isReconnecting)
            {
                this.isReconnecting = true;

                bool continueReconnect = this._target.Connect();
                if (!continueReconnect)
                {
                    this.isReconnecting = false;
                }
                else
                {
                    if (this._target.Connected)
                    {
                        // Ticks are stopped before the slow copy and reload work so the timeout
                        // branch cannot fire during it.
                        this.reconnectTimer.Change(-1, -1);
                        log.Debug("success");

                        // Disconnect again
                        this._target.Disconnect();

                        string tmpConfigPath = Path.Combine(this._path, "Config.xml");
                        string tmpResourcePath = Path.Combine(this._path, "MMCResources.gxml");

                        string resPath = GetPathFolderMaestroResource(this._target);
                        string persConfigPath = Path.Combine(resPath, "Config.xml");
                        string persResourcePath = Path.Combine(resPath, "MMCResources.gxml");
                        // Becomes true when at least one file is copied; if both copies are
                        // skipped, the resource file is not reloaded.
                        bool res = false;

                        // Copying is skipped when the project path already is the target's
                        // Resources folder, and for Config.xml when the project has none.
                        if(!persConfigPath.Equals(tmpConfigPath) && File.Exists(tmpConfigPath))
                            if (FileSystemUtil.Copy(tmpConfigPath, persConfigPath ,true))
                            {
                                res = true;
                            }
                            else
                            {
                                log.Error("copy file failed, " + tmpConfigPath + " -> " + persConfigPath);
                                // On a failed copy the temporary files are removed before marking
                                // failure.
                                OnExit();
                                this._dmodel.Status = UpDownloadStaus.Failure;
                                return;
                            }
                        if (!persResourcePath.Equals(tmpResourcePath))
                            if (FileSystemUtil.Copy(tmpResourcePath, persResourcePath, true))
                            {
                                res = true;
                            }
                            else
                            {
                                log.Error("copy file failed, " + tmpResourcePath + " -> " + persResourcePath);
                                OnExit();
                                this._dmodel.Status = UpDownloadStaus.Failure;
                                return;
                            }

                        if (res)
                        {
                            // Reloads the copied .gxml from the Resources folder through the
                            // action registered for that type.
                            LoadMaestroResourceFileAction lmrf = (LoadMaestroResourceFileAction)ActionsRepository.Instance.GetIAction(typeof(LoadMaestroResourceFileAction));
                            lmrf.Execute(new Tuple<string, TargetModel>(Path.Combine(resPath, "MMCResources.gxml"), this._target));
                        }


                        // The result of this final Connect is not checked. Status is set to
                        // Success regardless.
                        this._target.Connect();

                        // Temporary copies are removed before Success is reported.
                        OnExit();
                        this._dmodel.Status = UpDownloadStaus.Success;
                    }
                }

            }

            // With one step per 200 ms tick starting from 1, the limit is reached after 99 ticks,
            // roughly 20 seconds. The check also runs while a Connect call is still pending.
            if (this.reconnectTimerProgress >= 100 && !this.isReconnectingDone)
            {
                this.reconnectTimer.Change(-1, -1);
                this.isReconnectingDone = true;
                log.Error("failed");
                MessagePanel.ShowWarningMessagePanel(Properties.Resources.GMAS_Target_CheckTimerStatus_SyreLio, Properties.Resources.GMAS_Target_CheckTimerStatus_Device_not_responding__Establish_connection_fault__Please_try_to_reconnect_manually_, MessageBoxButtons.OK);

                OnExit();
                this._dmodel.Status = UpDownloadStaus.Failure;
            }


        }
        /// <summary>
        /// Removes only the temporary cfg.xml and MMCResources.xml copies; Config.xml and
        /// MMCResources.gxml in the project folder are kept.
        /// </summary>
        private void OnExit()
        {
            string tmpCfgPath = Path.Combine(this._path, "cfg.xml");
            if (File.Exists(tmpCfgPath))
                FileSystemUtil.Delete(tmpCfgPath);

            string maestroResourcePathAfterPatch = Path.Combine(_path, "MMCResources.xml");

            if (File.Exists(maestroResourcePathAfterPatch))
            {
                FileAttributes attributes = File.GetAttributes(maestroResourcePathAfterPatch);
                // The read-only flag is replaced only when ReadOnly is the sole attribute; a file
                // with ReadOnly plus other flags goes to Delete unchanged.
                if (attributes == (FileAttributes.ReadOnly))
                {
                    FileSystemUtil.SetAttributes(maestroResourcePathAfterPatch, FileAttributes.Archive);
                }
                FileSystemUtil.Delete(maestroResourcePathAfterPatch);
            }  
        }


        public void Execute()
        {

        }
    }
}
