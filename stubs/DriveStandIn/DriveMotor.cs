// Stand-in for a servo drive (a device, which is not rebuilt): its motor's current loop and the
// feedback that the tuner's current loop, sensor calibration and commutation pages read, computed
// from what the drive was told. The current command is what "TC" asks for on top of the current
// that holds the motor's speed; the torque command turns nothing (the stand-in's motor moves only
// as its motion commands tell it). The active current ("IQ", recorder signal 7) follows the current
// command as the drive's current loop makes the motor's windings follow it: a first-order lag of
// 0.5 ms. The motor turns one electrical cycle every 512 counts: the field angle (signal 9) counts
// 0 to 511 of it, each of the three digital halls (signal 10: bit 0 A, 1 B, 2 C) is on for half a
// cycle, a third of a cycle after the one before, and the sin/cos encoder (signals 11 and 12) gives
// one period a cycle, as raw readings of a 12-bit converter: 2047 (mid-scale) plus 1500 times the
// sine or cosine of the electrical angle. The currents are recorded as floating-point samples.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DriveStandIn
{
    public sealed partial class Drive
    {
        private const int CurrentCommandSignal = 6, ActiveCurrentSignal = 7, FieldAngleSignal = 9, HallsSignal = 10, SinSignal = 11, CosSignal = 12;
        private const double WindingTimeConstant = 0.5e-3;
        private const int CountsPerCycle = 512;
        private const double EncoderMidScale = 2047, EncoderAmplitude = 1500;

        /// <summary>
        /// The commands of these pages that the list of known commands does not hold: the active
        /// current the commutation page reads, and SC, whose element 8 its hold keeps.
        /// </summary>
        private static readonly HashSet<string> MotorCommands = new HashSet<string> { "IQ", "SC" };

        /// <summary>Each "TC" written, with the time it was written at.</summary>
        private readonly List<KeyValuePair<double, double>> _torqueCommands = new List<KeyValuePair<double, double>>();

        private void TorqueCommand(double now, double value)
        {
            _torqueCommands.Add(new KeyValuePair<double, double>(now, value));
            if (_torqueCommands.Count > 1000)
                _torqueCommands.RemoveAt(0);
        }

        /// <summary>The last torque command written by t, plus 1 for every 1000 counts/s of speed.</summary>
        private double CurrentCommand(double t)
        {
            double torque = 0;
            foreach (var command in _torqueCommands.Where(c => c.Key <= t))
                torque = command.Value;
            return torque + Velocity(t) / 1000;
        }

        /// <summary>
        /// The current command through the lag of the current loop: each step the command took (at a
        /// torque command, a start, a stop or the end of a move) is followed exponentially; steps
        /// more than twenty time constants back are followed in full.
        /// </summary>
        private double ActiveCurrent(double t)
        {
            const double Instant = 1e-9;
            var times = _torqueCommands.Select(c => c.Key).Concat(_path.Select(s => s.T0))
                .Concat(_path.Where(s => s.Target.HasValue && s.V != 0).Select(s => s.T0 + (s.Target.Value - s.P0) / s.V));
            double current = CurrentCommand(t);
            foreach (double step in times.Where(s => s <= t && t - s < 20 * WindingTimeConstant).Distinct())
                current -= (CurrentCommand(step + Instant) - CurrentCommand(step - Instant)) * Math.Exp(-(t - step) / WindingTimeConstant);
            return current;
        }

        /// <summary>The electrical angle at t, 0 to 511 counts of the cycle.</summary>
        private double FieldAngle(double t)
        {
            double position = Math.Floor(Position(t));
            return (position % CountsPerCycle + CountsPerCycle) % CountsPerCycle;
        }

        private int Halls(double t)
        {
            double angle = FieldAngle(t);
            int halls = 0;
            for (int hall = 0; hall < 3; hall++)
            {
                if ((angle - hall * CountsPerCycle / 3.0 + CountsPerCycle) % CountsPerCycle < CountsPerCycle / 2.0)
                    halls |= 1 << hall;
            }
            return halls;
        }

        /// <summary>What the recorder takes of the signals this file computes; false for the others.</summary>
        private bool MotorSample(int signal, double t, out double sample)
        {
            double angle = 2 * Math.PI * Position(t) / CountsPerCycle;
            switch (signal)
            {
                case CurrentCommandSignal:
                    sample = CurrentCommand(t);
                    return true;
                case ActiveCurrentSignal:
                    sample = ActiveCurrent(t);
                    return true;
                case FieldAngleSignal:
                    sample = FieldAngle(t);
                    return true;
                case HallsSignal:
                    sample = Halls(t);
                    return true;
                case SinSignal:
                    sample = EncoderMidScale + EncoderAmplitude * Math.Sin(angle);
                    return true;
                case CosSignal:
                    sample = EncoderMidScale + EncoderAmplitude * Math.Cos(angle);
                    return true;
            }
            sample = 0;
            return false;
        }

        /// <summary>
        /// The recording header's data type of a signal: 1 (a float in each 8 hex digits) for the
        /// currents, 0 (a whole number) for the others.
        /// </summary>
        private static int SampleType(int signal)
        {
            return signal == CurrentCommandSignal || signal == ActiveCurrentSignal ? 1 : 0;
        }

        /// <summary>One sample as 8 hex digits, of the type SampleType gives the signal.</summary>
        private static string SampleText(int signal, double sample)
        {
            int bits = SampleType(signal) == 1 ? BitConverter.ToInt32(BitConverter.GetBytes((float)sample), 0) : (int)Math.Round(sample);
            return bits.ToString("X8", CultureInfo.InvariantCulture);
        }
    }
}
