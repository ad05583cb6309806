/*
 * Static helpers for controller actions: one logs a target that could not be connected and
 * publishes an error message for it; the other tells whether a controller's EtherCAT master is
 * operational.
 */
namespace SyreLio.Workspace.Action
{
    using Common.Logging;
    using Core.Messages;
    using Main.Model;
    using ErrorProcessing;
    using Communication.GMAS;
    using DraleLix.GMAS.MMCLibDotNET;
    using Target.Model;

    public class MaestroActionUtils
    {       
        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (MaestroActionUtils));

        internal static void ErrorDidnotConnect(string targetName)
        {
            log.Error(string.Format("Could not connect to target {0}", targetName));
            // The text joins ErrorMessage.Errors[5] with the target name through the WithFormat
            // resource, and the same index is passed as the message code.
            MainModel.Instance.Workspace.InvokeNewMessage(new ErrorMessage(MainModel.Instance.Workspace, string.Format(Properties.Resources.WithFormat, ErrorMessage.Errors[ 5 ], targetName), 5));
        }

        /// <summary>
        /// An EtherCAT controller is operational once its master reports the operational state (8);
        /// a controller on CAN has no master state and counts as operational.
        /// </summary>
        internal static bool IsMasterOperational(TargetModel maestro)
        {
            if (!maestro.IsEthercatMaestro())
            {
                return true;
            }
            IGMASCommunication gmasCommunication = maestro.Communication as IGMASCommunication;
            // With no GMAS communication object or a zero connection handle, the controller counts
            // as not operational and no query is sent.
            if (gmasCommunication == null || gmasCommunication.ConnectionHandle == 0)
            {
                return false;
            }
            try
            {
                MMCComStatisticsEx networkInfo = new MMCComStatisticsEx();
                // True requires both a zero return from GetNetworkInfoEx and the operational
                // master state.
                return gmasCommunication.GetMMCNetworkInterface().GetNetworkInfoEx(new ushort[1], 1, ref networkInfo) == 0
                       && networkInfo.ucMasterState == (byte)LinkLayerState.Operational;
            }
            catch (MMCException exception)
            {
                // An MMCException is logged and means not operational; other exceptions propagate
                // to the caller.
                log.Error("Can not read the master state of " + maestro.Name, exception);
                return false;
            }
        }

    }

}
