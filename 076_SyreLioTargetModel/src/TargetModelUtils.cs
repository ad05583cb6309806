namespace SyreLio.Target.Model
{
    using System;

    using Common.Logging;

    using SyreLio.Communication.Drive;
    using DraleLix.GMAS.MMCLibDotNET;
    using SyreLio.Target.Model.TargetDevices;

    /// <summary>
    /// Provides internal utils for <see cref="TargetModel"/> related classes.
    /// </summary>
    public static class TargetModelUtils
    {
        /// <summary>
        /// Log for this class
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(TargetModelUtils));

        /// <summary>
        /// Check drive status
        /// </summary>
        /// <param name="drive">drive to check</param>
        /// <param name="parentMaestro">parent maestro</param>
        /// <returns>true if check done successfully</returns>
        public static bool CheckDriveStatus(SingleAxisTargetModel drive, MaestroTargetModel parentMaestro)
        {
            // Skip the poll while the drive or its parent is busy or in boot mode; returning false
            // here means no status was read.
            if (!IsDriveReadPossible(drive, parentMaestro)) return false;
            try
            {
                string result = null;
                // "SR" asks for the status register, with a 1000 timeout on the reply.
                drive.SendCommand("SR", out result, 1000);
                int statusValue;
                // A reply that is not an integer counts as a communication fault; the drive is
                // disconnected, yet the method still returns true.
                if (!int.TryParse(result, out statusValue))
                {
                    log.Error(string.Format("target {0} disconnected due to communication fault", drive.Name));
                    drive.IsDisconnectedDueToCommunicationFault = true;
                    drive.Disconnect();
                }
                else
                {
                    drive.CurrentStatus.StatusRegister = statusValue;
                }
            }
            catch (Exception e)
            {
                HandleDisconnectionException(drive, e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// check if possible ot read drive data
        /// </summary>
        /// <param name="drive">drive to check</param>
        /// <param name="parentMaestro">parent maestro</param>
        /// <returns>true if possible</returns>
        public static bool IsDriveReadPossible(SingleAxisTargetModel drive, MaestroTargetModel parentMaestro)
        {
            var communication = drive.Communication as ISingleAxisCommunication;
            if (communication == null) return false;
            // During a data load, with no product info, or in boot mode the drive cannot answer
            // normal reads.
            if (drive.DataLoadOn || communication.ProductInfo == null || communication.ProductInfo.BootMode) return false;
            // A drive with no parent controller needs no further checks.
            if (parentMaestro == null) return true;
            try
            {
                // Parent-level flags stop all polling of its child drives while the controller
                // changes mode.
                if (parentMaestro.DisablePollingThreads || parentMaestro.MovingToOperationalMode) return false;
                var maestroCommunication = parentMaestro.Communication as SyreLio.Communication.GMAS.IGMASCommunication;
                if (maestroCommunication != null)
                {
                    // Firmware or resource-file downloads on the controller connection block reads
                    // through it.
                    var connection = MMCConnection.GetConnection(maestroCommunication.ConnectionHandle);
                    if (connection != null)
                        if (connection.FWInProcess || connection.DlResFileInProcess) return false;
                }
            }
            catch (Exception e)
            {
                // A fault while querying the parent also disconnects this drive.
                HandleDisconnectionException(drive, e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// get single axis firmware version by version
        /// </summary>
        /// <param name="version">full version</param>
        /// <returns>the version</returns>
        public static string GetSingleAxisFirmwareVersionByVersion(string version)
        {
            if (!string.IsNullOrEmpty(version))
            {
                // Returns the text after the first space, e.g. "ABC 1.2.3" gives "1.2.3"; with no
                // space or empty input the result is an empty string.
                int i = version.IndexOf(' ');
                if (i != -1) return version.Substring(i + 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Handles all disconnect and error handles from exception
        /// </summary>
        /// <param name="drive">the drive with the exception</param>
        /// <param name="e">the exception</param>
        private static void HandleDisconnectionException(SingleAxisTargetModel drive, Exception e)
        {
            log.Error(string.Format("target {0} disconnected due exception e={1}", drive.Name, e));
            // The flag is set before Disconnect so the disconnect can be told apart from a
            // user-requested one.
            drive.IsDisconnectedDueToCommunicationFault = true;
            drive.Disconnect();
        }
    }
}
