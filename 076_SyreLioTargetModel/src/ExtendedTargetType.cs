/*
 * Numeric codes, 0 to 30 with no gaps, for the kinds of target the model can represent: single
 * drives, drives on EtherCAT or CAN networks or hosts, virtual drives, groups and other hardware
 * kinds.
 */
namespace SyreLio.Target.Model
{
    /// <summary>
    /// Every value is explicit, so a member inserted anywhere does not shift the existing codes.
    /// </summary>
    public enum ExtendedTargetType
    {
        DriveSimpleIQ = 0,
        DriveNG = 1,
        GMAS = 2,
        GMASCAN = 3,
        DriveSimpleIQGMASNetwork = 4,
        DriveNGGMASEthercatNetwork = 5,
        DriveNGGMASCanNetwork = 6,
        VirtualDriveNGGMASEthercatNetwork = 7,
        VirtualDriveNGGMASCanNetwork = 8,
        DriveNGGMASEthercatHost = 9,
        DriveNGGMASCanHost = 10,
        DriveSimpleIQGMASHost = 11,
        Group = 12,
        GroupReference = 13,
        DriveIOGMASEthercatNetwork = 14,
        DriveIOGMASCanNetwork = 15,
        AccuLoad = 16,
        MicroLab_24 = 17,
        DMU48 = 18,
        Bi_hard = 19,
        Gallerex_hard = 20,
        Gallerex_soft = 21,
        RcapXml = 22,
        RMIO = 23,
        RMIO_R1E0 = 24,
        PIM_ver_1 = 25,
        Pal_ver_1 = 26,
        Pal_ver_2 = 27,
        Pal_ver_3 = 28,
        CCD_xml_DIN = 29,
        PSB_Rev_A = 30,
    }
}
