/*
 * Static helpers stop a single-axis target before an operation and show any device error through
 * the error dispatching service. One sends "KL" to stop the user program. The other turns the
 * motor off with a command or, when the parent Maestro target is in operational mode, calls
 * PowerOff on the matching network axis. Targets that are not single-axis are only logged.
 */
using Common.Logging;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;
using System.Linq;

namespace SyreLio.Controls.ViewModel
{
    public static class UploadDownloadUtils
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (UploadDownloadUtils));

        #region Stop Single Axis Before Operation Functions

        /// <summary>
        /// A failed send shows the returned error; the caller gets no result.
        /// </summary>
        public static void StopSingleAxisUserProgeam(TargetModel trg)
        {
            var singleAxisTrg = trg as SingleAxisTargetModel;
            if (singleAxisTrg == null)
            {
                log.Error(trg.Name + " is not singleAxisTargetModel");
                return;
            }
            string reply;
            DeviceErrorMessage err;
            if (!singleAxisTrg.SendCommandCheckErr("KL", out reply, out err, 2000))
                ErrorDispatchingService.Instance.ShowErrorMessage(err);
        }

        /// <summary>
        /// isCanceled becomes true only when the matched axis is not a GMASNetworkTargetModel;
        /// every other path, including the early returns, leaves it false.
        /// </summary>
        public static void StopSingleAxisMotorOn(TargetModel trg, out bool isCanceled)
        {
            isCanceled = false;
            var singleAxisTrg = trg as SingleAxisTargetModel;
            if (singleAxisTrg == null)
            {
                log.Error(trg.Name + " is not singleAxisTargetModel");
                return;
            }
            // Interpreter targets skip the parent lookup and go straight to the command path.
            if (singleAxisTrg.TargetType == TargetType.SerialInterpreter || singleAxisTrg.TargetType == TargetType.MonitoringInterpreter)
            {
                SendCommanadInterpeterMotorOff(singleAxisTrg);
                return;
            }

            var maestroTarget =
                MainModel.Instance.Workspace.Targets.GetTarget(singleAxisTrg.ParentGMASName) as MaestroTargetModel;
            if (maestroTarget == null)
            {
                log.Error(trg.Name + ", cannot find parent gmas name in workspace. parent= " + trg.ParentGMASName);
                return;
            }
            // Axes are matched by the full name, e.g. parent "M1" with axis "A2" gives "M1.A2";
            // First throws if nothing matches.
            if (maestroTarget.IsOperationalMode)
            {
                var srdType =
                    maestroTarget.Axes.Where(
                        x => string.Format("{0}.{1}", maestroTarget.Name, x.Name).Equals(singleAxisTrg.Name)).First() as GMASNetworkTargetModel;
                if (srdType != null)
                    srdType.Axis.PowerOff(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                else
                    isCanceled = true;
            }
            else
            {
                SendCommanadInterpeterMotorOff(singleAxisTrg);
            }
        }


        #endregion
        /// <summary>
        /// A failed send shows the returned error; nothing reports the failure back to the caller.
        /// </summary>
        private static void SendCommanadInterpeterMotorOff(SingleAxisTargetModel singleAxisTrg)
        {
            string reply;
            DeviceErrorMessage err;
            if (!singleAxisTrg.SendCommandCheckErr("MO=0",out reply,out err, 1000))
                ErrorDispatchingService.Instance.ShowErrorMessage(err);
        }
    }
}
