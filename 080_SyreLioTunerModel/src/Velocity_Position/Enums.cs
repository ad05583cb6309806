/*
 * Provides a small key, display-name and index record for combo box entries, plus a converter that
 * maps each VelocityPositionPlotType to a fixed integer code. Plot types without a mapping return
 * -1.
 */
using SyreLio.Core.Base;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    /// <summary>
    /// Holds one selectable entry; nothing here links Index to Key or checks any of the three
    /// values.
    /// </summary>
    public class ComboBoxItem
    {
        public string Key{get;set;}
        public string DisplayName {get;set;}
        public int Index {get;set;}
    }
    
	public class VelocityPositionEnumConverter
    {
        /// <summary>
        /// The codes fall into groups. Velocity plots use 769–772, 780–781 and 261–271, and
        /// position plots use 869–872, 880 and 362–365. The VelPos plants use 4097–4099 and the
        /// PID-equivalent plots use 1025–1028. Callers must treat -1 as "no code".
        /// </summary>
        public static int Convert(VelocityPositionPlotType type)
        {
            switch (type)
            {
                case VelocityPositionPlotType.VelocityPlant:
                    return 769;

                case VelocityPositionPlotType.VelocityOpenLoop:
                    return 770;

                case VelocityPositionPlotType.VelocityClosedLoop:
                    return 771;

                case VelocityPositionPlotType.VelocityControllerAndFilters:
                    return 772;

                // The velocity controller and the individual velocity filter plots use the 261–271
                // range, not the 769 group used by the loop plots above.
                case VelocityPositionPlotType.VelocityController:
                    return 261;

                case VelocityPositionPlotType.VelocityFilters:
                    return 262;

                case VelocityPositionPlotType.VelocityFeedbackFilters:
                    return 263;

                case VelocityPositionPlotType.VelocityFilter1:
                    return 264;

                case VelocityPositionPlotType.VelocityFilter2:
                    return 265;

                case VelocityPositionPlotType.VelocityFilter3:
                    return 266;

                case VelocityPositionPlotType.VelocityFilter4:
                    return 267;

                case VelocityPositionPlotType.VelocityScheduledFilter1:
                    return 780;

                case VelocityPositionPlotType.VelocityScheduledFilter2:
                    return 781;

                case VelocityPositionPlotType.VelocityFeedbackFilter1:
                    return 270;

                case VelocityPositionPlotType.VelocityFeedbackFilter2:
                    return 271;

                case VelocityPositionPlotType.PositionPlant:
                    return 869;

                case VelocityPositionPlotType.PositionOpenLoop:
                    return 870;

                case VelocityPositionPlotType.PositionClosedLoop:
                    return 871;

                case VelocityPositionPlotType.PositionControllerAndFilters:
                    return 872;

                case VelocityPositionPlotType.PositionFilters:
                    return 362;

                case VelocityPositionPlotType.PositionFilter1:
                    return 364;

                case VelocityPositionPlotType.PositionFilter2:
                    return 365;

                case VelocityPositionPlotType.PositionScheduledFilter1:
                    return 880;

                case VelocityPositionPlotType.VelPosPlant:
                    return 4097;

                case VelocityPositionPlotType.VelPosVelMotorPlant:
                    return 4098;

                case VelocityPositionPlotType.VelPosICmdPlant:
                    return 4099;

                case VelocityPositionPlotType.PosOpenLoopPIDEquivalent:
                    return 1025;

                case VelocityPositionPlotType.PosClosedLoopPIDEquivalent:
                    return 1026;

                case VelocityPositionPlotType.PosPIDEquivalentController:
                    return 1027;

                case VelocityPositionPlotType.PosPIDEquivalentControllerAndFilters:
                    return 1028;

                default:
                    // Any plot type not listed above returns -1 instead of throwing.
                    return -1;
            }
        }
    }
}
