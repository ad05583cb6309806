/*
 * Models one CAN message as a CobID, whose low 7 bits give NodeID and bits 7..10 give
 * FunctionCode, plus an 8-byte FrameData buffer and a separate Length. Every constructor chains to
 * the parameterless one, which allocates the buffer before any identifier or data is set.
 * InitializeFrame sets both on an existing frame.
 */
#region

using System;

#endregion

namespace DraleLix.Drive.EASComponents.DriveCAN
{
    public class CANFrame
    {
        #region Properties
        private ushort _length;

        public ushort Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public ushort NodeID
        {
            get { return (byte)(CobID & 0x000007F); }
        }

        public CANFunctionCode FunctionCode
        {
            get { return (CANFunctionCode) (CobID & 0x0000780); }
        }

        public ushort CobID { get; set; }

        public byte[] FrameData { get; protected set; }

        #endregion
        #region Constructor

        public CANFrame(CANFunctionCode functionCode, ushort nodeID, byte[] data)
            : this(functionCode, nodeID)
        {
            SetData(data);
        }

        public CANFrame(ushort cobID, byte[] data)
            : this(cobID)
        {
            SetData(data);
        }

        public CANFrame(CANFunctionCode functionCode, ushort nodeID)
            : this()
        {
            SetCobID(functionCode, nodeID);
        }

        public CANFrame(ushort cobID)
            : this()
        {
            CobID = cobID;
        }

        public CANFrame()
        {
            FrameData = new byte[8];
        }
        #endregion

        public void InitializeFrame(CANFunctionCode functionCode, ushort nodeID, byte[] data, ushort lenght)
        {
            SetCobID(functionCode, nodeID);
            SetData(data, lenght);

        }

        /// <summary>
        /// Adds without masking: code 384 with node 5 gives 389, which reads back as NodeID 5 and
        /// FunctionCode 384. A node ID above 127 would reach the function-code bits.
        /// </summary>
        public ushort SetCobID(CANFunctionCode functionCode, ushort nodeID)
        {
            var fn = (ushort)functionCode;

            CobID = (ushort)(fn + nodeID);
            return CobID;
        }

        /// <summary>
        /// A null source or a size above 8 is skipped without error.
        /// </summary>
        public void SetData(byte[] srcData, int srcOffset, int dstOffset, int dstSize)
        {
            if (srcData == null || dstSize > 8)
                return;

            Buffer.BlockCopy(srcData, srcOffset, FrameData, dstOffset, dstSize);
        }

        /// <summary>
        /// Only this overload, and the one that calls it, set Length.
        /// </summary>
        public void SetData(byte[] srcData, ushort length)
        {
            if (srcData == null)
                return;
            
            SetData(srcData, 0, 0, (int) length);
            Length = length;

        }

        public void SetData(byte[] srcData)
        {
            if (srcData == null)
                return;
            SetData(srcData, (ushort) srcData.Length);
        }

        /// <summary>
        /// Zeros all eight bytes by copying from the shared ZeroData array; Length keeps its value.
        /// </summary>
        public void ClearData()
        {
            Buffer.BlockCopy(ZeroData, 0, FrameData, 0, FrameData.Length);
        }

        public override string ToString()
        {
            string res = string.Format("CobID: 0x{0:x} Data Length: {1} Data: {2}", CobID, Length, BitConverter.ToString(FrameData));
            return res;
        }

        private static readonly byte[] ZeroData = new byte[8];
    }
}
