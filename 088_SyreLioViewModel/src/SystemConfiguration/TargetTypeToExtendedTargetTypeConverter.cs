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
        /// Maps a hardware target type to its extended type; card, drive and workstation types also
        /// depend on the parent device, and drives on the network mode. Any combination not matched
        /// falls through to Drive_GMAS_Chip_Protected.
        /// </summary>
        public static ExtendedTargetType Convert(TargetType targetType,
                                                 TargetType parentType,
                                                 NNC nnc)
        {
            switch (targetType)
            {
                case TargetType.C28x_E100:
                    return ExtendedTargetType.C28x_E100;
                case TargetType.C28x_Triton:
                    return ExtendedTargetType.C28x_Triton;
                // Single and two-channel chip variants map to the same extended type, so later
                // code cannot tell them apart.
                case TargetType.C28x_MMC_Chip:
                case TargetType.C28x_MMC_Chip_2CH:
                    return ExtendedTargetType.C28x_MMC_Chip;
                case TargetType.C28x_MZap:
                case TargetType.C28x_MZap_Chip_2CH:
                    return ExtendedTargetType.C28x_MZap_Chip;
                case TargetType.MMC_Chip_GMAS:
                    return ExtendedTargetType.MMC_Chip_GMAS;
                case TargetType.MMC_Card_Type:
                    if (parentType == TargetType.C28x_MMC_Chip || parentType == TargetType.C28x_MMC_Chip_2CH)
                    {
                        return ExtendedTargetType.MMC_Card_Axis;
                    }
                    if (parentType == TargetType.C28x_MZap ||
                        parentType == TargetType.C28x_MZap_Chip_2CH)
                    {
                        return ExtendedTargetType.MZap_Card_Axis;
                    }
                    break;
                case TargetType.Drive:
                    // With CiA402 the drive is reported as exposed; any other mode, or CiA402
                    // under an unmatched parent, continues to the protected checks.
                    if (nnc == NNC.CiA402)
                    {
                        if (parentType == TargetType.C28x_MMC_Chip ||
                            parentType == TargetType.C28x_MMC_Chip_2CH)
                        {
                            return ExtendedTargetType.Drive_GMAS_Chip_Exposed;
                        }
                        if (parentType == TargetType.C28x_MZap ||
                            parentType == TargetType.C28x_MZap_Chip_2CH)
                        {
                            return ExtendedTargetType.Drive_MZap_Exposed;
                        }
                    }
                    if (parentType == TargetType.C28x_MMC_Chip || parentType == TargetType.C28x_MMC_Chip_2CH)
                    {
                        return ExtendedTargetType.Drive_GMAS_Chip_Protected;
                    }
                    if (parentType == TargetType.C28x_MZap || parentType == TargetType.C28x_MZap_Chip_2CH)
                    {
                        return ExtendedTargetType.Drive_MZap_Protected;
                    }
                    break;
                case TargetType.EscDrive:
                    // Under CiA402 an EscDrive maps to Drive_MZap_Exposed regardless of parent;
                    // otherwise it is always Drive_Esc_Protected.
                    if (nnc == NNC.CiA402)
                    {
                        return ExtendedTargetType.Drive_MZap_Exposed;
                    }
                    return ExtendedTargetType.Drive_Esc_Protected;
                case TargetType.E100_WHW:
                    return ExtendedTargetType.E100_WHW;
                case TargetType.Triton_WHW:
                    return ExtendedTargetType.Triton_WHW;
                case TargetType.GMAS_MMC_WHW:
                    if (parentType == TargetType.C28x_MMC_Chip || parentType == TargetType.C28x_MMC_Chip_2CH)
                    {
                        return ExtendedTargetType.GMAS_MMC_WHW_Chip;
                    }
                    if (parentType == TargetType.C28x_MZap || parentType == TargetType.C28x_MZap_Chip_2CH)
                    {
                        return ExtendedTargetType.GMAS_MMC_WHW_MZap;
                    }
                    break;
            }
            // Reached by unlisted target types and by card, drive or workstation types whose
            // parent matched no branch, so those also become Drive_GMAS_Chip_Protected.
            return ExtendedTargetType.Drive_GMAS_Chip_Protected;
        }
    }
}
