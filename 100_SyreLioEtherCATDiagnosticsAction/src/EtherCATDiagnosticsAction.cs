/*
 * Reads the EtherCAT communication diagnostics of a tool model's selected maestro into the model's
 * StMmcCommdiagnostics. The read runs under the tool model's LockSendCommand, the same lock the
 * statistics and reset actions take, so their network commands on one tool model do not
 * interleave.
 */
using System;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.EtherCATDiagnostics.Model;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using Common.Logging;


namespace SyreLio.EtherCATDiagnostics.Action
{
    public partial class EtherCATDiagnosticsAction : IActionBaseExt<IToolModel>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATDiagnosticsAction));
        private EtherCATDiagnosticsToolModel diagnosticToolModel;
        private MMCNetwork mMcNetwork = null;

        /// <summary>
        /// The parameterless Execute does nothing; the work needs a tool model.
        /// </summary>
        public void Execute()
        {
        }

        /// <summary>
        /// Reads the communication diagnostics of the selected target into the tool model. A failed
        /// read leaves its error ID in StMmcCommdiagnostics.usErrorID, where the caller checks it.
        /// </summary>
        public void Execute(IToolModel param)
        {
            diagnosticToolModel = param as EtherCATDiagnosticsToolModel;
            if (diagnosticToolModel == null)
            {
                Log.Error("EtherCATDiagnosticsAction:  diagnosticToolModel == null");
                return;
            }

            // These early returns only log, so the model keeps its previous StMmcCommdiagnostics.
            var target = diagnosticToolModel.SelectedTarget as MaestroTargetModel;
            if (target == null || !target.Connected)
            {
                Log.Error("EtherCATDiagnosticsAction:  SelectedTarget is not a connected Maestro");
                return;
            }

            var communication = target.Communication as IGMASCommunication;
            if (communication == null)
            {
                Log.Error("EtherCATDiagnosticsAction:  SelectedTarget.Communication is not IGMASCommunication");
                return;
            }

            lock (diagnosticToolModel.LockSendCommand)
            {
                MmcCommdiagnostics stMmcCommdiagnostics = new MmcCommdiagnostics();
                try
                {
                    mMcNetwork = communication.GetMMCNetworkInterface();
                    if (mMcNetwork.GetCommDiagnostics(ref stMmcCommdiagnostics) != 0)
                    {
                        Log.Error("EtherCATDiagnosticsAction:  GetCommDiagnostics ErrorID=" + stMmcCommdiagnostics.usErrorID);
                    }
                }
                catch (MMCException ex)
                {
                    // The exception's MMC error code is stored as the error ID, so callers see
                    // this failure the same way as a nonzero return.
                    stMmcCommdiagnostics.usErrorID = (short)ex.MMCError;
                    Log.Error("EtherCATDiagnosticsAction:  MMCException - ", ex);
                }

                // Stored on both success and failure, so the caller always reads this call's error
                // ID once the guards pass.
                diagnosticToolModel.StMmcCommdiagnostics = stMmcCommdiagnostics;
            }
        }
    }
}
