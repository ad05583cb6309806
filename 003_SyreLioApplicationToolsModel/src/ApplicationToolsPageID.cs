/*
 * Names the application tool pages, from emulation and external reference settings through to
 * output compare and summary, numbered from 0 in declaration order.
 */
using SyreLio.Core.Base.Enums;

namespace SyreLio.ApplicationTools.Model
{
    public enum ApplicationToolsPageID
    {
        Emulation,
        ExternalRefGeneralSettings,
        ExternalRefDirecteRefCommand,
        ExternalRefMasterSensorSettings,
        ExternalRefEcamTableConfiguration,
        InputsAndOutputs,
        CoggingCompensation,
        OutputCompare,
        Summary
    }
}
