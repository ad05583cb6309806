/*
 * Exception carrying a CAN failure's severity, operation type and frame, with ErrorCode 0 and an
 * empty Description; their setters are protected.
 */
using System;

namespace DraleLix.Drive.EASComponents.DriveCAN
{
    public class CANException : Exception
    {
        public EXCEPTION_LEVEL Level { get; protected set; }
        public CAN_OP_TYPE Type { get; protected set; }
        public CANFrame CanObj { get; protected set; }
        public int ErrorCode { get; protected set; }
        public string Description { get; protected set; }

        public CANException(EXCEPTION_LEVEL level, CAN_OP_TYPE type, CANFrame obj)
        {
            Level = level;
            Type = type;
            ErrorCode = 0;
            Description = string.Empty;

            // A null frame leaves CanObj null; otherwise a new frame is built from its COB-ID and
            // data.
            if (obj != null)
            {
                CanObj = new CANFrame(obj.CobID, obj.FrameData);
            }
            else CanObj = null;

        }
    }
}
