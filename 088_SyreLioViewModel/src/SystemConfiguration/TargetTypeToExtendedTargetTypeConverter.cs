using System;
using SyreLio.Communication.Base;
using SyreLio.Target.Model;

namespace SyreLio.View.Model.SystemConfiguration
{
    /// <summary>
    ///  This Value converter manages only the specific coverting for specific parent and child.    
    /// </summary>
    public class TargetTypeToExtendedTargetTypeConverter
    {
        /// <summary>
        /// Maps a target type to its extended type; IO devices, network drives and gateway drives
        /// also depend on the parent Maestro (EtherCAT or CAN), and drives on the network mode. Any
        /// combination not matched falls through to DriveNGGMASEthercatNetwork.
        /// </summary>
        public static ExtendedTargetType Convert(TargetType targetType,
                                                 TargetType parentType,
                                                 NNC nnc)
        {
            switch (targetType)
            {
                case TargetType.DriveSimpleIQ:
                    return ExtendedTargetType.DriveSimpleIQ;
                case TargetType.DriveNG:
                    return ExtendedTargetType.DriveNG;
                // Gold and Platinum Maestros map to the same extended type, so later code cannot
                // tell them apart.
                case TargetType.GMAS:
                case TargetType.PMAS:
                    return ExtendedTargetType.GMAS;
                case TargetType.GMASCAN:
                case TargetType.PMASCAN:
                    return ExtendedTargetType.GMASCAN;
                case TargetType.DriveSimpleIQGMASNetwork:
                    return ExtendedTargetType.DriveSimpleIQGMASNetwork;
                case TargetType.DriveIOGMASNetwork:
                    if (parentType == TargetType.GMAS || parentType == TargetType.PMAS)
                    {
                        return ExtendedTargetType.DriveIOGMASEthercatNetwork;
                    }
                    if (parentType == TargetType.GMASCAN ||
                        parentType == TargetType.PMASCAN)
                    {
                        return ExtendedTargetType.DriveIOGMASCanNetwork;
                    }
                    break;
                case TargetType.DriveNGGMASNetwork:
                    // With Vdm the drive is reported as virtual; any other mode, or Vdm under an
                    // unmatched parent, continues to the plain network checks.
                    if (nnc == NNC.Vdm)
                    {
                        if (parentType == TargetType.GMAS ||
                            parentType == TargetType.PMAS)
                        {
                            return ExtendedTargetType.VirtualDriveNGGMASEthercatNetwork;
                        }
                        if (parentType == TargetType.GMASCAN ||
                            parentType == TargetType.PMASCAN)
                        {
                            return ExtendedTargetType.VirtualDriveNGGMASCanNetwork;
                        }
                    }
                    if (parentType == TargetType.GMAS || parentType == TargetType.PMAS)
                    {
                        return ExtendedTargetType.DriveNGGMASEthercatNetwork;
                    }
                    if (parentType == TargetType.GMASCAN || parentType == TargetType.PMASCAN)
                    {
                        return ExtendedTargetType.DriveNGGMASCanNetwork;
                    }
                    break;
                case TargetType.DriveSimpleIQGMASHost:
                    // Under Vdm a SimplIQ gateway maps to VirtualDriveNGGMASCanNetwork regardless of
                    // parent; otherwise it is always DriveSimpleIQGMASHost.
                    if (nnc == NNC.Vdm)
                    {
                        return ExtendedTargetType.VirtualDriveNGGMASCanNetwork;
                    }
                    return ExtendedTargetType.DriveSimpleIQGMASHost;
                case TargetType.Group:
                    return ExtendedTargetType.Group;
                case TargetType.GroupReference:
                    return ExtendedTargetType.GroupReference;
                case TargetType.DriveNGGMASHost:
                    if (parentType == TargetType.GMAS || parentType == TargetType.PMAS)
                    {
                        return ExtendedTargetType.DriveNGGMASEthercatHost;
                    }
                    if (parentType == TargetType.GMASCAN || parentType == TargetType.PMASCAN)
                    {
                        return ExtendedTargetType.DriveNGGMASCanHost;
                    }
                    break;
            }
            // Reached by unlisted target types and by IO, network or gateway types whose parent
            // matched no branch, so those also become DriveNGGMASEthercatNetwork.
            return ExtendedTargetType.DriveNGGMASEthercatNetwork;
        }
    }
}
