/*
 * Pulls the resource file from a Maestro target through its GMAS communication object, then
 * handles it according to the controller type recorded inside it. Execute captures the model,
 * target and folder. StartUploadGmasResource then clears stale files and starts the device upload
 * with three callbacks. The finish callback only raises a flag, and a 500 ms timer polls that flag
 * and runs OnResourceUploaded, so the file handling runs from the timer's Elapsed handler. For an
 * EtherCAT type, a second upload fetches a configuration file, and its finish callback calls
 * OnConfigUploaded directly; progress, description, End and the final Status are written to the
 * shared UpDownloadModel.
 */
using System;
using SyreLio.Controls.Model;
using SyreLio.Target.Model;
using DraleLix.GMAS.MMCLibDotNET;
using Common.Logging;
using SyreLio.Core.UI.DynamicDialog;
using System.Windows.Forms;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Main.Model;
using SyreLio.Activity.Model;
using SyreLio.Workspace.Model;
using System.IO;
using SyreLio.Core.Controls.Workspace;
using System.Threading;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Messages;
using System.Timers;
using SyreLio.Controller.Action;
using Microsoft.Practices.Prism.Events;
using SyreLio.ErrorProcessing;
using SyreLio.Workspace.Action.Properties;
using SyreLio.Target.Model.ErrorHandling;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// Per-run state lives in instance fields, so a second Execute before the first run finishes
    /// overwrites the model, target and timer that the first run's callbacks and timer still use.
    /// </summary>
    public class UploadMaestroResourceAction : IActionBaseExt<UpDownloadModel>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UploadMaestroResourceAction));
        /// <summary>
        /// Shared with the caller; the start and finish callbacks and every completion path write
        /// progress, description, End or Status here.
        /// </summary>
        private UpDownloadModel _umodel;
        private string _path;
        /// <summary>
        /// Temporary MMCResources.xml that the device upload writes into; after a non-empty upload
        /// it is copied to MMCResources.gxml and deleted.
        /// </summary>
        private string _pathToUploadedFile;
        private MaestroTargetModel _target;

        /// <summary>
        /// Created only after UploadResources returns true; its Elapsed handler runs on a
        /// thread-pool thread.
        /// </summary>
        private System.Timers.Timer tm;
        WorkspaceModel workspace;

        /// <summary>
        /// Serialises tm_Elapsed, because System.Timers.Timer can raise Elapsed again while an
        /// earlier handler is still running, and OnResourceUploaded can block while it waits for a
        /// file.
        /// </summary>
        private object lockTimer;

        /// <summary>
        /// Resolved from the action repository on each Execute; it loads MMCResources.gxml on the
        /// CAN path and again after the EtherCAT configuration arrives.
        /// </summary>
        private LoadMaestroResourceFileAction loadMaestroResourceFileAction;

        /// <summary>
        /// The target is cast with as, so a non-Maestro target leaves _target null; the upload
        /// starts synchronously on the caller's thread, but its result arrives later through the
        /// callbacks and the timer.
        /// </summary>
        public void Execute(UpDownloadModel model)
        {
            _umodel = model;
            TargetModel mod1 = model.Target;
            _target = mod1 as MaestroTargetModel;
            _path = model.Path;
            workspace = MainModel.Instance.Workspace;
            loadMaestroResourceFileAction = (LoadMaestroResourceFileAction)SyreLio.Controller.Action.ActionsRepository.Instance.GetIAction(typeof(LoadMaestroResourceFileAction));
            StartUploadGmasResource(); 
        }



        public void GMASUploadOnStart(int handle, LoadType type)
        {
            // Clears the flag so the timer cannot act on a finish from an earlier upload once this
            // one has started.
            _resUploadFinished = false;
            _umodel.Description = type.ToString();
            _umodel.End = false;
            _umodel.Progress = 0;
        }

        

        /// <summary>
        /// Library progress is ignored, so _umodel.Progress goes straight from 0 to 100.
        /// </summary>
        public void GMASUploadOnProgress(int comHandle, LoadType type, uint dataSize, Stage stage)
        {
           
        }

        private bool _resUploadFinished=false;

        /// <summary>
        /// Does no file work itself; it only marks the upload finished for the next timer tick. The
        /// error argument is not inspected, so the flag is set whatever result it carries, and
        /// OnResourceUploaded then judges the outcome from the file it finds on disk.
        /// </summary>
        public void GMASUploadOnFinish(int comHandle, LoadType type, DraleLix.GMAS.MMCLibDotNET.Error error)
        {
            _umodel.Description = type.ToString();
            _umodel.End = true;
            _umodel.Progress = 100;
            _resUploadFinished = true;
        }

        /// <summary>
        /// Removes both possible outputs first, so any file OnResourceUploaded later finds can only
        /// come from this upload. An exception outside the inner upload try, such as a folder that
        /// cannot be created, reaches the outer catch, which always sets Failure.
        /// </summary>
        private void StartUploadGmasResource()
        {
            try
            {
                string folderPath = _path;
                if (Directory.Exists(folderPath) == false)
                {
                    Directory.CreateDirectory(folderPath);
                }
                string filePath = Path.Combine(folderPath, "MMCResources.gxml");
                _pathToUploadedFile = Path.Combine(folderPath, "MMCResources.xml");
                // The stale xml must go, because OnResourceUploaded treats any existing non-empty
                // file as a successful upload.
                if (File.Exists(_pathToUploadedFile))
                {
                    FileSystemUtil.Delete(_pathToUploadedFile);
                }
                if (File.Exists(filePath))
                {
                    FileSystemUtil.Delete(filePath);
                }

                // A target with no communication object, or one that is not GMAS, fails at once
                // and no timer is started.
                IGMASCommunication gmasCommunication = _target.Communication as IGMASCommunication;
                if (gmasCommunication == null)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "GmasConnectionClosed", _target.Name);
                    _umodel.Status = UpDownloadStaus.Failure;
                    return;
                }


                GMASStartOperationCallback startOperation = new GMASStartOperationCallback(GMASUploadOnStart);
                GMASProgressOperationCallback progressOperation = new GMASProgressOperationCallback(GMASUploadOnProgress);
                GMASFinishOperationCallback finishOperation = new GMASFinishOperationCallback(GMASUploadOnFinish);

                bool result = false;
                try
                {
                    result = gmasCommunication.UploadResources(_pathToUploadedFile,
                                                                   startOperation,
                                                                   progressOperation,
                                                                   finishOperation);
                }
                catch (Exception ex)
                {
                    // Only an MMCException that CreateMaestroError can translate gets a
                    // device-specific message and an early return. Any other exception, or one it
                    // cannot translate, falls through as result false to the generic
                    // CantConnectToGmas message.
                    if (ex is MMCException)
                    {
                        DeviceErrorMessage errorMessage = new DeviceErrorMessage();
                        if (DeviceErrorProcessor.Instance.CreateMaestroError(ex as MMCException, _target.Version, out errorMessage))
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                            _umodel.Status = UpDownloadStaus.Failure;
                            return;                           
                        }                                                
                    }
                    result = false;
                }
                if (result == false)
                {
                    log.Error("Upload failed func, gmasCommunication.UploadResources return false");
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "CantConnectToGmas", _target.Name);
                    _umodel.Status = UpDownloadStaus.Failure;
                    return;
                }
                // Ticks every 500 ms until GMASUploadOnFinish sets _resUploadFinished.
                tm = new System.Timers.Timer();
                tm.Interval = 500;
                tm.Elapsed += new ElapsedEventHandler(tm_Elapsed);
                tm.Enabled = true;
                lockTimer = new object();
                tm.Start();
            }
            catch (Exception ex)
            {
                log.Error("exception in upload resources file ex= " + ex);
                // Only file-system and argument errors get the fatal dialog; every exception still
                // sets Failure and posts ErrorMessage.Errors[5] with the target name to the
                // workspace.
                if(ex is IOException ||    
                       ex is ArgumentException ||
                       ex is PathTooLongException ||
                       ex is DirectoryNotFoundException ||
                       ex is UnauthorizedAccessException)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Fatal, true,"Global",ex.Message);
                }               
                _umodel.Status = UpDownloadStaus.Failure;
                workspace.InvokeNewMessage(new ErrorMessage(workspace, string.Format(Resources.With, ErrorMessage.Errors[5], _target.Name),
                    5));
            }
        }

        /// <summary>
        /// The flag is checked under lockTimer, and it is reset and the timer stopped before
        /// OnResourceUploaded runs, so a later or overlapping tick sees false and cannot process
        /// the file twice. An exception from the post-upload work is logged and becomes Failure.
        /// </summary>
        void tm_Elapsed(object sender, ElapsedEventArgs e)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockTimer, ref lockTaken);
                if( _resUploadFinished)
                {
                    _resUploadFinished = false;
                    tm.Stop();
                    OnResourceUploaded();
                }
            }
            catch (Exception ex)
            {
                log.Error("exception after resources upload ex= " + ex);
                _umodel.Status = UpDownloadStaus.Failure;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockTimer);
                }
            }
        }

        public void GMASCfgOnStart(int handle, LoadType type)
        {
            _umodel.Description = type.ToString();
            _umodel.End = false;
            _umodel.Progress = 0;
        }



        public void GMASCfgOnProgress(int comHandle, LoadType type, uint dataSize, Stage stage)
        {
            
        }

        /// <summary>
        /// Unlike the resource upload, this finish callback does the file work itself, on the
        /// thread the library calls it from. The error argument is again not inspected.
        /// </summary>
        public void GMASCfgOnFinish(int comHandle, LoadType type, DraleLix.GMAS.MMCLibDotNET.Error error)
        {
            _umodel.Description = type.ToString();
            _umodel.End = true;
            _umodel.Progress = 100;
            OnConfigUploaded();
        }

        /// <summary>
        /// A missing or zero-length file shows an error and sets Failure. Otherwise the file
        /// becomes MMCResources.gxml and its GMAS type picks the path: ETHERCAT starts a second
        /// upload and leaves Status to OnConfigUploaded, CAN loads the file now, an empty type
        /// fails, and any other type reaches Success without loading.
        /// </summary>
        private void OnResourceUploaded()
        {
            if (File.Exists(_pathToUploadedFile) == true)
            {
                long size = new FileInfo(_pathToUploadedFile).Length;

                if (size > 0)
                {

                    string resourceFilePath = Path.Combine(_path, "MMCResources.gxml");

                    // Overwrites any existing gxml, then removes the temporary xml so that a later
                    // run cannot mistake it for a fresh upload.
                    FileSystemUtil.Copy(_pathToUploadedFile, resourceFilePath, true);
                    FileSystemUtil.Delete(_pathToUploadedFile);

                    // Blocks the timer thread in 50 ms steps until the copy is visible; the wait
                    // has no timeout.
                    while (File.Exists(resourceFilePath) == false)
                    {
                        Thread.Sleep(50);
                    }

                    string gmasType;
                    try
                    {
                        // A type that cannot be read fails the run without a dialog.
                        gmasType = ControlUtility.GetGmasType(resourceFilePath);
                    }
                    catch
                    {
                        _umodel.Status = UpDownloadStaus.Failure;
                        return;
                    }

                    if (gmasType.Equals("ETHERCAT"))
                    {
                        string tmpCfgPath = Path.Combine(_path, "cfg.xml");
                        string cfgPath = Path.Combine(_path, "Config.xml");
                        // Clears both configuration files so that OnConfigUploaded sees only what
                        // this upload writes.
                        if (File.Exists(tmpCfgPath))
                        {
                            FileSystemUtil.Delete(tmpCfgPath);
                        }
                        if (File.Exists(cfgPath))
                        {
                            FileSystemUtil.Delete(cfgPath);
                        }              

                        string CfgPath = Path.Combine(_path, "cfg.xml");
                        IGMASCommunication gmasCommunication = _target.Communication as IGMASCommunication;

                        GMASStartOperationCallback startOperation = new GMASStartOperationCallback(GMASCfgOnStart);
                        GMASProgressOperationCallback progressOperation = new GMASProgressOperationCallback(GMASCfgOnProgress);
                        GMASFinishOperationCallback finishOperation = new GMASFinishOperationCallback(GMASCfgOnFinish);

                        bool result;
                        try
                        {
                            // Reuses the target's communication object; completion arrives through
                            // GMASCfgOnFinish.
                            result = gmasCommunication.UploadEthercatConfig(CfgPath, startOperation, progressOperation, finishOperation);
                        }
                        catch (MMCException)
                        {
                            result = false;                           
                        }
                        if (result == false)
                        {
                            log.Error("Upload failed func, gmasCommunication.UploadEthercatConfig return false");
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "CantConnectToGmas", _target.Name);
                            _umodel.Status = UpDownloadStaus.Failure;
                            return;
                        }
                        // Returns without setting Status; OnConfigUploaded, called from
                        // GMASCfgOnFinish, decides it.
                        return;
                    }
                    else if ( gmasType.Equals("CAN") )
                    {                           
                        try
                        {
                            // Any exception from the load becomes Failure without a dialog.
                            loadMaestroResourceFileAction.Execute(new Tuple<string, TargetModel>(resourceFilePath, _target));
                        }
                        catch
                        {
                            _umodel.Status = UpDownloadStaus.Failure;
                            return;
                        }
                    }
                    else if (gmasType.Equals(string.Empty))
                    {

                        SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resources.GMAS_TypeErrorMessageTitle, Resources.GMAS_TypeErrorMessageUnknown, MessageBoxButtons.OK);                        
                        _umodel.Status = UpDownloadStaus.Failure;
                        return;
                    }


                }
                else
                {
                    SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resources.GMAS_Target_CheckTimerStatus_SyreLio, string.Format(Resources.MaestroResourceUploadedErrMsgFileSize0, _pathToUploadedFile), MessageBoxButtons.OK);
                    _umodel.Status = UpDownloadStaus.Failure;
                    return;
                }
            }
            else
            {
                ControlUtility.CannotReadtheFile(_pathToUploadedFile,Resources.GMAS_Target_CheckTimerStatus_SyreLio);               
                _umodel.Status = UpDownloadStaus.Failure;
                return;
            }
            // Reached by CAN after a successful load and by any non-empty type other than ETHERCAT
            // or CAN.
            _umodel.Status = UpDownloadStaus.Success;

        }

        /// <summary>
        /// Follows the same pattern as OnResourceUploaded, for cfg.xml. A non-empty file is copied
        /// to Config.xml, the temporary copy is removed, and MMCResources.gxml is then loaded. A
        /// missing or empty file shows a panel and ends in Failure on the last line.
        /// </summary>
        private void OnConfigUploaded()
        {
            string tmpCfgPath = Path.Combine(_path, "cfg.xml");
            if (File.Exists(tmpCfgPath) == true)
            {
                long size = new FileInfo(tmpCfgPath).Length;
                if (size > 0)
                {
                    string CfgPath = Path.Combine(_path, "Config.xml");
                    FileSystemUtil.Copy(tmpCfgPath, CfgPath, true);
                    FileSystemUtil.Delete(tmpCfgPath);
                    
                    string resourceFilePath = Path.Combine(_path, "MMCResources.gxml");
                    try
                    {
                        loadMaestroResourceFileAction.Execute(new Tuple<string, TargetModel>(resourceFilePath, _target));
                    }
                    catch
                    {
                        _umodel.Status = UpDownloadStaus.Failure;
                        return;
                    }
                    _umodel.Status = UpDownloadStaus.Success;
                    return;
                }
                else
                {
                    SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resources.GMAS_Target_CheckTimerStatus_SyreLio, string.Format(Resources.MaestroResourceUploadedErrMsgFileSize0, tmpCfgPath), MessageBoxButtons.OK);
                }

            }
            else
            {
                ControlUtility.CannotReadtheFile(tmpCfgPath,Resources.GMAS_Target_CheckTimerStatus_SyreLio);
            }          
            _umodel.Status = UpDownloadStaus.Failure; 
        }

        /// <summary>
        /// Does nothing; an upload starts only through Execute(UpDownloadModel).
        /// </summary>
        public void Execute()
        {

        }
    }
}
