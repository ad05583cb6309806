/*
 * Enumerations that choose which current-loop response or controller part is plotted;
 * CurrentPlotType carries display names through EnumItem.
 */
using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.Tuner.Model.CurrentPageModel
{
    public enum CurrentControllerPlotType
    {
        Controller,         //Kp + Kvi*Ts/z-1 (D1)
        PreFilter           //A/(z-B = D2/D3)
    }

    public enum CurrentLoopPlotType
    {
        OpenLoop,
        ClosedLoop,
        ClosedLoopWithPreFilter,
        Plant
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CurrentPlotType
    {
        [EnumItem("Open Loop", true)]
        OpenLoop = 0,

        /// <summary>
        /// This member is 1 here but 2 in CurrentLoopPlotType, which also has ClosedLoop, so
        /// convert between the two enums by name, not by casting.
        /// </summary>
        [EnumItem("Closed Loop With Pre Filter", true)]
        ClosedLoopWithPreFilter = 1,

        [EnumItem("Plant", true)]
        Plant = 2,

        [EnumItem("Controller", true)]
        Controller = 3,

        [EnumItem("Pre Filter", true)]
        PreFilter = 4
    }
}
