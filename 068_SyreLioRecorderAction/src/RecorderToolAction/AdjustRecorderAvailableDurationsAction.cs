/*
 * Builds the list of recording durations a user can choose from, one per entry of the setup's
 * LengthBuffer, and then has the setup run CheckRecordingLength. Execute does this only when a gap
 * index is selected and LengthBuffer exists, so LengthBuffer has to be filled first, for example
 * by AdjustRecorderBufferLengthAction. The longest duration becomes the default for single-axis
 * targets.
 */
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections.Generic;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Set available duration for recorded data.
    /// </summary>
    public class AdjustRecorderAvailableDurationsAction : IActionBaseExt<RecordingSetup>
    {
        public void Execute(RecordingSetup recordingSetup)
        {
            if (recordingSetup.RecorderGapIndex >= 0 && recordingSetup.LengthBuffer != null)
            {
                InitAvailableRecordingDurations(recordingSetup);
                recordingSetup.CheckRecordingLength();
            }
        }

        public void Execute()
        {
        }

        /// <summary>
        /// Sets available duration list.
        /// </summary>
        public void InitAvailableRecordingDurations(RecordingSetup recordingSetup)
        {
            List<double> list = new List<double>();

            int listSize = recordingSetup.LengthBuffer.Length;
            // Each sample spans the base sampling time times the selected gap factor; e.g.
            // SamplingTime 0.0001 with a gap factor of 2 gives 0.0002 per sample.
            double recorderSamplingTime = recordingSetup.SamplingTime * EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList[recordingSetup.RecorderGapIndex];

            // exact trigger duration defined at terget rec settings
            bool isExatTrigger = recordingSetup.TriggerSetup.TrigMode == TriggerMode.DefinedSamples;

            bool isExactTriggerTarget = recordingSetup.TargetType == TargetType.DriveSimpleIQ ||
                                        recordingSetup.TargetType == TargetType.DriveNG ||
                                        recordingSetup.TargetType == TargetType.DrivePlatinum ||
                                        recordingSetup.TargetType == TargetType.DriveNGGMASHost ||
                                        recordingSetup.TargetType == TargetType.DriveSimpleIQGMASHost;

            for (int i = 0; i < listSize; i++)
            {
                // LengthBuffer holds ints, so the halving is integer division: a length of 101
                // gives 100 samples on the exact path and 50 otherwise, i.e. durations of 0.02 or
                // 0.01 with the 0.0002 step above.
                double multiPrefix = (isExatTrigger || isExactTriggerTarget) ? recordingSetup.LengthBuffer[i] - 1 : ((recordingSetup.LengthBuffer[i]) - 1) / 2;
                list.Add(recorderSamplingTime * multiPrefix);
            }

            recordingSetup.AvailableDurationsList = new BetterObservableCollection<double>(list);

            // Both buffer builders in AdjustRecorderBufferLengthAction fill LengthBuffer largest
            // first, so list[0] is the longest duration.
            if (list.Count > 0 && recordingSetup.Target is SingleAxisTargetModel)
            {
                recordingSetup.RecordingDuration = list[0];
            }
        }
    }
}
