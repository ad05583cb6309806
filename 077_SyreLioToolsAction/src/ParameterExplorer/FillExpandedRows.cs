/*
 * Fills the values of the rows directly under one expanded drive parameter group. Each value comes
 * from the target's up-to-date container when present, and otherwise is read from the drive
 * through CommonFunctions.GetValueFromDriveWithError. Groups with fewer than 10 rows are filled on
 * the calling thread. Larger groups are filled on a BackgroundWorker that reports percentage
 * progress through LoadedParametersCount and stops when RequestClose is set. CurrentFillingHeader
 * holds the group being filled and is cleared when filling ends, and OnDriveLoad is true while the
 * worker runs.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class FillExpandedRows : IActionBaseExt<ParametersExplorerModel>
    {
        private readonly int Timeout = 2000;

        public void Execute(ParametersExplorerModel param)
        {
            DriveParametersModel driveModel = param.SelectedModel as DriveParametersModel;
            // A header that is already being filled takes precedence. Only when none is set does
            // the group come from the selected row's Tag.
            if (driveModel.CurrentFillingHeader == null)
            {
                driveModel.CurrentFillingHeader = param.SelectedModel.SelectedRow.Tag as ParametersExplorerHeader;
            }
            SingleAxisTargetModel target = (SingleAxisTargetModel)param.SelectedTarget;
            IEnumerable<TargetRow> Rows = driveModel.CurrentFillingHeader.Children.OfType<TargetRow>();
            int count = Rows.Count();
            // Analyze if to start on thread
            if (count < 10)
            {
                FillRowsValue(target, driveModel.CurrentFillingHeader, Rows);
                driveModel.CurrentFillingHeader = null;
                return;
            }

            driveModel.LoadedParametersCount = 0;

            // Run on thread
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork +=
            (object sender, DoWorkEventArgs e) =>
            {
                StringBuilder error = new StringBuilder();
                double counter = 0;
                foreach (TargetRow item in Rows)
                {
                    // The loop stops at a close request or at the first row that cannot be read.
                    // Any errors gathered up to that point are shown after the loop.
                    if (driveModel.RequestClose || !FillRowAndError(target, error, item))
                        break;
                    counter++;
                    // Progress is a whole percentage of rows done. For example, 5 of 20 rows gives
                    // Convert.ToInt32(5.0 / 20 * 100) = 25. counter is a double, so the division
                    // is not integer division.
                    driveModel.LoadedParametersCount = Convert.ToInt32(counter / count * 100);
                }
                ShowLoadError(error);
                // Loaded reflects only whether a close was requested, not whether every row was
                // read.
                driveModel.CurrentFillingHeader.Loaded = !driveModel.RequestClose;
                driveModel.OnDriveLoad = false;
                driveModel.CurrentFillingHeader = null;
            };
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            // Set before starting the worker, which clears it when done.
            driveModel.OnDriveLoad = true;
            worker.RunWorkerAsync();
        }

        private static void ShowLoadError(StringBuilder error)
        {
            if (error.Length > 0)
            {
                MessagePanel.ShowErrorMessagePanel(Properties.Resource.LoadFailed, error.ToString(), MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Returns true when the value came from the cached container. Otherwise it returns the
        /// result of the drive read, passing error along so that read can add to it.
        /// </summary>
        private bool FillRowAndError(SingleAxisTargetModel target, StringBuilder error, TargetRow item)
        {
            object val = null;
            if (target.UpToDateParamsContainer.GetValueByFullName(item.Name, ref val))
            {
                item.Value = val;
                return true;
            }
            else
            {
                return CommonFunctions.GetValueFromDriveWithError(target, error, item);
            }
        }


        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The completion status message is posted only when the worker's Result is null, and
            // DoWork never assigns a Result.
            if (e.Result == null)
            {
                MainModel.Instance.StatusModel.Info(Properties.Resource.LoadedCompleted);
            }
        }


        private void FillRowsValue(SingleAxisTargetModel target, ParametersExplorerHeader header, IEnumerable<TargetRow> rows)
        {
            StringBuilder error = new StringBuilder();
            foreach (TargetRow item in rows)
            {
                // On the synchronous path, a disconnected target stops filling with a LoadFailed
                // message, but the header is still marked Loaded afterwards.
                if (!target.Connected)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ModelValidation, true, "LoadFailed", target.Name);
                    break;
                }

                if (!FillRowAndError(target, error, item))
                    break;
            }
            ShowLoadError(error);
            header.Loaded = true;
        }

        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
