/*
 * Deactivates ECAM cam tables on a GMAS target: every table of the current sheet when the command
 * parameter is true, or only the selected table when it is false. Each table is deactivated by
 * asking its slave axis for its cam status and calling CamOut when that status is 0. On success,
 * the table's LastTableHandler is reset to uint.MaxValue and the table is marked inactive. A
 * single MMCCamTable built on the communication's connection handle then unloads the table
 * handler. The deactivateAll field is set at the start of each run, and the private helpers read
 * it to choose the error type and the operation name they report.
 */
using System;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.GMAS;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.ECAMTableEditor.Model;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands.Activation_Commands
{
    public class GmasDeactivateCommand : System.Windows.Input.ICommand
    {
        private static readonly global::Common.Logging.ILog log = global::Common.Logging.LogManager.GetLogger(typeof(GmasDeactivateCommand));
        #region Ctor
        public GmasDeactivateCommand(ECAMTableEditorViewModel ecamTableEditorViewModel)
        {
            _ecamTableEditorViewModel = ecamTableEditorViewModel;
        }
        #endregion

        #region Public Fields


        #endregion

        #region Public Methods

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The parameter must be a boxed bool; any other value, including null, leaves the
            // command without effect.
            if (!(parameter is bool))
            {
                return;
            }

            // Kept in a field rather than passed along, because DeactivateTable and UnloadTable
            // both read it when they report an MMCException.
            deactivateAll = (bool)parameter;
            if (_ecamTableEditorViewModel == null || _ecamTableEditorViewModel.SelectedTarget == null || _ecamTableEditorViewModel.SelectedTarget.Communication == null)
            {
                log.Error("null parameters");
                return;
            }

            // Only GMAS communication is handled; for other targets the problem is logged and
            // nothing is sent.
            IGMASCommunication communication = _ecamTableEditorViewModel.SelectedTarget.Communication as IGMASCommunication;
            if (communication == null)
            {
                log.Error("communication is not IGMASCommunication");
                return;
            }
            MMCCamTable camTable = new MMCCamTable(communication.ConnectionHandle);
            if (deactivateAll)
            {
                // Tables whose settings are not GMASECAMTableSettings are skipped. The first table
                // that fails to deactivate stops the loop, but the unload call below still runs.
                foreach (var table in _ecamTableEditorViewModel.Model.CurrentSheetModel.Tables)
                {
                    GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
                    if (settings == null)
                    {
                        continue;
                    }

                    // promptMessage is false here, so deactivation errors in the deactivate-all
                    // path are only logged, not shown.
                    if (!DeactivateTable(table, settings, camTable, false, null))
                    {
                        break;
                    }
                }

                // uint.MaxValue, the same value DeactivateTable writes into LastTableHandler, is
                // passed as the handler, with the target's name as the name and no table name.
                UnloadTable(uint.MaxValue, camTable, _ecamTableEditorViewModel.SelectedTarget.Name, null);
                return;
            }
            {
                GMASECAMTableSettings settings;
                if (_ecamTableEditorViewModel.Model.CurrentSheetModel.CommonTablePoints)
                {
                    settings = _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable.Settings as GMASECAMTableSettings;
                    if (settings == null)
                    {
                        return;
                    }

                    // The handler must be read before DeactivateTable runs, because that call
                    // overwrites LastTableHandler with uint.MaxValue.
                    var camTableHandler = settings.LastTableHandler;
                    DeactivateTable(_ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable, settings, camTable, true, _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable.Name);
                    //check if all tables are unactived
                    bool notUnlock = false;
                    // With CommonTablePoints set, the unload is held back while any table of the
                    // sheet still reports IsECAMActive. This includes the selected table if its
                    // deactivation threw and left the flag set.
                    foreach (var table in _ecamTableEditorViewModel.Model.CurrentSheetModel.Tables)
                    {
                        if (table.IsECAMActive)
                        {
                            notUnlock = true;
                            break;
                        }
                    }
                    if (!notUnlock)
                    {
                        UnloadTable(camTableHandler, camTable, (settings.SlaveAxis as GMASNetworkTargetModel).Axis.AxisName, _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable.Name);
                    }
                }
                else
                {
                    settings = _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable.Settings as GMASECAMTableSettings;
                    if (settings == null)
                    {
                        return;
                    }

                    var camTableHandler = settings.LastTableHandler;
                    // Without common table points, the selected table is deactivated and its saved
                    // handler is unloaded whatever DeactivateTable returned.
                    DeactivateTable(_ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable, settings, camTable, true, _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable.Name);
                    UnloadTable(camTableHandler, camTable, (settings.SlaveAxis as GMASNetworkTargetModel).Axis.AxisName, _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable.Name);

                }
            }
        }

        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Returns true when the axis calls finish without an exception. A non-zero CamStatus skips
        /// CamOut but still counts as deactivated. Any exception leaves LastTableHandler and
        /// IsECAMActive unchanged and returns false. The user sees the error only for an
        /// MMCException when promptMessage is true; every other case is logged.
        /// </summary>
        private bool DeactivateTable(
            ECAMTableModel table,
            GMASECAMTableSettings settings,
            MMCCamTable camTable,
            bool promptMessage,
            string tableName)
        {
            try
            {
                uint ptable, apos, remMas, remSlv;

                var status = (settings.SlaveAxis as GMASNetworkTargetModel).Axis.CamStatus(out ptable, out apos, out remMas, out remSlv);

                if (status == 0)
                {
                    status = (settings.SlaveAxis as GMASNetworkTargetModel).Axis.CamOut(true);
                }

                // A SlaveAxis that is not a GMASNetworkTargetModel makes the cast above null and
                // the call throw. The catch treats that as a non-MMC exception, logs it and
                // returns false.
                settings.LastTableHandler = uint.MaxValue;
                table.IsECAMActive = false;
                log.Debug("Deactivate table name = " + table.Name);
            }
            catch (Exception ex)
            {
                if (promptMessage && ex is MMCException)
                {
                    ECAMTableEditorViewModel.ShowGmasError(ex as MMCException, _ecamTableEditorViewModel.SelectedTarget.Version, "Deactivate",
                        settings.SlaveAxis.Name, deactivateAll ? ECAMTableEditorViewModel.GMASEcamErrorType.DeactivateAll : ECAMTableEditorViewModel.GMASEcamErrorType.Deactivate, table.Name);
                }
                else
                {
                    log.Error(ex);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Unloads the handler through the shared MMCCamTable and returns false on any exception.
        /// An MMCException is always shown to the user, named UnloadTables when deactivating all
        /// and UnloadTable otherwise. Any other exception is logged.
        /// </summary>
        private bool UnloadTable(
            uint tableHandler,
            MMCCamTable camTable,
            string targetName,
            string tableName)
        {
            try
            {
                camTable.UnloadTable(tableHandler);
                log.Debug("UnloadTable table handle = " + tableHandler);
            }
            catch (Exception ex)
            {
                if (ex is MMCException)
                {
                    if (deactivateAll)
                    {
                        ECAMTableEditorViewModel.ShowGmasError(ex as MMCException, _ecamTableEditorViewModel.SelectedTarget.Version, "UnloadTables", targetName,
                        deactivateAll ? ECAMTableEditorViewModel.GMASEcamErrorType.DeactivateAll : ECAMTableEditorViewModel.GMASEcamErrorType.Deactivate, tableName);
                    }
                    else
                    {
                        ECAMTableEditorViewModel.ShowGmasError(ex as MMCException, _ecamTableEditorViewModel.SelectedTarget.Version, "UnloadTable", targetName,
                       deactivateAll ? ECAMTableEditorViewModel.GMASEcamErrorType.DeactivateAll : ECAMTableEditorViewModel.GMASEcamErrorType.Deactivate, tableName);
                    }

                }
                else
                {
                    log.Error(ex);
                }

                return false;
            }

            return true;
        }
        #endregion Private Methods

        #region Private Fields

        private ECAMTableEditorViewModel _ecamTableEditorViewModel;
        private bool deactivateAll;
        #endregion
    }
}
