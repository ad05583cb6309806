/*
 * Choices for filtering the target list, numbered 0 to 4, with AllDevices first.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;

namespace SyreLio.Tools.Model
{
    public enum TargetsFilterEnum
    {
        AllDevices,
        DirectAccess,
        Gateways,
        GMAS,
        ConnectedTargets
    }
}
