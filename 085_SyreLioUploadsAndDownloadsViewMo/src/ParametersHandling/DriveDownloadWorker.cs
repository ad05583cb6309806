/*
 * Runs a parameter-file download to a drive target on a background worker and reports its outcome
 * on the shared upload/download row model. _worker_DoWork picks the download mask from the target
 * type and the restore mode from application settings. It then checks that the source file exists
 * and builds and starts a DownloadParametersModel. Progress and error events from that model are
 * passed on to the row and to listeners, and cancel requests from the view model are forwarded to
 * it. _worker_RunWorkerCompleted reads the fields set during DoWork to decide the final status,
 * sending SV and then LD only while no failure has been recorded.
 */
using System;
using System.ComponentModel;
using SyreLio.Target.Model;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using System.IO;
using SyreLio.ErrorProcessing;
using SyreLio.Communication.Base;

namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
    public class DriveDownloadWorker : UploadDownloadWorker
    {
        #region Events

        /// <summary>
        /// Occurs when the download process is in progress.
        /// </summary>
        public event EventHandler DownloadInProgress;
        #endregion

        #region Fields
        /// <summary>
        /// Fields are filled in during _worker_DoWork and read again in _worker_RunWorkerCompleted,
        /// so each instance carries the state of one download run.
        /// </summary>
        private string upDownloadFilePath;
        private UpDownloadHandlingParamsModel _dmodel;
        private DownloadParametersModel downloadParametersmodel;
        private DownloadType downType;
        private AutoRestore autoRestore;
        private string caption;
        private TargetModel _target;
        #endregion

        #region Methods


        public override void _worker_DoWork(object sender, DoWorkEventArgs e)
        {

            _dmodel = UploadHandlingParamsVM.UpDownloadModel;
            _target = UploadHandlingParamsVM.UpDownloadParamsModel.Target;
            // A target type not listed here leaves downType unchanged, which on a first run is the
            // enum's default value.
            switch (_target.TargetType)
            {
                case TargetType.DriveSimpleIQ:
                case TargetType.DriveNG:
                case TargetType.DrivePlatinum:
                    {
                        downType = (DownloadType)UploadMask.ALL;
                    }
                    break;
                case TargetType.DriveNGGMASHost:
                case TargetType.GMAS_CAN:
                case TargetType.GMAS_COE:
                    {
                        downType = (DownloadType)UploadMask.REST;
                    }
                    break;
            }
            caption = Resource.DownloadParametersMessage;
            // With download communication off, the mode is Retain, and completion then calls
            // SendSV before SendLD. With it on, the mode is FileContents and SendSV is skipped.
            if (!Core.Model.EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel.IsDownloadCommunication)
            {
                autoRestore = AutoRestore.Retain;
            }
            else
            {
                autoRestore = AutoRestore.FileContents;
            }


            upDownloadFilePath = UploadHandlingParamsVM.UpDownloadParamsModel.Source.Path;

            // A missing file returns before downloadParametersmodel is created; the Failure status
            // set here is what keeps completion from calling SendSV or SendLD on that null field.
            if (!File.Exists(upDownloadFilePath))
            {
                _dmodel.Status = UpDownloadStaus.Failure;

                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Informatory, true, "fileNotExist", upDownloadFilePath);
                return;
            }
     
            StartDownloadParameter(_target.Name, _target.Communication);
        }

        public override void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _dmodel.End = true;
            if (UploadHandlingParamsVM.IsCancelProgress)
            {
                _dmodel.Status = UpDownloadStaus.Canceled;
            }
            else
            {
                // Progress is forced to 100 for every run that was not canceled, even one that
                // ends in failure.
                _dmodel.Progress = 100;
                // An exception thrown in the worker fails the download, so SV and LD are skipped.
                if (e.Error != null)
                {
                    _dmodel.Status = UpDownloadStaus.Failure;
                }
                if (_dmodel.Status != UpDownloadStaus.Failure)
                {
                    // The && short-circuits, so SendSV runs only in Retain mode, and a false
                    // result blocks the SendLD step below.
                    if (autoRestore == AutoRestore.Retain && !downloadParametersmodel.SendSV())
                    {
                        _dmodel.Status = UpDownloadStaus.Failure;
                    }
                    if (_dmodel.Status != UpDownloadStaus.Failure)
                    {
                        if (!downloadParametersmodel.SendLD())
                        {
                            _dmodel.Status = UpDownloadStaus.Failure;
                        }
                        else
                        {
                            _dmodel.Status = UpDownloadStaus.Success;
                        }
                    }
                }
            }
            // This undoes the subscription made in StartDownloadParameter, so later cancel
            // requests no longer reach a finished model.
            UploadHandlingParamsVM.DownloadCancelEvent -= DownloadCancelEvent;

            base._worker_RunWorkerCompleted(sender, e);
        }
        private void StartDownloadParameter(string name, ICommunication iCommunication)
        {
            // DownloadPrecent is seeded from the row's current progress before the row is reset to
            // 0 below.
            downloadParametersmodel = new DownloadParametersModel()
            {

                Communication = iCommunication,
                FileNameParameters = upDownloadFilePath,
                TargetName = name,
                AutoRestore = autoRestore,
                Caption = caption,
                _downType = downType,
                DownloadPrecent = _dmodel.Progress
            };

            downloadParametersmodel.DownloadProgressEvent += DownloadProgressEvent;
            downloadParametersmodel.CheckErrorEvent += DownloadCheckErrorEvent;

            UploadHandlingParamsVM.DownloadCancelEvent += DownloadCancelEvent;

            _dmodel.Progress = 0;
            UploadHandlingParamsVM.IsProgressVisible = true;
            // A false result is recorded as Failure, and completion then skips SV and LD.
            if (!downloadParametersmodel.StartDownload())
            {
                _dmodel.Status = UpDownloadStaus.Failure;
            }

        }
        private void DownloadProgressEvent(object sender, EventArgs e)
        {
            DownloadParametersModel dpm = sender as DownloadParametersModel;
            // The row's progress is copied from the model before DownloadInProgress fires, so
            // handlers read the updated value.
            UploadHandlingParamsVM.UpDownloadModel.Progress = dpm.DownloadPrecent;

            if (DownloadInProgress != null)
                DownloadInProgress(this, EventArgs.Empty);

        }
        private void DownloadCheckErrorEvent(object sender, EventArgs e)
        {
            DownloadParametersModel dpm = sender as DownloadParametersModel;
            OnWorkerCheckErrorEvent(dpm.LastError);

        }
        private void DownloadCancelEvent(object sender, EventArgs e)
        {
            {
                // The cancel flag travels as the event sender, so the sender must be a boxed bool
                // or the cast throws.
                downloadParametersmodel.CancelDownload = (bool)sender;
            };
        }

        #endregion

    }
}
