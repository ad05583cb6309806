/*
 * Activates electronic cam tables on a Maestro controller reached through IGMASCommunication.
 * Execute takes a bool that chooses all tables or only the selected one, then checks the target,
 * its version support, the connection and the master axis. For each chosen table it calls
 * LoadTable, which selects the cam file on the controller and stores the returned handle in the
 * table's settings, and then ActivateTable, which issues CamIn with that handle. When the sheet
 * shares table points, one handle is loaded once and reused by every table.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.ECAMTableEditor.Model;
using SyreLio.ECAMTableEditor.Model.Data;
using SyreLio.ECAMTableEditor.Model.Serialization;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands
{
    public class GmasActivateCommand : ICommand
    {
        #region Private Fields

        private static readonly ILog log = LogManager.GetLogger(typeof(GmasActivateCommand));
        /// <summary>
        /// View model whose selected target, current sheet and tables are read and updated at every
        /// step of activation.
        /// </summary>
        private ECAMTableEditorViewModel _ecamTableEditorViewModel;
        /// <summary>
        /// Set at each Execute and read by LoadTable and ActivateTable, so errors are reported as
        /// ActivateAll or Activate.
        /// </summary>
        private bool activateAll;

        #endregion

        #region Ctor

        public GmasActivateCommand(ECAMTableEditorViewModel ecamTableEditorViewModel)
        {
            _ecamTableEditorViewModel = ecamTableEditorViewModel;
        }

        #endregion

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Any parameter other than a boxed bool is ignored. True activates every table; false
            // activates only the selected one.
            if (!(parameter is bool))
            {
                return;
            }

            activateAll = (bool)parameter;

            // Non-Maestro targets return without a message, while a Maestro target whose version
            // lacks ECAM support shows a warning.
            if (!(_ecamTableEditorViewModel.SelectedTarget is MaestroTargetModel))
            {
                return;
            }

            if (!ECAMTableEditorViewModel.IsGmasSupportEcam(_ecamTableEditorViewModel.SelectedTarget as MaestroTargetModel))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "GmasVersionNotSupported");
                return;
            }

            IGMASCommunication comm = _ecamTableEditorViewModel.SelectedTarget.Communication as IGMASCommunication;
            // Without a GMAS connection there is nothing to send commands to, so the command ends
            // quietly.
            if (comm == null)
            {
                return;
            }

            // CamIn needs the sheet's master axis, so activation stops here with a warning when
            // none is set.
            if (_ecamTableEditorViewModel.Model.CurrentSheetModel.MasterAxis == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning,
                    true, "GmasActivationValidMaster");
                return;
            }

            // With common table points all tables share one loaded cam table. Its handle is found
            // or loaded once and then copied into each table's settings before CamIn.
            if (_ecamTableEditorViewModel.Model.CurrentSheetModel.CommonTablePoints)
            {
                uint? tableId = null;

                // Takes the handle from a table that is already active. If several tables are
                // active, the last one in list order wins.
                foreach (ECAMTableModel table in _ecamTableEditorViewModel.Model.CurrentSheetModel.Tables)
                {
                    if (table.IsECAMActive)
                    {
                        GMASECAMTableSettings setting = (table.Settings as GMASECAMTableSettings);
                        if (setting != null)
                        {
                            tableId = setting.LastTableHandler;
                        }
                    }
                }

                // No table is active yet, so the selected table's file is loaded and its new
                // handle becomes the shared one.
                if (!tableId.HasValue)
                {
                    if (!LoadTable(comm, _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable))
                    {
                        log.Error("LoadTable " + _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable.Name + " failed");
                        return;
                    }

                    var setting = _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable.Settings as GMASECAMTableSettings;
                    if (setting == null)
                    {
                        return;
                    }
                    tableId = setting.LastTableHandler;
                }

                // Tables that are already active are skipped. The loop stops at the first table
                // without GMAS settings or the first failed CamIn, which leaves later tables
                // untouched and earlier ones active.
                if (activateAll)
                {
                    foreach (ECAMTableModel table in _ecamTableEditorViewModel.Model.CurrentSheetModel.Tables)
                    {
                        if (table.IsECAMActive)
                        {
                            continue;
                        }

                        GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;

                        if (settings == null)
                        {
                            return;
                        }
                        // Overwrites the table's own handle with the shared one, so CamIn in
                        // ActivateTable uses the common cam table.
                        settings.LastTableHandler = tableId.Value;

                        if (!ActivateTable(comm, table))
                        {
                            log.Error("ActivateTable " + table.Name + " failed");
                            return;
                        }
                    }
                }
                else
                {
                    ECAMTableModel table = _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable;

                    // An already active selected table is left as it is and no CamIn is sent.
                    if (table.IsECAMActive)
                    {
                        return;
                    }
                    GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
                    if (settings == null)
                    {
                        return;
                    }

                    settings.LastTableHandler = tableId.Value;

                    if (!ActivateTable(comm, table))
                    {
                        log.Error("ActivateTable " + table.Name + " failed");
                    }
                }
            }
            else
            {
                // Here each table loads its own file and gets its own handle, and tables that are
                // already active are not skipped. Each table is loaded and then activated before
                // the next one starts, and the first failure ends the loop.
                if (activateAll)
                {
                    foreach (ECAMTableModel table in _ecamTableEditorViewModel.Model.CurrentSheetModel.Tables)
                    {
                        if (!LoadTable(comm, table))
                        {
                            log.Error("LoadTable " + table.Name + " failed");
                            return;
                        }

                        if (!ActivateTable(comm, table))
                        {
                            log.Error("ActivateTable " + table.Name + " failed");
                            return;
                        }
                    }
                }
                else
                {
                    // Only the selected table is loaded and activated, each step logging and
                    // stopping on failure.
                    if (!LoadTable(comm, _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable))
                    {
                        log.Error("LoadTable " + _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable.Name + " failed");
                        return;
                    }

                    if (!ActivateTable(comm, _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable))
                    {
                        log.Error("ActivateTable " + _ecamTableEditorViewModel.Model.CurrentSheetModel.SelectedTable.Name + " failed");
                    }
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Loads the table's cam file, already on the controller's file system, into a table handle
        /// and stores that handle in LastTableHandler. Returns false on a controller error code or
        /// any exception. Exceptions other than MMCException are only logged.
        /// </summary>
        private bool LoadTable(IGMASCommunication comm, ECAMTableModel table)
        {
            GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
            // A table without GMAS settings cannot hold a handle, so it fails without a message.
            if (settings == null)
            {
                return false;
            }

            try
            {
                MMCCamTable camTable = new MMCCamTable(comm.ConnectionHandle);

                // A table with no slave axis shows a warning and is not loaded.
                if (settings.SlaveAxis == null)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning,
                        true, "GmasActivationValidSlave");
                    return false;
                }


                uint tableHandle;
                short gmasRes;

                // The file is addressed on the controller under /mnt/jffs/usr/ by the name
                // BuildCamFileName builds. GmasDownloadCommand gives the temporary file it
                // downloads the same name.
                string slaveFilePath = string.Format("/mnt/jffs/usr/{0}", SerializationUtils.BuildCamFileName(_ecamTableEditorViewModel.Model, table));
                double firstMasterPoint = 0;
                // A table with no rows fails here without a message. Otherwise the master position
                // of its first row is passed as the starting master point.
                if (table == null || table.DataModel == null || table.DataModel.TableRows.Count < 1)
                {
                    return false;
                }
                firstMasterPoint = table.DataModel.TableRows[0].MasterPos;

                // The relative flags are inverted for the call: a table with RelativeMasterPoints
                // false passes true for that argument. The gap value comes from MasterGapValue.
                gmasRes = camTable.SelectTable(-1, 
                                                       slaveFilePath,
                                        settings.MasterGapValue,
                                        firstMasterPoint,
                                        MC_COORD_SYSTEM_ENUM.MC_ACS_COORD,
                                        CAM_TABLE_MODE_ENUM.CAM_TABLE_MODE_ADD,
                                        0,
                                        !settings.RelativeMasterPoints,
                                        !settings.RelativeSlavePoints,
                                        out tableHandle);

                // A non-zero result is a controller error code. It is shown with the target
                // version, the call name, the slave axis and the table name.
                if (gmasRes != 0)
                {
                    ECAMTableEditorViewModel.ShowGmasError(gmasRes, _ecamTableEditorViewModel.SelectedTarget.Version, "SelectTable", settings.SlaveAxis.Name, activateAll ? ECAMTableEditorViewModel.GMASEcamErrorType.ActivateAll : ECAMTableEditorViewModel.GMASEcamErrorType.Activate, table.Name);

                    return false;
                }
                // The handle is stored only on success. ActivateTable and the shared-handle search
                // in Execute read it from here.
                settings.LastTableHandler = tableHandle;
                log.Debug("table " + table.Name + " loaded with handle = " + settings.LastTableHandler);
            }
            catch (Exception ex)
            {
                // An MMCException goes through the same GMAS error display as a result code, while
                // any other exception is only logged.
                if (ex is MMCException)
                {
                    ECAMTableEditorViewModel.ShowGmasError(ex as MMCException, _ecamTableEditorViewModel.SelectedTarget.Version, "SelectTable", settings.SlaveAxis.Name, activateAll ? ECAMTableEditorViewModel.GMASEcamErrorType.ActivateAll : ECAMTableEditorViewModel.GMASEcamErrorType.Activate, table.Name);
                    return false;
                }
                else
                {
                    log.Error(ex);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Issues CamIn from the slave axis to the sheet's master axis, using the handle stored in
        /// the table's settings. Only a zero result marks the table as ECAM active. Returns false
        /// on a controller error code or any exception; exceptions other than MMCException are
        /// only logged.
        /// </summary>
        private bool ActivateTable(IGMASCommunication comm, ECAMTableModel table)
        {
            GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
            if (settings == null)
            {
                return false;
            }

            short gmasRes;
            try
            {
                // Both axes are read from GMASNetworkTargetModel instances. An axis model of
                // another type gives a null cast, and the resulting exception is only logged by
                // the catch below.
                MMCSingleAxis slaveAxis = (settings.SlaveAxis as GMASNetworkTargetModel).Axis;
                MMCSingleAxis masterAxis = (_ecamTableEditorViewModel.Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).Axis;
                double masterOffset = settings.MasterOffset;
                double slaveOffset = settings.SlaveOffset;
                double masterScale = settings.MasterScaling;
                double slaveScale = settings.SlaveScaling;
                // Auto scaling and execute are passed as fixed zeros; they are not read from
                // settings.
                double masterAutoScale = 0;
                double masterSyncPosition = settings.MasterSyncPosition;
                ECAM_VALUE_SRC_ENUM masterValueSource = settings.MasterValueSource;
                // Aborting buffer mode is used for every CamIn issued by this command.
                MC_BUFFERED_MODE_ENUM bufferMode = MC_BUFFERED_MODE_ENUM.MC_ABORTING_MODE;
                const uint execute = 0;
                // A fixed curve style casts the stored value to CURVE_TYPE_ENUM. Otherwise the
                // auto curve style is requested.
                CURVE_TYPE_ENUM curveStyle = settings.IsCurveStyleFixed
                                                 ? (CURVE_TYPE_ENUM)settings.CurveStyle
                                                 : CURVE_TYPE_ENUM.CAM_CURVE_STYLE_AUTO;
                ECAM_PERIODIC_ENUM executionMode = settings.ECAMWorkMode;
                uint tableHandler = settings.LastTableHandler;
                bool useAutoOffSet = settings.UseAutoOffset;

                gmasRes = slaveAxis.CamIn(masterAxis,
                    masterOffset,
                    slaveOffset,
                    masterScale,
                    slaveScale,
                    masterAutoScale,
                    masterSyncPosition,
                    masterValueSource,
                    bufferMode,
                    execute,
                    curveStyle,
                    executionMode,
                    tableHandler,
                    useAutoOffSet,
                    true);

                if (gmasRes != 0)
                {
                    ECAMTableEditorViewModel.ShowGmasError(gmasRes, _ecamTableEditorViewModel.SelectedTarget.Version, "CamIn", settings.SlaveAxis.Name, activateAll ? ECAMTableEditorViewModel.GMASEcamErrorType.ActivateAll : ECAMTableEditorViewModel.GMASEcamErrorType.Activate, table.Name);
                    return false;
                }

                // Execute checks this flag to skip tables or to find a shared handle on later
                // runs.
                table.IsECAMActive = true;

                log.Debug("CamIn table (handle= " + settings.LastTableHandler + " ) axis name = " + settings.SlaveAxis.Name);
            }
            catch (Exception ex)
            {
                if (ex is MMCException)
                {
                    ECAMTableEditorViewModel.ShowGmasError(ex as MMCException, _ecamTableEditorViewModel.SelectedTarget.Version, "CamIn", settings.SlaveAxis.Name, activateAll ? ECAMTableEditorViewModel.GMASEcamErrorType.ActivateAll : ECAMTableEditorViewModel.GMASEcamErrorType.Activate, table.Name);
                    return false;
                }
                else
                { 
                    log.Error(ex);
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
