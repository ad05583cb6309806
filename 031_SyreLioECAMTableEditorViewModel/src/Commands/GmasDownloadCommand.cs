/*
 * Downloads cam tables to a Maestro controller as user files. StartDownload validates the chosen
 * tables first. For each table, DownloadTableToGmas saves it with ECAM_TableSerialiser to a
 * temporary file, hands the file to DownloadUserFile with three callbacks, and blocks on a
 * ManualResetEvent until FinishEvent reports the outcome. A successful download marks the table as
 * applied. The event and lastFinishError are shared across calls, so downloads run one after
 * another.
 */
using System;
using System.IO;
using System.Threading;
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base;
using SyreLio.ECAMTableEditor.Model;
using SyreLio.ECAMTableEditor.Model.Serialization;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using System.Linq;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands
{
    public class GmasDownloadCommand : DownloadCommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GmasDownloadCommand));
        /// <summary>
        /// Error passed by the latest FinishEvent. It is read only after the wait has been
        /// released.
        /// </summary>
        private Error lastFinishError;
        /// <summary>
        /// Starts unsignalled. It is reset before each download and set by FinishEvent.
        /// </summary>
        private ManualResetEvent mre = new ManualResetEvent(false);

        public GmasDownloadCommand(ECAMTableEditorViewModel toolModel) : base(toolModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Besides gating the command, CanExecute shows a warning each time it is evaluated for
            // a Maestro target whose version lacks ECAM support.
            if(!(_toolModel.SelectedTarget is MaestroTargetModel))
            {
                return false;
            }

            if (!ECAMTableEditorViewModel.IsGmasSupportEcam(_toolModel.SelectedTarget as MaestroTargetModel))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "GmasVersionNotSupported");
                return false;
            }

            return true;
        }

        protected override void StartDownload()
        {
            if(_toolModel.Model.CurrentSheetModel == null)
            {
                return;
            }

            // With common table points only the first table is validated and downloaded, because
            // all tables share its points. Afterwards every table in the sheet is marked applied.
            if (_toolModel.Model.CurrentSheetModel.CommonTablePoints)
            {
                if (!ValidateTable(_toolModel.Model.CurrentSheetModel.Tables.First()))
                {
                    return;
                }
            }
            else if(isApplyAll)
            {
                // Every table must pass validation before any download starts, so one short table
                // blocks the whole batch.
                foreach (ECAMTableModel table in _toolModel.Model.CurrentSheetModel.Tables)
                {
                    if(!ValidateTable(table))
                    {
                        return;
                    }
                }
            }
            else
            {
                if (!ValidateTable(_toolModel.Model.CurrentSheetModel.SelectedTable))
                {
                    return;
                }
            }

            GMASStartOperationCallback startCallBack = StartEvent;
            GMASProgressOperationCallback progressCallBack = ProgressEvent;
            GMASFinishOperationCallback finishCallBack = FinishEvent;

            IGMASCommunication comm = _toolModel.SelectedTarget.Communication as IGMASCommunication;
            if (comm == null)
            {
                return;
            }

            if(_toolModel.Model.CurrentSheetModel.CommonTablePoints)
            {
                if (!DownloadTableToGmas(_toolModel.Model.CurrentSheetModel.Tables.First(), comm, startCallBack, progressCallBack, finishCallBack))
                {
                    return;
                }

                foreach (ECAMTableModel t in _toolModel.Model.CurrentSheetModel.Tables)
                {
		            t.IsApplied = true;
                }
            }
            else if (isApplyAll)
            {
                // Tables are downloaded in list order and the first failure stops the rest. Tables
                // downloaded earlier stay applied.
                foreach (ECAMTableModel table in _toolModel.Model.CurrentSheetModel.Tables)
                {
                    if(!DownloadTableToGmas(table, comm, startCallBack, progressCallBack, finishCallBack))
                    {
                        return;
                    }
                }
            }
            else
            {
                DownloadTableToGmas(_toolModel.Model.CurrentSheetModel.SelectedTable, comm, startCallBack, progressCallBack, finishCallBack);
            }
        }

        /// <summary>
        /// Releases the wait in DownloadTableToGmas. The reported error is stored in
        /// lastFinishError before the wait is released.
        /// </summary>
        public void FinishEvent(int comHandle, LoadType type, Error error)
        {
            lastFinishError = error;
            mre.Set();
        }

        void StartEvent(int handle, LoadType type)
        {
        }

        void ProgressEvent(int comHandle, LoadType type, UInt32 dataSize, Stage stage)
        {
        }

        bool ValidateTable(ECAMTableModel table)
        {
            // A table needs at least three rows; a table with two, for example, fails. On failure
            // the loading flag is cleared and a warning naming the table is shown.
            if (table.DataModel.TableRows.Count() < 3)
            {
                _toolModel.LoadingFlag = false;
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning,
                                                          true, "LessThan3Points", new string[] { table.Name });

                return false;
            }

            return true;
        }

        private bool DownloadTableToGmas(ECAMTableModel table, IGMASCommunication iGMASCommunication, GMASStartOperationCallback StartCallBack, GMASProgressOperationCallback ProgressCallBack, GMASFinishOperationCallback FinishCallBack)
        {
            string fileName = SerializationUtils.BuildCamFileName(_toolModel.Model, table);
            // The file goes to the system temp folder under the name BuildCamFileName builds.
            // GmasActivateCommand.LoadTable also uses that name to find the file on the
            // controller.
            string tempPath = Path.GetTempPath();
            string outputFilePath = Path.Combine(tempPath, fileName);

            ECAM_TableSerialiser SaveSystemSerializer = new ECAM_TableSerialiser();
            SaveSystemSerializer.Save(outputFilePath, table);

            // Reset before starting, so a signal left over from an earlier download cannot release
            // this wait early.
            mre.Reset();

            bool res = true;
            try
            {
                res = iGMASCommunication.DownloadUserFile(outputFilePath, StartCallBack, ProgressCallBack, FinishCallBack);
            }
            catch (MMCException ex)
            {
                DeviceErrorMessage errorMsg;
                DeviceErrorProcessor.Instance.CreateMaestroError(ex, _toolModel.SelectedTarget.Version, out errorMsg);
                ErrorDispatchingService.Instance.ShowErrorMessage(errorMsg);

                return false;
            }

            // A false return from DownloadUserFile also fails without waiting for FinishEvent.
            if(!res)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning,
                                                         true, "GmasFailedToDownloadFile", new string[] { table.Name });

                return false;
            }

            // Blocks the calling thread until FinishEvent sets the event.
            mre.WaitOne();

            // Any error other than Error.NoError shows the same download-failed warning as a false
            // return.
            if (lastFinishError != Error.NoError)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning,
                                                      true, "GmasFailedToDownloadFile", new string[] { table.Name });

                return false;
            }

            table.IsApplied = true;
            log.Debug("table " + table.Name + " apply");
            return true;
        }
    }
}
