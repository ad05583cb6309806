/*
 * Runs a bus scan against an EtherCATConfigToolModel passed as the command parameter and records
 * the outcome on that model as flags and a trace message. Execute stores the model in the
 * inherited EtherCATToolModel and calls ScanAndCompare. It then branches on the model's
 * BCompareDriveList and, when that shows a mismatch, on CompareAnalysis and CompareAccept. Apart
 * from the early exits on a null model or a true ScanAndCompare result, each branch ends by
 * setting FullConfiguration and calling EtherCAT_Utils.TraceOperation.
 */
namespace SyreLio.EtherCATConfig.Command
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Common.Logging;
    using SyreLio.EtherCAT.ConfigurationFile;
    using Model;

    /// <summary>
    /// CanExecute returns true for any parameter, so the command is always offered; the parameter
    /// is only checked inside Execute.
    /// </summary>
    public class ActuallyScanBusConfigCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ActuallyScanBusConfigCommand));

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // An argument of any other type becomes null here, which also clears the inherited
            // EtherCATToolModel before the null check returns.
            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
            {
                Log.Error("ScanBusConfigCommand EtherCATToolModel == null");
                return;
            }

            // Execute starts from a not-full configuration. Only the branches that accept the scan
            // set FullConfiguration back to true.
            EtherCATToolModel.FullConfiguration = false;
            EtherCATToolModel.ChangeConfiguration = true;

            Dictionary<int, DriveInfo> scanDriverList;
            List<string> unsupportedDrivesList;

            // A true result ends Execute at once, leaving StatusICommand untouched and writing no
            // trace.
            bool responseMaster = ScanAndCompare(out scanDriverList, out unsupportedDrivesList);

            if (responseMaster)
            {
                return;
            }

            EtherCATToolModel.StatusICommand = true;

            // These four values of BCompareDriveList lead to new-configuration handling with the
            // scanned list. Any other value counts as a matching scan and finishes as a full
            // configuration.
            if (EtherCATToolModel.BCompareDriveList == ScanAccept.ListNotEqualBeepValues ||
                EtherCATToolModel.BCompareDriveList == ScanAccept.ListNotEqualDriveId ||
                EtherCATToolModel.BCompareDriveList == ScanAccept.ThereIsNoExistingConfiguration ||
                EtherCATToolModel.BCompareDriveList == ScanAccept.ListNotEqualProductCode)
            {
                EtherCATToolModel.NewConfigurationMode = true;
                EtherCATToolModel.NewScanDriverList = scanDriverList;

                // A false result returns in both sub-cases: Abort traces an error, and anything
                // else keeps FullConfiguration false.
                if (CompareAnalysis(scanDriverList))
                {
                    if (EtherCATToolModel.CompareAccept == Accept.ConfigurationNotChange)
                    {
                        EtherCATToolModel.FullConfiguration = true;
                        EtherCAT_Utils.TraceOperation(
                            EtherCATToolModel,
                            Properties.Resources.Scan_Bus_Done__Existing_configuration,
                            Properties.Resources.Starting);

                        return;
                    }

                    // This is the only path that falls out of the if statement, so the closing
                    // trace and FullConfiguration = true below run only after EndMasterScan.
                    EndMasterScan();
                }
                else
                {
                    if (EtherCATToolModel.CompareAccept == Accept.Abort)
                    {
                        EtherCAT_Utils.TraceOperation(
                            EtherCATToolModel,
                            Properties.Resources.Bus_Done__Error_in_InsertNewDeviceListAndSynchronization,
                            Properties.Resources.Starting);
                        return;
                    }

                    EtherCATToolModel.FullConfiguration = false;
                    EtherCAT_Utils.TraceOperation(
                        EtherCATToolModel,
                        Properties.Resources.Scan_Bus_Done__Configuration_has_not_change_,
                        Properties.Resources.Starting);
                    return;
                }
            }
            else
            {
                EtherCATToolModel.FullConfiguration = true;

                Log.Info(string.Format("End Execute on ScanBusConfigCommand ScanAccept != NoEqual"));

                EtherCAT_Utils.TraceOperation(
                    EtherCATToolModel,
                    Properties.Resources.Scan_Bus_Done,
                    Properties.Resources.Starting);
                return;
            }

            EtherCATToolModel.StatusICommand = true;
            EtherCAT_Utils.TraceOperation(
                EtherCATToolModel,
                Properties.Resources.Scan_Bus_Done,
                Properties.Resources.Starting);
            EtherCATToolModel.FullConfiguration = true;
        }
    }
}
