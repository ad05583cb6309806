// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): the kinematic
// transformation descriptions a group of axes takes.
namespace DraleLix.GMAS.MMCLibDotNET
{
    public struct MC_KIN_NODE_DEF
    {
        public NC_AXIS_IN_GROUP_TYPE_ENUM_EX eType;
        public NC_TR_FUNC_ID_ENUM iMcsToAcsFuncID;
        public double[] ulTrCoef;
        public ushort hNode;
    }

    public struct MC_KIN_REF_DELTA
    {
        public int iNumAxes;
        public MC_KIN_NODE_DEF[] sNode;
        public double dbArm;
        public double dbForeArm;
        public double dbBaseRadius;
        public double dbEndEffectorRadius;
    }

    public struct MC_KIN_REF_SCARA
    {
        public int iNumAxes;
        public MC_KIN_NODE_DEF[] sNode;
        public double dInnerLinkLength;
        public double dOuterLinkLength;
        public double dShoulderOffset;
        public double dWristOffset;
        public double dWristTheta2OffsetCoef;
        public sbyte cElbowSign;
    }

    public struct MC_KIN_REF_THREE_LINK
    {
        public int iNumAxes;
        public MC_KIN_NODE_DEF[] sNode;
        public double dInnerLinkLength;
        public double dMediumLinkLength;
        public double dOuterLinkLength;
        public double dShoulderOffset;
        public double dWristOffset;
        public double dWristTheta2OffsetCoef;
        public sbyte cElbowSign;
    }

    public struct MC_KIN_REF_CARTESIAN
    {
        public int iNumAxes;
        public MC_KIN_NODE_DEF[] sNode;
    }

    public struct MmcSetkintransformParam
    {
        public double[] TrCoef;
        public int NumAxes;
        public MC_BUFFERED_MODE_ENUM BufferMode;
        public NC_TR_FUNC_ID_ENUM[] McsToAcsFuncID;
        public uint[] Node;
        public NC_AXIS_IN_GROUP_TYPE_ENUM[] NcType;
        public byte Execute;
    }
}
