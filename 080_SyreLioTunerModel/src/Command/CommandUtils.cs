using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Threading;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.Drive.EASComponents.Recording;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.ErrorProcessing;
using SignalKey = SyreLio.Recorder.Model.Setup.SignalKey;
using SignalSetup = SyreLio.Recorder.Model.Setup.SignalSetup;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.A;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// What the tuner's experiment commands share: sending drive commands, recording signals on the
    /// drive while the axis is excited, and reading a frequency response out of the recorded data.
    /// </summary>
    public static class CommandUtils
    {
        /// <summary>
        /// Places of the signals the experiments record in the drive recorder's signal table.
        /// </summary>
        public const int PositionSignal = 1;
        public const int VelocitySignal = 4;
        public const int CurrentCommandSignal = 6;
        public const int ActiveCurrentSignal = 7;
        public const int FieldAngleSignal = 9;
        public const int HallsSignal = 10;
        public const int SinSignal = 11;
        public const int CosSignal = 12;

        /// <summary>
        /// Longest wait for a recording to end, in milliseconds.
        /// </summary>
        public const int RecordingTimeout = 30000;

        /// <summary>
        /// Sends one command to the drive; a refused command is shown to the user and gives false.
        /// </summary>
        public static bool SendCommand(SingleAxisTargetModel target, string command)
        {
            string response;
            DeviceErrorMessage deviceError;
            if (target == null)
                return false;
            if (!target.SendCommandCheckErr(command, out response, out deviceError))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(deviceError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends a list of commands and stops at the first refused one.
        /// </summary>
        public static bool SendCommands(SingleAxisTargetModel target, params string[] commands)
        {
            return commands.All(command => SendCommand(target, command));
        }

        /// <summary>
        /// True when a user program runs on the drive; the user is told that it must be stopped
        /// first.
        /// </summary>
        public static bool CheckUserProgramRunning(SingleAxisTargetModel target)
        {
            if (target.CurrentStatus.ProgramStatus == SyreLio.Core.Programs.ProgramStatus.Running)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "ExperimentWhileProgramRunning", target.Name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// False when the drive holds a recording in progress (waiting, or ended and not yet
        /// read); the user is told that procName can't run meanwhile.
        /// </summary>
        public static bool CheckRecordingInProgress(SingleAxisTargetModel target, string procName)
        {
            if (target.IsInRecordingMode ||
                target.CurrentStatus.RecordingState == SyreLio.Target.Model.RrFlag.RWait ||
                target.CurrentStatus.RecordingState == SyreLio.Target.Model.RrFlag.REnd)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "ExperimentWhileRecording", procName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Switches the motor on (1) or off (0).
        /// </summary>
        public static bool SendMotorCommand(int motorOn, SingleAxisTargetModel target)
        {
            return SendCommand(target, "MO=" + motorOn);
        }

        /// <summary>
        /// Switches the motor on (1) or off (0); a refusal goes to progress when one is given, else
        /// to the user. Switching off is checked by reading MO back unless verification says not.
        /// </summary>
        public static bool SendMotorCommand(int motorOn, SingleAxisTargetModel target, IProgressAccessor progress, MotorSafetyVerification verification)
        {
            if (!SendCommand(target, "MO=" + motorOn, progress))
                return false;
            if (motorOn != (int)MotorCommand.MotorOff || verification == MotorSafetyVerification.DoNotVerifyMotorOff)
                return true;

            string response;
            DeviceErrorMessage deviceError;
            return target.SendCommandCheckErr("MO", out response, out deviceError) && response.Trim() == "0";
        }

        /// <summary>
        /// Sets the drive's unit mode of operation (ZI[16], as the tools read it).
        /// </summary>
        public static bool UnitModeOfOperation(OperationModeEnum mode, SingleAxisTargetModel target, IProgressAccessor progress)
        {
            return SendCommand(target, "ZI[16]=" + (int)mode, progress);
        }

        private static bool SendCommand(SingleAxisTargetModel target, string command, IProgressAccessor progress)
        {
            if (progress == null)
                return SendCommand(target, command);

            string response;
            DeviceErrorMessage deviceError;
            if (target == null)
                return false;
            if (!target.SendCommandCheckErr(command, out response, out deviceError))
            {
                progress.SetError(command + ": " + (deviceError != null ? deviceError.ErrorMessage : string.Empty));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds the signal that key names in the recorder's signal list to chart chartIndex of the
        /// recording setup, drawn in color, and a place for its samples to the recording data; the
        /// upload fills the data in the order the signals were added. False when the recorder does
        /// not know the signal.
        /// </summary>
        public static bool AddSignal(SignalKey key, SyreLio.Recorder.Model.Setup.RecordingSetup setup, SyreLio.Recorder.Model.RecordingData data,
            Dictionary<SignalKey, SignalSetup> signalSetups, Color color, int chartIndex)
        {
            SignalSetup known;
            if (signalSetups == null || !signalSetups.TryGetValue(key, out known))
                return false;

            SignalSetup signal = new SignalSetup
            {
                Target = setup.Target,
                AxisOrSocketIndex = known.AxisOrSocketIndex,
                MetaData = known.MetaData,
                Name = known.Name,
                LineColor = color
            };
            setup.AddSignalSetup(chartIndex, signal);
            data.SignalDataList.Add(new SyreLio.Recorder.Model.SignalData(known.MetaData) { Name = known.Name });
            return true;
        }

        /// <summary>
        /// Jogs the axis at the given speed (its sign is the direction) until StopMotion.
        /// </summary>
        public static bool Jog(SingleAxisTargetModel target, double velocity)
        {
            return SendCommands(target, "JV=" + (int)Math.Round(velocity), "BG");
        }

        public static bool StopMotion(SingleAxisTargetModel target)
        {
            return SendCommand(target, "ST");
        }

        /// <summary>
        /// Moves the axis by displacement counts (its sign is the direction), recording the given
        /// signals on the way; see RecordSignals.
        /// </summary>
        public static bool RecordMove(SingleAxisTargetModel target, int[] signals, int length, int displacement, out double[][] data)
        {
            return RecordSignals(target, signals, length, 1, () => SendCommands(target, "PR=" + displacement, "BG"), out data);
        }

        /// <summary>
        /// Records the given signals on the drive: every gap drive cycles, length samples each. The
        /// excitation runs once the recorder has started; data holds one array per signal, in the
        /// order asked for. False when the drive refuses, the recording does not end in time or
        /// gives no data.
        /// </summary>
        public static bool RecordSignals(SingleAxisTargetModel target, int[] signals, int length, int gap, Func<bool> excitation, out double[][] data)
        {
            data = null;
            if (target == null || !target.Connected)
                return false;

            RecordingSetup setup = new RecordingSetup { TimeResolution = Math.Max(gap, 1), RecordingLength = length };
            foreach (int signal in signals)
            {
                setup.SignalData.Add(new RecorderSignalSetup { SignalMetaData = new SignalMetaData(signal, 4, 1, signal.ToString()) });
            }

            try
            {
                if (!target.ConfigureRecording(setup) || !target.StartRecording())
                    return false;
                if (excitation != null && !excitation())
                {
                    target.StopRecorder();
                    return false;
                }

                Stopwatch watch = Stopwatch.StartNew();
                while (target.GetRecordingStatus() != RecordingStatus.REnd)
                {
                    if (watch.ElapsedMilliseconds > RecordingTimeout)
                    {
                        target.StopRecorder();
                        return false;
                    }
                    Thread.Sleep(20);
                }

                RecordingData recorded = target.UploadRecordingData();
                if (recorded == null || recorded.Data.Count < signals.Length)
                    return false;
                data = Enumerable.Range(0, signals.Length).Select(i => recorded.Data.ContainsKey(i) ? recorded.Data[i] : null).ToArray();
                return data.All(d => d != null && d.Length > 0);
            }
            catch (RecorderAPIException err)
            {
                ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(err.Command, err.ErrorMessage);
                return false;
            }
        }

        /// <summary>
        /// Complex amplitude of a sampled signal at one frequency (Hz); sampleTime in seconds.
        /// </summary>
        public static Complex Amplitude(double[] signal, double frequency, double sampleTime)
        {
            double w = 2 * Math.PI * frequency * sampleTime;
            double mean = signal.Average();
            Complex sum = Complex.Zero;
            for (int k = 0; k < signal.Length; k++)
            {
                sum += (signal[k] - mean) * Complex.FromPolarCoordinates(1, -w * k);
            }
            return 2 * sum / signal.Length;
        }

        /// <summary>
        /// The response of output to input at one frequency, magnitude in dB and phase in degrees;
        /// NaN when the input holds nothing at that frequency.
        /// </summary>
        public static FrequencyResponse Response(double[] input, double[] output, double frequency, double sampleTime)
        {
            Complex u = Amplitude(input, frequency, sampleTime);
            Complex y = Amplitude(output, frequency, sampleTime);
            Complex h = u.Magnitude > 1e-12 ? y / u : new Complex(double.NaN, double.NaN);
            return ToResponse(h);
        }

        public static FrequencyResponse ToResponse(Complex h)
        {
            return new FrequencyResponse { Magnitude = 20 * Math.Log10(h.Magnitude), Phase = h.Phase * 180 / Math.PI };
        }

        public static Complex ToComplex(FrequencyResponse response)
        {
            return Complex.FromPolarCoordinates(Math.Pow(10, response.Magnitude / 20), response.Phase * Math.PI / 180);
        }

        /// <summary>
        /// count frequencies spread evenly on a log scale from min to max (Hz).
        /// </summary>
        public static double[] LogFrequencies(double min, double max, int count)
        {
            min = Math.Max(min, 1e-3);
            max = Math.Max(max, min);
            count = Math.Max(count, 2);
            return Enumerable.Range(0, count).Select(i => min * Math.Pow(max / min, i / (double)(count - 1))).ToArray();
        }
    }
}
