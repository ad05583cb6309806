/*
 * Defines the settable status of one network device. It covers the name, the PLC and motion
 * states, the actual position, velocity and current with their commands and targets, the drive
 * control and status words, the operating mode, the I/O values, the bus voltage and the serial
 * number.
 */
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.MaestroStatusViewer.Model 
{
    /// <summary>
    /// Device status
    /// </summary>
    public interface IDeviceStatus
    {
        string DeviceName { get; set; }

        uint PlcStatus { get; set; }

        string MotionStatus { get; set; }

        bool MotorStatus { get; set; }

        double ActualPosition { get; set; }

        double ActualVelocity { get; set; }

        float ActiveCurrent { get; set; }

        int Temperature { get; set; }

        double PositionCommand { get; set; }

        double TargetPosition { get; set; }

        double VelocityCommand { get; set; }

        double TargetVelocity { get; set; }

        double TargetTorque { get; set; }

        double AcDc { get; set; }

        uint ControlWord { get; set; }

        uint StatusWord { get; set; }

        OPM402 OpMode { get; set; }

        uint DigitalInputs { get; set; }

        uint DigitalOutputs { get; set; }

        float AnalogInput { get; set; }

        double DCBusVoltage { get; set; }

        uint DeviceSerialNumber { get; set; }

        /// <summary>
        /// DeviceStatusCollection.DisplayedCount counts the items whose flag is true.
        /// </summary>
        bool IsDisplayed { get; set; }

    }
}
