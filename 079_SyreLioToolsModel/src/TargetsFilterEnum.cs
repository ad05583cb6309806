using SyreLio.Communication.Base;
using SyreLio.Communication.Base.Targets;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.Targets;

namespace SyreLio.Tools.Model
{
    /// <summary>
    /// Which targets a target list shows.
    /// </summary>
    public enum TargetsFilterEnum
    {
        AllDevices,
        DirectAccess,
        Gateways,
        GMAS,
        ConnectedTargets
    }
}
