using System;
using System.Threading;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Target.Model;

namespace SyreLio.GmasIEC61131Programming.Helper.Com
{
    /// <summary>
    /// Talks to a Maestro controller about its IEC 61131 runtime and its operation mode, through
    /// the controller's GMAS communication. Every query answers false (or -1 for the mode) when
    /// the controller cannot be reached, and no call throws.
    /// </summary>
    public static class MaestroHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MaestroHelper));

        /// <summary>
        /// CheckStatusAndStopRuntime polls the runtime this many times, this far apart, before it
        /// gives up waiting for it to stop (about six seconds).
        /// </summary>
        private const int StopPollCount = 20;
        private const int StopPollInterval = 300;

        #region Communication

        /// <summary>
        /// The target's GMAS communication, or null for a target without one.
        /// </summary>
        public static IGMASCommunication GetGmasCommunicationFromTarget(TargetModel target)
        {
            return target == null ? null : target.Communication as IGMASCommunication;
        }

        /// <summary>
        /// True when the target has a GMAS communication to ask.
        /// </summary>
        public static bool IsGmasCommunicationInfoAccessible(this TargetModel target)
        {
            return GetGmasCommunicationFromTarget(target) != null;
        }

        /// <summary>
        /// True when there is no target, it is not connected, or it has no GMAS communication.
        /// </summary>
        public static bool IsGmasDisconnected(this TargetModel target)
        {
            return target == null || !target.Connected || GetGmasCommunicationFromTarget(target) == null;
        }

        public static bool IsGmasConnected(this TargetModel target)
        {
            return !target.IsGmasDisconnected();
        }

        private static bool HasConnection(IGMASCommunication communication)
        {
            return communication != null && communication.ConnectionHandle != 0;
        }

        #endregion

        #region Operation mode

        /// <summary>
        /// The controller's operation mode: 0 for operational, 1 for pre-operational, -1 when it
        /// cannot be read.
        /// </summary>
        public static int GmasOperationMode(IGMASCommunication communication)
        {
            if (!HasConnection(communication))
            {
                return -1;
            }

            try
            {
                int mode;
                var error = new GMAS_ERROR();
                return communication.GetGMASOperationMode(out mode, ref error) == COMMAND_RESULT.COMMAND_OK ? mode : -1;
            }
            catch (Exception ex)
            {
                log.Warn("Cannot read the operation mode", ex);
                return -1;
            }
        }

        public static bool IsGmasInOperationMode(TargetModel target)
        {
            return !target.IsGmasDisconnected() && GmasOperationMode(GetGmasCommunicationFromTarget(target)) == 0;
        }

        public static bool IsGmasInPreOperationMode(TargetModel target)
        {
            return !target.IsGmasDisconnected() && GmasOperationMode(GetGmasCommunicationFromTarget(target)) == 1;
        }

        #endregion

        #region Runtime

        public static bool IsRuntimeStarted(IGMASCommunication communication)
        {
            if (!HasConnection(communication))
            {
                return false;
            }

            try
            {
                return new MMCIECRuntimeControl(communication.ConnectionHandle).IsRuntimeStarted;
            }
            catch (Exception ex)
            {
                log.Warn("Cannot read the IEC runtime status", ex);
                return false;
            }
        }

        public static bool IsRuntimeStarted(TargetModel target)
        {
            return !target.IsGmasDisconnected() && IsRuntimeStarted(GetGmasCommunicationFromTarget(target));
        }

        public static bool IsRuntimeStopped(IGMASCommunication communication)
        {
            if (!HasConnection(communication))
            {
                return false;
            }

            try
            {
                return new MMCIECRuntimeControl(communication.ConnectionHandle).IsRuntimeStopped;
            }
            catch (Exception ex)
            {
                log.Warn("Cannot read the IEC runtime status", ex);
                return false;
            }
        }

        public static bool IsRuntimeStopped(TargetModel target)
        {
            return !target.IsGmasDisconnected() && IsRuntimeStopped(GetGmasCommunicationFromTarget(target));
        }

        /// <summary>
        /// Asks the controller to start the runtime with the given arguments ("/wait" starts it
        /// suspended); true when the request was accepted.
        /// </summary>
        public static bool StartRuntime(IGMASCommunication communication, string arguments)
        {
            if (!HasConnection(communication))
            {
                return false;
            }

            try
            {
                new MMCIECRuntimeControl(communication.ConnectionHandle).StartRuntime(arguments ?? string.Empty);
                return true;
            }
            catch (Exception ex)
            {
                log.Warn("Cannot start the IEC runtime", ex);
                return false;
            }
        }

        /// <summary>
        /// Asks the controller to stop the runtime; true when the request was accepted, which does
        /// not mean it has stopped yet.
        /// </summary>
        public static bool StopRuntime(IGMASCommunication communication)
        {
            if (!HasConnection(communication))
            {
                return false;
            }

            try
            {
                new MMCIECRuntimeControl(communication.ConnectionHandle).StopRuntime();
                return true;
            }
            catch (Exception ex)
            {
                log.Warn("Cannot stop the IEC runtime", ex);
                return false;
            }
        }

        /// <summary>
        /// Makes sure the target's runtime is not running: a running runtime is stopped and polled
        /// until it reports stopped. True when it was not running or has stopped; false when the
        /// target is not connected or the runtime did not stop in time.
        /// </summary>
        public static bool CheckStatusAndStopRuntime(TargetModel target)
        {
            if (target.IsGmasDisconnected())
            {
                return false;
            }

            var communication = GetGmasCommunicationFromTarget(target);
            if (!IsRuntimeStarted(communication))
            {
                return true;
            }

            if (!StopRuntime(communication))
            {
                return false;
            }

            for (int i = 0; i < StopPollCount; i++)
            {
                Thread.Sleep(StopPollInterval);
                if (IsRuntimeStopped(communication))
                {
                    target.Parameters.RuntimeStatus = 0;
                    return true;
                }
            }

            log.Warn(string.Format("IEC runtime of {0} did not stop in time", target.Name));
            return false;
        }

        #endregion

        #region Start at controller startup

        /// <summary>
        /// Whether the controller starts the runtime by itself when it starts up, as read from the
        /// controller; the value last known for the target when it cannot be read.
        /// </summary>
        public static bool IsStartRuntimeAtTargetStartupAllowed(this TargetModel target)
        {
            if (target == null)
            {
                return false;
            }

            var communication = GetGmasCommunicationFromTarget(target);
            if (!target.IsGmasDisconnected() && HasConnection(communication))
            {
                try
                {
                    uint value;
                    var error = new GMAS_ERROR();
                    if (communication.ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_AUTO_START_IEC, 0, out value, ref error) == COMMAND_RESULT.COMMAND_OK)
                    {
                        target.Parameters.StartRuntimeAtTargetStartup = value != 0 ? 1u : 0u;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("Cannot read the IEC runtime auto start", ex);
                }
            }

            return target.Parameters.StartRuntimeAtTargetStartup != 0;
        }

        /// <summary>
        /// Sets whether the controller starts the runtime by itself at startup, and saves the
        /// controller's parameters so the choice survives a restart. True when both succeeded.
        /// </summary>
        public static bool StartRuntimeAtTargetStartup(TargetModel target, bool allow)
        {
            if (target.IsGmasDisconnected())
            {
                return false;
            }

            var communication = GetGmasCommunicationFromTarget(target);
            if (!HasConnection(communication))
            {
                return false;
            }

            try
            {
                MMCConnection.WriteGlobalBoolParameter(communication.ConnectionHandle, allow ? 1u : 0u,
                                                       MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_AUTO_START_IEC, 0, 1);
                var error = new GMAS_ERROR();
                return communication.SaveParameters(ref error) == COMMAND_RESULT.COMMAND_OK;
            }
            catch (Exception ex)
            {
                log.Warn("Cannot set the IEC runtime auto start", ex);
                return false;
            }
        }

        #endregion
    }
}
