/*
 * Group states that repeat AxisState's first five members in the same order and add EnableInGroup
 * as 5.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Tools.Model.Drive;
using DraleLix.Common.EASComponents;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    public enum AxisGroupState
    {
        Disabled,
        Enable,
        Disconnected,
        Stopping,
        InMotion,
        EnableInGroup
    }
}
