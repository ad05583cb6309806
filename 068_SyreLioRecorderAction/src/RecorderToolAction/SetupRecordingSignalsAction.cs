/*
 * Rebuilds the tool model's recording signal list from the selected target's recording setup. For
 * each signal setup, a new SignalData is built from its PI data, or else its metadata. When a
 * matching signal is already listed, the setup instead takes over that signal's metadata. Charts
 * keyed by a non-negative target id are reset to a time-scaled, non-frequency X axis. Each X-axis
 * socket signal whose index has signals or analysis setups is then added if no matching signal
 * exists yet.
 */
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Collections;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using System.Linq;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SetupRecordingSignalsAction : IActionBaseExt<RecorderToolModel>
    {
        public void Execute(RecorderToolModel toolModel)
        {
            // Starts from a new RecordingData, so matching only sees signals added during this
            // call.
            toolModel.DispData.RecordingData = new RecordingData();

            var signalsUtils = new SignalsUtils();

            foreach (var targetId in toolModel.RecordingSetups[toolModel.SelectedTarget].SignalData.Keys)
            {
                foreach (var signalSetup in toolModel.RecordingSetups[toolModel.SelectedTarget].SignalData[targetId])
                {
                    var existSignal = this.GetExistSignal(toolModel.DispData.RecordingData.SignalDataList, signalSetup);
                    // Setups whose metadata has NameUser "Developer" are added even when a match
                    // exists, so such signals can be listed more than once.
                    if ((signalSetup.MetaData != null && signalSetup.MetaData.NameUser == "Developer") || existSignal == null)
                    {
                        var signalData = (signalSetup.PIData != null)
                             ? new SignalData(signalSetup.PIData)
                             : new SignalData(signalSetup.MetaData);

                        signalData.AxisRef = signalsUtils.GetActualTargetAxisRef(signalSetup);
                        signalData.Name = signalSetup.Name;
                        signalData.DeveloperID = signalSetup.DeveloperID;
                        toolModel.DispData.RecordingData.SignalDataList.Add(signalData);
                    }
                    else
                    {
                        // The setup now shares the metadata object of the signal already in the
                        // list.
                        signalSetup.MetaData = existSignal.SignalMetaData;
                    }
                }


                // If body is default chart, set "freq chart" observer parameter to false
                if (targetId > -1) // -1 is body
                {
                    // Runs once per target id, after that id's signals are processed; the chart
                    // with the same key gets a time scale and loses its frequency-chart flag.
                    toolModel.DispData.ChartDataList[targetId].ChartPersistent.XAxisScale = DraleLix.Common.EASComponents.Recording.ScaleTypeGallerex.TimeScale;
                    toolModel.DispData.ChartDataList[targetId].ChartPersistent.IsFrequencyChart = false;
                }
            }

            // add all sockets to to signal Data list
            {

                if (toolModel.RecordingSetups[toolModel.SelectedTarget].XAxisSignals != null)
                    foreach (var socketIndex in toolModel.RecordingSetups[toolModel.SelectedTarget].XAxisSignals.Keys)
                    {
                        // An index with neither signals nor analysis setups is skipped, so its
                        // X-axis signal is not added.
                        if (!toolModel.RecordingSetups[toolModel.SelectedTarget].SignalData.ContainsKey(socketIndex) &&
                            !toolModel.RecordingSetups[toolModel.SelectedTarget].AnalysisSetupModels.ContainsKey(socketIndex))
                            continue;

                        // X-axis entries of other types are ignored.
                        if (toolModel.RecordingSetups[toolModel.SelectedTarget].XAxisSignals[socketIndex] is SignalSetup)
                        {
                            var socketSignalSetup = toolModel.RecordingSetups[toolModel.SelectedTarget].XAxisSignals[socketIndex] as SignalSetup;

                            // A match needs the same axis reference plus either PI data with equal
                            // InOutType and VarOffset, or metadata with equal SignalIndex and
                            // equal DeveloperID. Unlike GetExistSignal, the metadata match here
                            // also compares DeveloperID.
                            var tempSocketData =
                             toolModel.DispData.RecordingData.SignalDataList.FirstOrDefault(s => (s.AxisRef == signalsUtils.GetActualTargetAxisRef(socketSignalSetup)) &&
                                                ((s.PIData != null && socketSignalSetup.PIData != null && ((VariableGallerexPI)s.PIData).InOutType == ((VariableGallerexPI)socketSignalSetup.PIData).InOutType && ((VariableGallerexPI)s.PIData).VarOffset == ((VariableGallerexPI)socketSignalSetup.PIData).VarOffset)
                                                 || (s.SignalMetaData != null && socketSignalSetup.MetaData != null &&
                                                    s.SignalMetaData.SignalIndex == socketSignalSetup.MetaData.SignalIndex &&
                                                    s.DeveloperID == socketSignalSetup.DeveloperID)
                                                ));

                            if (tempSocketData == null)
                            {
                                tempSocketData = (socketSignalSetup.PIData != null)
                                     ? new SignalData(socketSignalSetup.PIData)
                                     : new SignalData(socketSignalSetup.MetaData);

                                // A socket signal added here gets an axis reference and a
                                // developer id but no Name.
                                tempSocketData.AxisRef = signalsUtils.GetActualTargetAxisRef(socketSignalSetup);
                                tempSocketData.DeveloperID = socketSignalSetup.DeveloperID;
                                toolModel.DispData.RecordingData.SignalDataList.Add(tempSocketData);
                            }
                        }
                    }

            }
        }

        /// <summary>
        /// Returns the first listed signal on the same actual axis reference that matches by PI
        /// data or by metadata, or null if none does. Both PI data objects are cast to
        /// VariableGallerexPI, so any other type makes the cast throw.
        /// </summary>
        private SignalData GetExistSignal(SerializableList<SignalData> signalDataList, SignalSetup signalSetup)
        {
            return signalDataList.FirstOrDefault(s =>
            {
                if (s.AxisRef == new SignalsUtils().GetActualTargetAxisRef(signalSetup))
                {
                    if (s.PIData != null && signalSetup.PIData != null && ((VariableGallerexPI)s.PIData).InOutType == ((VariableGallerexPI)signalSetup.PIData).InOutType
                       && ((VariableGallerexPI)s.PIData).VarOffset == ((VariableGallerexPI)signalSetup.PIData).VarOffset)
                        return true;
                    if (s.SignalMetaData != null && signalSetup.MetaData != null &&
                        s.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex)
                    {
                        // For a setup with an axis or socket index, a metadata match also requires
                        // the signal's AxisRef to equal that index.
                        if (signalSetup.AxisOrSocketIndex != null)  // If signal belongs to axis
                        {
                            return (s.AxisRef == signalSetup.AxisOrSocketIndex && signalSetup.AxisOrSocketIndex != null);
                        }
                        return true;

                    }
                    return false;
                }
                return false;
            });
        }

        /// <summary>
        /// Does nothing; the work is in the overload that takes the model.
        /// </summary>
        public void Execute()
        {
        }
    }
}
