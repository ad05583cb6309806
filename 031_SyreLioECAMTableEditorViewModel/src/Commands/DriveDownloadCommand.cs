/*
 * Applies the selected drive ECAM table to a single-axis drive, running inside the base worker.
 * StartDownload checks the last index, regenerates dirty data, and writes the EM settings. It
 * reads EM[11], changes three bits and writes it back, then writes table points as ET entries for
 * the selected table or for every table of the sheet. The fields isError, error, validationError,
 * command and res carry state between StartDownload and DownloadTableToEtArray. The finally block
 * clears the loading flag and chooses which error message to show.
 */
using System;
using System.Linq;
using System.Globalization;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Base.Threading;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.ECAMTableEditor.Model;
using System.Windows;
using SyreLio.Core.Resources;
using SyreLio.ErrorProcessing;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands
{
    public class DriveDownloadCommand : DownloadCommand
    {

        #region Ctor
        public DriveDownloadCommand(ECAMTableEditorViewModel toolModel)
            : base(toolModel)
        {
        }
        #endregion
        #region Public Methods

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        protected override void StartDownload()
        {
            // These fields are reset at the start of each run, because the same command instance
            // is reused between runs.
            isError = false;
            error = string.Empty;
            validationError = string.Empty;
            command = string.Empty;
            target = _toolModel.SelectedTarget as SingleAxisTargetModel;
            // The early returns before the try block show no error, and the finally block does not
            // run for them; the base completion handler still clears the loading flag.
            if (target == null)
            {
                return;
            }
            DriveECAMTableSettings settings = _toolModel.Model.CurrentSheetModel.SelectedTable.Settings as DriveECAMTableSettings;
            if (settings == null)
            {
                return;
            }
            DriveECAMTableModel tableModel = _toolModel.Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel;
            if (tableModel == null || tableModel.RawDataModel == null)
                return;
            try
            {
                // Failing this check sets only validationError, so the finally block shows the
                // DriveDownloadOutOfRangeIndex message instead of a device error.
                if (!IndexValidation())
                {
                    validationError = "DriveDownloadOutOfRangeIndex";
                    isError = true;
                    
                    return;
                }

                // Regeneration happens only when the table is not in raw data view and its data is
                // dirty. The loading flag is cleared around the generate call and set again
                // afterwards.
                if (!_toolModel.Model.CurrentSheetModel.SelectedTable.IsRawDataView && _toolModel.Model.CurrentSheetModel.SelectedTable.IsDataDirty)
                {
                    _toolModel.LoadingFlag = false;
                    if (isApplyAll)
                        _toolModel.DriveGenerateWithoutRefresh(true);
                    else
                        _toolModel.DriveGenerate();
                    _toolModel.LoadingFlag = true;
                }

                // EM[1] is set to 2 for periodical work mode and to 1 otherwise.
                command = settings.IsPeriodicalWorkMode ? "EM[1]=2" : "EM[1]=1";
                bool ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }
                command = string.Format(@"EM[9]={0}", settings.InputRatioNumerator);
                ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }
                command = string.Format(@"EM[10]={0}", settings.InputRatioDenominator);
                ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }
                command = "EM[11]";
                ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }
                // EM[11] is read back and parsed, and only the bits 0x0004, 0x0010 and 0x0020 are
                // changed; all other bits are written back as read. For example, a reply of 1 with
                // a non-fixed master gap, non-quadratic interpolation and non-incremental index
                // search gives 1|4|16|32 = 53.
                int EM11 = 0;
                if (Int32.TryParse(res, out EM11))
                {
                    if (!tableModel.RawDataModel.IsMasterGapFixed)
                    {
                        EM11 = EM11 | 0x0004;
                    }
                    else
                    {
                        EM11 = EM11 & ~0x0004;
                    }
                    if (!settings.IsQuadraticInterpolationType)
                    {
                        EM11 = EM11 | 0x0010;
                    }
                    else
                    {
                        EM11 = EM11 & ~0x0010;
                    }
                    if (!settings.IsIncrementalIndexSearchMode)
                    {
                        EM11 = EM11 | 0x0020;
                    }
                    else
                    {
                        EM11 = EM11 & ~0x0020;
                    }
                    command = string.Format(@"EM[11]={0}", EM11);
                    ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                    if (!ok)
                    {
                        isError = true;
                        return;
                    }
                }
                else
                {
                    // An unparsable reply sets isError. If error is empty, the generic
                    // DriveApplyFailed message is shown.
                    isError = true;
                    return;
                }
                // The remaining settings are written in the order EM[5] first index, EM[2] last
                // index, EM[3] starting position, EM[4] master gap and EM[7] last gap shortening,
                // and the first failure stops the run.
                command = string.Format(@"EM[5]={0}", settings.FirstIndex);
                ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }
                command = string.Format(@"EM[2]={0}", settings.LastIndex);
                ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }
                command = string.Format(@"EM[3]={0}", settings.StartingPosition);
                ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }
                command = string.Format(@"EM[4]={0}", tableModel.RawDataModel.MasterGap);
                ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }
                command = string.Format(@"EM[7]={0}", settings.LastGapShortening);
                ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }

                // The EM values above always come from the selected table's settings. In apply-all
                // mode, each table's ET entries are written with its own settings.
                if (!isApplyAll)
                {
                    if (!(_toolModel.Model.CurrentSheetModel.SelectedTable is DriveECAMTableModel))
                        return;
                    DownloadTableToEtArray(_toolModel.Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel, settings);
                }
                else
                {

                    foreach (var table in _toolModel.Model.CurrentSheetModel.Tables)
                    {
                        DriveECAMTableModel tm = table as DriveECAMTableModel;
                        // A table that is not a DriveECAMTableModel, or has no drive settings,
                        // ends the whole run through return. Tables before it have already been
                        // written, and no table is marked applied.
                        if (tm == null || !(tm.Settings is DriveECAMTableSettings))
                            return;
                        // A table with no rows, or with a single row whose slave position is 0, is
                        // regenerated before it is written.
                        if (CheckIfGenerateNeeded(tm))
                            _toolModel.DriveGenerateWithoutRefresh(table, true);
                        DownloadTableToEtArray(table as DriveECAMTableModel, table.Settings as DriveECAMTableSettings);
                    }
                }
                // On success, only the selected table is marked applied and every other table is
                // marked not applied. IsDataDirtyAfterApply is cleared on all tables in apply-all
                // mode, and only on the selected table otherwise.
                if (isError != true)
                {
                    foreach (var table in _toolModel.Model.CurrentSheetModel.Tables)
                    {
                        if (table == _toolModel.Model.CurrentSheetModel.SelectedTable)
                        {
                            table.IsApplied = true;
                            table.IsDataDirtyAfterApply = false;
                        }
                        else
                        {
                            table.IsApplied = false;
                            if (isApplyAll)
                                table.IsDataDirtyAfterApply = false;
                        }
                    }


                }
            }
            finally
            {
                // The finally block also runs for returns inside the try block, such as a failed
                // validation or a failed command.
                DispatchService.Invoke(() =>
                {
                    _toolModel.LoadingFlag = false;
                });
                if (isError == true)
                {
                    // Error choice: a validation key comes first, then the generic
                    // DriveApplyFailed when no device error text came back, and otherwise a device
                    // error built from the error text and the last command sent.
                    if (!string.IsNullOrWhiteSpace(validationError))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ECAMTableEditor_ViewModel, true, validationError, new string[] { });
                    }
                    else if (string.IsNullOrWhiteSpace(error))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ECAMTableEditor_ViewModel, true, @"DriveApplyFailed", new string[] { });
                    }
                    else
                    {
                        DeviceErrorMessage deviceErrorMessage;
                        target.ErrorProcessor.CreateErrorFromDriveErrorId(error, command, out deviceErrorMessage, target);
                        ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                    }
                }
            }

        }

        /// <summary>
        /// In apply-all mode this checks the LastIndex of the sheet's last table, and otherwise
        /// that of the selected table. The limit 2048 is inclusive, so 2048 passes and 2049 fails.
        /// </summary>
        private bool IndexValidation()
        {
            int LastIndex;
            if (isApplyAll)
                LastIndex = (_toolModel.Model.CurrentSheetModel.Tables.Last().Settings as DriveECAMTableSettings).LastIndex;
            else
                LastIndex = (_toolModel.Model.CurrentSheetModel.SelectedTable.Settings as DriveECAMTableSettings).LastIndex;
            return LastIndex <= 2048;
        }

        /// <summary>
        /// With a fixed master gap, each index from FirstIndex to LastIndex, inclusive, receives a
        /// slave position. For example, FirstIndex 1 and LastIndex 4 write ET[1] to ET[4] from rows
        /// 0 to 3. Any failed send sets isError and stops this table.
        /// </summary>
        private void DownloadTableToEtArray(DriveECAMTableModel table, DriveECAMTableSettings settings)
        {
            int index;
            const double RATIO = 2;
            string value;
            if (table.RawDataModel.IsMasterGapFixed)
            {
                for (index = settings.FirstIndex; index <= settings.LastIndex; index++)
                {
                    double SlavePos = table.RawDataModel.TableRows[index - settings.FirstIndex].SlavePos;
                    // ToString uses the invariant culture, so the decimal separator does not depend
                    // on the machine's regional settings.
                    value = SlavePos.ToString(CultureInfo.InvariantCulture);
                    command = string.Format("ET[{0}]={1}", index, value);
                    bool ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                    if (!ok)
                    {
                        isError = true;
                        return;
                    }

                }
                return;
            }
            // With a variable gap, the first part of the range holds master positions. RATIO is a
            // double so the division is not truncated. For example, FirstIndex 1 and LastIndex 10
            // give Ceiling(9 / 2.0) = 5, so ET[1] to ET[5] take MasterPos from rows 0 to 4.
            for (index = settings.FirstIndex; index < settings.FirstIndex + Math.Ceiling((settings.LastIndex - settings.FirstIndex) / RATIO); index++)
            {
                double MasterPos = table.RawDataModel.TableRows[index - settings.FirstIndex].MasterPos;
                value = MasterPos.ToString(CultureInfo.InvariantCulture);
                command = string.Format("ET[{0}]={1}", index, value);
                bool ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }

            }

            // After the loop, index holds the first index of the slave part, so in the same
            // example ET[6] to ET[10] take SlavePos from rows 0 to 4.
            for (int i = index; i <= settings.LastIndex; i++)
            {
                double SlavePos = table.RawDataModel.TableRows[i - index].SlavePos;
                value = SlavePos.ToString(CultureInfo.InvariantCulture);
                command = string.Format("ET[{0}]={1}", i, value);
                bool ok = target.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    isError = true;
                    return;
                }

            }
        }

        /// <summary>
        /// Returns true when the table has no rows, or has exactly one row whose slave position is
        /// 0; any other table keeps its data.
        /// </summary>
        private bool CheckIfGenerateNeeded(DriveECAMTableModel tableModel)
        {
            if (tableModel.RawDataModel.TableRows.Count == 0)
            {
                return true;
            }
            else if (tableModel.RawDataModel.TableRows.Count == 1 && tableModel.RawDataModel.TableRows[0].SlavePos == 0d)
                return true;
            else
                return false;
        }


        #endregion Public Methods

        #region Private Fields
        /// <summary>
        /// Used as the timeout of every SendCommandCheckErr call in this class.
        /// </summary>
        const int TimeOut = 2000;
        /// <summary>
        /// Set by both StartDownload and DownloadTableToEtArray, and checked with == true in the
        /// finally block.
        /// </summary>
        private Nullable<bool> isError = false;

        private string error = string.Empty;

        private string validationError = string.Empty;

        private string command = string.Empty;

        private string res;

        private SingleAxisTargetModel target;

        #endregion
    }
}
