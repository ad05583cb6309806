/*
 * Resets a tool model's EtherCAT statistics and diagnostics counters on the selected maestro. When
 * the target is in the fatal-error state and its version is at least
 * GmasNewConfigFileFormatVersion, it first asks the controller to reset system errors. It then
 * subscribes OnAsyncEvent, which resets the counters once the matching asynchronous reply arrives.
 * Otherwise it resets the counters at once. The counter resets run under the tool model's
 * LockSendCommand, shared with the statistics and diagnostics reads.
 */
using System;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Communication.GMAS.GMASEvents;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.EtherCATDiagnostics.Model;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.EtherCATDiagnostics.Action.Properties;
using Common.Logging;
using System.Windows.Forms;

namespace SyreLio.EtherCATDiagnostics.Action
{
    public partial class EtherCATResetDiagnosticsAction : IActionBaseExt<IToolModel>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATResetDiagnosticsAction));
        /// <summary>
        /// Model from the latest Execute call. A pending OnAsyncEvent resets the counters of
        /// whichever model is stored here when the reply arrives.
        /// </summary>
        private EtherCATDiagnosticsToolModel diagnosticToolModel;
        private MMCNetwork mMcNetwork = null;

        public void Execute()
        {
        }

        public void Execute(IToolModel param)
        {
            Log.Info("EtherCAT Diagnostic Reset Error Counter Action started");
            diagnosticToolModel = param as EtherCATDiagnosticsToolModel;
            if (diagnosticToolModel == null)
            {
                Log.Error("EtherCATDiagnosticsActionStatistics:  diagnosticToolModel == null");
                return;
            }

            if (diagnosticToolModel.SelectedTarget == null)
            {
                Log.Error("EtherCATDiagnosticsActionStatistics:  diagnosticToolModel.SelectedTarget == null");
                return;
            }

            // The guards run in this order, and each one only logs and returns.
            if (((MaestroTargetModel)diagnosticToolModel.SelectedTarget).DisablePollingThreads)
            {
                Log.Error("EtherCATDiagnosticsActionStatistics:  DisablePollingThreads == true");
                return;
            }

            if (!diagnosticToolModel.SelectedTarget.Connected)
            {
                Log.Error("EtherCATDiagnosticsActionStatistics:  SelectedTarget.Connected == false");
                return;
            }

            var trg = diagnosticToolModel.SelectedTarget as MaestroTargetModel;
            if (trg.IsFatalError && trg.GetComparableVersion() >= Core.Base.Strings.NotationConventions.GmasNewConfigFileFormatVersion)
            {
                try
                {
                    trg.ResetSystemErrors();
                    // Subscribed only after the reset request. If ResetSystemErrors throws, no
                    // handler is left subscribed and the counters are not reset.
                    GMASCommunicationEventData.Subscribe(OnAsyncEvent);
                }
                catch (MMCException ex)
                {
                    Log.Error(Resource.Diagnostic_Tool + Resource.ResetCommStatistics_or_ResetCommDiagnostics_MMCException___, ex);
                    MessagePanel.ShowErrorMessagePanel(Resource.Diagnostic_Tool, Resource.ResetCommStatistics_or_ResetCommDiagnostics_MMCException___ + ex, MessageBoxButtons.OK);
                }
            }
            else
            {
                ResetCounter();
            }
        }

        private void OnAsyncEvent(GMASCommunicationEventData eventData)
        {
            // Enum.IsDefined filters out function IDs outside MC_FUNC_IDS before the comparison.
            // Any other event is ignored and the handler stays subscribed.
            if (Enum.IsDefined(typeof(MC_FUNC_IDS), (int)eventData.FunctionID) && (MC_FUNC_IDS)eventData.FunctionID == MC_FUNC_IDS.GMAS_MC_CFG_SYSTEM_ERRORS_RESET)
            {
                // Unsubscribes on the first matching event, so one reset request leads to at most
                // one counter reset.
                GMASCommunicationEventData.Unsubscribe(OnAsyncEvent);
                // Counters are reset only if the tool is still active and visible when the reply
                // arrives.
                if (diagnosticToolModel != null
                    && diagnosticToolModel.Active
                    && diagnosticToolModel.Visible)
                {
                    ResetCounter();
                    
                    var asyncReply = eventData as GMASComGlobalAsyncReplyEventData;
                    // A reply with a nonzero error code also publishes UpdateToolModelUIEvent,
                    // after the counters have been reset.
                    if (asyncReply != null && asyncReply.EventReplyError != 0)
                        Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(null);
                }
            }
        }

        /// <summary>
        /// Resets the communication statistics and diagnostics counters on the controller of the
        /// selected target.
        /// </summary>
        private void ResetCounter()
        {
            var communication = diagnosticToolModel.SelectedTarget.Communication as IGMASCommunication;
            if (communication == null)
            {
                Log.Error("EtherCATDiagnosticsActionStatistics:  SelectedTarget.Communication is not IGMASCommunication");
                return;
            }

            lock (diagnosticToolModel.LockSendCommand)
            {
                try
                {
                    mMcNetwork = communication.GetMMCNetworkInterface();

                    // Each reset struct is copied from the model, passed by ref and written back,
                    // so values the library fills in reach the model. Both calls share one try: if
                    // the statistics reset throws, the diagnostics reset is skipped and an error
                    // panel is shown.
                    MmcResetNetworkStatistic resetNetworkStatistic = diagnosticToolModel.ResetNetworkStatistic;
                    mMcNetwork.ResetCommStatistics(ref resetNetworkStatistic);
                    diagnosticToolModel.ResetNetworkStatistic = resetNetworkStatistic;

                    MmcResetNetworkDiagnostic resetNetworkDiagnostic = diagnosticToolModel.ResetNetworkDiagnostic;
                    mMcNetwork.ResetCommDiagnostics(ref resetNetworkDiagnostic);
                    diagnosticToolModel.ResetNetworkDiagnostic = resetNetworkDiagnostic;
                }
                catch (MMCException ex)
                {
                    Log.Error(Resource.Diagnostic_Tool + Resource.ResetCommStatistics_or_ResetCommDiagnostics_MMCException___, ex);
                    MessagePanel.ShowErrorMessagePanel(Resource.Diagnostic_Tool, Resource.ResetCommStatistics_or_ResetCommDiagnostics_MMCException___ + ex, MessageBoxButtons.OK);
                }
            }
        }
    }
}
