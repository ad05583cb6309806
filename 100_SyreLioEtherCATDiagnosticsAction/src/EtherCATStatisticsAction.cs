/*
 * Reads the per-slave EtherCAT communication statistics of a tool model's selected maestro into
 * StCommstatisticsEx and StCommstatisticsEx2. Execute checks the target, then runs ScanNetwork
 * under the tool model's LockSendCommand, which the diagnostics and reset actions also take.
 * ScanNetwork splits the configured slave positions into requests of at most 76 IDs.
 */
using System;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.EtherCATDiagnostics.Action.Properties;
using SyreLio.Tools.Model;

using SyreLio.EtherCATDiagnostics.Model;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;
namespace SyreLio.EtherCATDiagnostics.Action
{
    public partial class EtherCATStatisticsAction : IActionBaseExt<IToolModel>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATStatisticsAction));
        private EtherCATDiagnosticsToolModel toolModel;
        private MMCNetwork mMcNetwork = null;

        public void Execute()
        {
        }

        /// <summary>
        /// Reads the communication statistics of the selected target into the tool model
        /// (StCommstatisticsEx, and StCommstatisticsEx2 past the first 76 slaves).
        /// </summary>
        public void Execute(IToolModel param)
        {
            toolModel = param as EtherCATDiagnosticsToolModel;
            if (toolModel == null)
            {
                Log.Error("EtherCATStatisticsAction:  toolModel == null");
                return;
            }

            // These early returns only log; the model's statistics keep their previous values.
            var target = toolModel.SelectedTarget as MaestroTargetModel;
            if (target == null || !target.Connected)
            {
                Log.Error("EtherCATStatisticsAction:  SelectedTarget is not a connected Maestro");
                return;
            }

            var communication = target.Communication as IGMASCommunication;
            if (communication == null)
            {
                Log.Error("EtherCATStatisticsAction:  SelectedTarget.Communication is not IGMASCommunication");
                return;
            }

            lock (toolModel.LockSendCommand)
            {
                mMcNetwork = communication.GetMMCNetworkInterface();
                // A false result is only logged. Whatever ScanNetwork stored, including error IDs,
                // is left for the caller to read.
                if (!ScanNetwork())
                {
                    Log.Error(Resource.Diagnostic_Tool + " :  GetNetworkInfoEx failed");
                }
            }
        }

        /// <summary>
        /// Returns true only when every request succeeded. With ConfigurationSlaveNumber 0 it
        /// returns false without touching the model.
        /// </summary>
        public bool ScanNetwork()
        {
            if(toolModel.ConfigurationSlaveNumber == 0)
            {
                return false;
            }

            MMCComStatisticsEx stCommStatisticsEx = new MMCComStatisticsEx();
            MMCComStatisticsEx stCommStatisticsEx2 = null;

            // With 100 configured slaves, slaveIDs holds 0..75 (76 IDs) and slaveIDs2 holds 76..99
            // (24 IDs). With 76 or fewer there is no second request, and StCommstatisticsEx2 is
            // stored as null.
            ushort slaveCount = Math.Min((ushort)76, (ushort)toolModel.ConfigurationSlaveNumber);
            ushort[] slaveIDs = new ushort[slaveCount];
            ushort[] slaveIDs2 = null;

            if (slaveCount < toolModel.ConfigurationSlaveNumber)
            {
                slaveIDs2 = new ushort[toolModel.ConfigurationSlaveNumber - slaveCount];
                stCommStatisticsEx2 = new MMCComStatisticsEx();
            }

            for (ushort i = 0; i < toolModel.ConfigurationSlaveNumber; i++ )
            {
                if (i < slaveCount)
                {
                    slaveIDs[i] = (i);
                }
                else
                {
                    slaveIDs2[i-slaveCount]=(i);
                }

            }

            try
            {
                // On a failed first request only StCommstatisticsEx is stored. On a failed second
                // request only StCommstatisticsEx2 is stored, and StCommstatisticsEx keeps its
                // previous value.
                if (mMcNetwork.GetNetworkInfoEx(slaveIDs, (byte)slaveCount, ref stCommStatisticsEx) != 0)
                {
                    toolModel.StCommstatisticsEx = stCommStatisticsEx;
                    return false;
                }

                if (stCommStatisticsEx2 != null && mMcNetwork.GetNetworkInfoEx(slaveIDs2, (byte)(toolModel.ConfigurationSlaveNumber - slaveCount), ref stCommStatisticsEx2) != 0)
                {
                    toolModel.StCommstatisticsEx2 = stCommStatisticsEx2;
                    return false;
                }
            }
            catch (MMCException ex)
            {
                // An exception from either request is recorded as the error ID of the first result
                // and stored in StCommstatisticsEx.
                stCommStatisticsEx.usErrorID = (short)ex.MMCError;
                toolModel.StCommstatisticsEx = stCommStatisticsEx;
                return false;
            }

            toolModel.StCommstatisticsEx = stCommStatisticsEx;
            toolModel.StCommstatisticsEx2 = stCommStatisticsEx2;

            // Above CAN_ID_MAX + 1 slaves, IDs CAN_ID_MAX through ConfigurationSlaveNumber - 1 are
            // read into the same second result object, which then replaces StCommstatisticsEx2. A
            // failure here leaves the first result already stored.
            if (toolModel.ConfigurationSlaveNumber > MMCNetwork.CAN_ID_MAX + 1)
            {
                int count = toolModel.ConfigurationSlaveNumber - MMCNetwork.CAN_ID_MAX;
                slaveIDs = new ushort[count];

                for (ushort i = 0; i < count; i++)
                {
                    slaveIDs[i] = (ushort)(MMCNetwork.CAN_ID_MAX + i);
                }

                try
                {
                    if (mMcNetwork.GetNetworkInfoEx(slaveIDs, (byte)count, ref stCommStatisticsEx2) != 0)
                    {
                        toolModel.StCommstatisticsEx2 = stCommStatisticsEx2;
                        return false;
                    }
                }
                catch (MMCException ex)
                {
                    stCommStatisticsEx2.usErrorID = (short)ex.MMCError;
                    toolModel.StCommstatisticsEx2 = stCommStatisticsEx2;
                    EtherCATStatisticsAction.Log.Error(Resource.Diagnostic_Tool + " :  MMCException - ", ex);
                    return false;
                }

                toolModel.StCommstatisticsEx2 = stCommStatisticsEx2;
            }

            return true;
        }
    }
}
