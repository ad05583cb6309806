/*
 * Reports a stop on a limit as an event with function ID 16 and no byte payload, holding the axis
 * and two 32-bit registers.
 */
using System;
using SyreLio.Communication.Base;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    public class GMASComStopOnLimitEventData : GMASComBaseEventData
    {
        public ushort AxisRef { get; set; }
        public UInt32 StatusRegister { get; set; }
        public UInt32 McsLimitRegister { get; set; }

        /// <summary>
        /// Both registers are stored exactly as given, with no masking or byte-order change.
        /// </summary>
        public GMASComStopOnLimitEventData(ICommunication com, ushort axisRef, UInt32 statusRegister, UInt32 mcsLimitRegister)
            : base(com, 16 /* not defined in MMC documentation as of now (07/2015), but 16 is documented with indication event */, null)
        {
            AxisRef = axisRef;
            StatusRegister = statusRegister;
            McsLimitRegister = mcsLimitRegister;
        }

        public override string ToString()
        {
            // Registers print as plain decimal numbers, not hex.
            return string.Format("GMASComStopOnLimitEventData for axis {0} : StatusRegister {1}, McsLimitRegister {2}", AxisRef, StatusRegister, McsLimitRegister);
        }
    }
}
