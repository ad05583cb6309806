/*
 * Fills RecordingSetup.LengthBuffer with the buffer lengths offered for a recording, chosen by
 * target family. Drive targets get evenly stepped fractions of the controller's vector capacity,
 * and GMAS/PMAS targets get a fixed scale trimmed to what fits. Execute dispatches on
 * Target.TargetType, and every other type leaves LengthBuffer untouched. Both paths divide
 * capacity by a per-signal weight, so more or wider signals yield shorter buffers, and both write
 * the list in descending order for AdjustRecorderAvailableDurationsAction to turn into durations.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Drive.EASComponents;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using System;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Set available duration for recorded data.
    /// </summary>
    public class AdjustRecorderBufferLengthAction : IActionBaseExt<RecordingSetup>
    {
        // log
        private static readonly ILog log = LogManager.GetLogger(typeof(AdjustRecorderBufferLengthAction));

        /// <summary>
        /// Candidate lengths for GMAS targets, largest first; InitBufferLengthGmas keeps the tail
        /// that fits the current capacity.
        /// </summary>
        public double[] ScaleLengthBufferGmas = { 1000000, 500001, 200001, 100001, 50001, 20001, 10001, 5001, 2001, 1001, 501, 201, 101, 51, 21 };

        private const int MaxVectorSize = 4095;             // Max capacity of MC
        private const int NgVectorSize = 16384;             // Max capacity of MC
        private const int TitanVectorSize = 1048575;        // Max capacity of MC

        /// <summary>
        /// Total GMAS vector capacity that the weight from GetCurrentCapacityGmas divides among the
        /// recorded signals.
        /// </summary>
        private const int MaxVectorSizeGmas = 1000000;      // Max capacity of MC

        public void Execute(RecordingSetup recordingSetup)
        {
            switch (recordingSetup.Target.TargetType)
            {
                case TargetType.Unknown:
                    break;
                case TargetType.DriveSimpleIQ:
                case TargetType.DriveNG:
                case TargetType.DrivePlatinum:
                case TargetType.DriveNGGMASHost:
                case TargetType.DriveSimpleIQGMASHost:
                    InitBufferLengthDrive(recordingSetup);
                    break;
                case TargetType.GMAS:
                case TargetType.GMASCAN:
                case TargetType.PMAS:
                case TargetType.PMASCAN:
                    InitBufferLengthGmas(recordingSetup);
                    break;
                case TargetType.VirtualDemoSystem:
                    break;
                case TargetType.MaxelGmas:
                    break;
                case TargetType.MpMotionViriualAxisGmas:
                    break;
                case TargetType.VirtualGmas:
                    break;
                case TargetType.Adapter:
                    break;
                case TargetType.VirtualAdapter:
                    break;
            }
        }

        public void Execute()
        {
        }

        // Adjust recording buffer length for GMAS
        public void InitBufferLengthGmas(RecordingSetup recordingSetup)
        {
            // maxBufflen comes from integer division; e.g. a weight of 3 gives 1000000 / 3 =
            // 333333.
            int k = GetCurrentCapacityGmas(recordingSetup);
            int maxBufflen = MaxVectorSizeGmas / k;

            // Finds the first, largest scale entry not above maxBufflen; with 333333 that is index
            // 2, value 200001.
            int startIndex = 0;
            for (; startIndex <= (ScaleLengthBufferGmas.Length - 1); startIndex++)
            {
                if (ScaleLengthBufferGmas[startIndex] <= maxBufflen)
                {
                    break;
                }
            }
            int Length = (ScaleLengthBufferGmas.Length) - startIndex;
            // When maxBufflen is not itself a scale entry it is put in front as an extra, largest
            // option: with 333333, Length becomes 15 - 2 + 1 = 14 and LengthBuffer is 333333,
            // 200001, 100001, ..., 21.
            if (ScaleLengthBufferGmas[startIndex] != maxBufflen)
            {
                Length++;
                recordingSetup.LengthBuffer = new int[Length];
                for (int i = ScaleLengthBufferGmas.Length - 1; i >= startIndex; i--)
                {
                    recordingSetup.LengthBuffer[i - startIndex + 1] = (int)ScaleLengthBufferGmas[i];
                }
                recordingSetup.LengthBuffer[0] = maxBufflen;
            }
            else
            {
                // Exact match, e.g. a weight of 1 gives 1000000 at index 0, so the scale is copied
                // as is with all 15 entries.
                recordingSetup.LengthBuffer = new int[Length];
                for (int i = ScaleLengthBufferGmas.Length - 1; i >= startIndex; i--)
                {
                    recordingSetup.LengthBuffer[i - startIndex] = (int)ScaleLengthBufferGmas[i];
                }

            }
        }

        /// <summary>
        /// Sums a weight per configured signal: data types 7, 8 and 10 count 2 and any other PIData
        /// counts 1, while a signal without PIData counts 2 when its MetaData SignalType is 1 and 1
        /// otherwise.
        /// </summary>
        public int GetCurrentCapacityGmas(RecordingSetup recordingSetup)
        {
            int Size = 0;
            if (recordingSetup.SignalData != null)
            {
                foreach (int i in recordingSetup.SignalData.Keys)
                {
                    foreach (SignalSetup signalsettings in recordingSetup.SignalData[i])
                    {
                        if (signalsettings.PIData != null)
                        {
                            // Assumes every non-null PIData is a VariableGallerexPI; any other
                            // type throws here.
                            int dataType = Convert.ToInt16(((VariableGallerexPI)signalsettings.PIData).DataType);
                            if (dataType == 7 || dataType == 8 || dataType == 10)
                            {
                                Size += 2;
                            }
                            else
                            {
                                Size++;
                            }
                        }
                        else
                        {
                            if (signalsettings.MetaData != null && signalsettings.MetaData.SignalType == 1)
                            {
                                Size = Size + 2;
                            }
                            else
                                Size++;
                        }
                    }
                }
            }

            // Never returns less than 1, so the division in InitBufferLengthGmas is defined even
            // with no signals.
            return (Size <= 0) ? 1 : Size;
        }

        // Adjust recording buffer length for drive
        private void InitBufferLengthDrive(RecordingSetup recordingSetup)
        {
            int maxVector;
            bool isTitan = false;
            switch (recordingSetup.Target.TargetType)
            {
                case TargetType.DriveSimpleIQ:
                case TargetType.DriveSimpleIQGMASHost:
                    maxVector = MaxVectorSize;
                    break;
                case TargetType.DriveNG:
                case TargetType.DrivePlatinum:
                case TargetType.DriveNGGMASHost:
                    // Only a SingleAxisTargetModel carries ProductInfo and a connection; any other
                    // target model falls back to the NG capacity.
                    var sat = recordingSetup.Target as SingleAxisTargetModel;

                    if (sat == null)
                    {
                        maxVector = NgVectorSize;
                    }
                    else if (sat.ProductInfo != null && sat.ProductInfo.HardwareType == DriveHardwareType.Titan)
                    {
                        isTitan = true;
                        if (sat.Connected)
                        {
                            log.Debug("Identified connected Platinum drive, calling RA[2] to get buffer size");
                            string errCode, response;
                            // A connected Titan drive is asked for its actual buffer size; on
                            // command failure or a non-integer reply maxVector falls back to
                            // TitanVectorSize, so it is always assigned before the loop below.
                            bool ret = sat.SendCommandCheckErr("RA[2]", out response, out errCode, 500);

                            if (!ret)
                            {
                                log.Warn($"RA[2] command failure for Platinum: {errCode}");
                                maxVector = TitanVectorSize;
                            }
                            else if (!int.TryParse(response, out maxVector))
                            {
                                maxVector = TitanVectorSize;
                                log.Warn($"RA[2] response for Platinum was not an int: {response}");
                            }
                            else
                            {
                                log.Debug($"Set maxVector to RA[2] response: {response}");
                            }
                        }
                        else
                        {
                            log.Debug("Identified disconnected Platinum drive, setting buffer size to 1M");
                            maxVector = TitanVectorSize; // DriveNFT2 does not support RA, even if it is disconnected. We assume based on title support
                        }
                    }
                    else
                    {
                        maxVector = NgVectorSize; // No need to test this value, even when disconnected, NgDrive returns 16384
                    }
                    break;
                default:
                    // Target types not listed above leave LengthBuffer unchanged.
                    return;
            }


            int signalCount = recordingSetup.GetSignalCount();
            // A zero count is raised to 1 so the division below stays defined.
            if (signalCount == 0)
            {
                signalCount = 1;
            }

            // For Titan the divisor becomes the summed sample size of the signals rather than
            // their count: each signal adds its MetaData.SignalSize, or 4 when that is missing or
            // not positive, so sizes 4 and 2 give 6.
            if (isTitan)
            {
                // For Titan drives, if available trace signals data is larger then what is supported on RA2 response, smaller buffers are useless, we allocate the complete range
                var signalList = recordingSetup.GetSignalList();
                if (signalList == null || signalList.Count == 0)
                {
                    signalCount = 4; // Without signals we can record a WS equivalent to WSG.
                }
                else
                {
                    signalCount = 0;
                    foreach (SignalSetup signalSetup in signalList)
                    {
                        int sampleSize = 4;
                        if (signalSetup.MetaData != null && signalSetup.MetaData.SignalSize > 0)
                        {
                            sampleSize = signalSetup.MetaData.SignalSize;
                        }

                        signalCount += sampleSize;
                    }
                }
            }

            // Each entry is maxVector / signalCount, using integer division, scaled by (powNum -
            // pow) / powNum and truncated; e.g. SimpleIQ with 3 signals gives 4095 / 3 = 1365,
            // then entries 1365, 1228, ..., 136, while Titan with divisor 6 gives 174762 first and
            // 11650 last.
            int powNum = isTitan ? 15 : 10;
            recordingSetup.LengthBuffer = new int[powNum];


            for (int pow = 0; pow < powNum; pow++)
            {
                recordingSetup.LengthBuffer[pow] = (int)(maxVector / signalCount * (((float)(powNum - pow)) / (float)powNum));
            }
        }
    }
}
