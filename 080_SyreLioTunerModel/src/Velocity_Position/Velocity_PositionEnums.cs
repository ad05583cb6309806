/*
 * Enumerations and one delegate for velocity and position tuning. They cover controller modes,
 * current and excitation settings, experiment results, sine-sweep identification and units, and
 * the plots the velocity and position pages can draw. PropItemEvents passes a filter-type property
 * item together with a FilterFamily.
 */
using System.ComponentModel;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.Model.AdvancedFilters;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ControllerMode
    {
        [EnumItem]
        OpenLoopController,

        [EnumItem]
        VelocityCloseLoopController,

        [EnumItem]
        PositionCloseLoopController,
        /// <summary>
        /// None has no EnumItem, unlike the three modes, and takes value 3.
        /// </summary>
        None
    }

    public enum CurrentSettings
    {
        AdaptiveCurrent,
        FixedCurrent,
        FromTable
    }

    public enum ExcitationSignalBand
    {
        Low,
        Normal,
        Full
    }

    public enum ExperimentRetVal
    {
        /// <summary>
        /// Success is 0 and so is the default value.
        /// </summary>
        Success,
        Failure,
        CriticalError
    }

    public delegate void PropItemEvents(PropItem<FilterType> item, FilterFamily family);

    public enum SineSweepIdentificationMode
    {
        NewPlant,
        SelectedPlant,
        NewPointsOfSelectedPlant
    }

    public enum SineTestUnits
    {
        None,
        Current,
        Velocity,
        Position
    }

    /// <summary>
    /// The sine sweep units (SE[1]) of firmware older than SineSweepUnitsFirmwareVersion.
    /// </summary>
    public enum SineTestUnitsOld
    {
        /// <summary>
        /// Numbering differs from SineTestUnits: here Velocity is 1 and Current is 2, while
        /// SineTestUnits has Current 1 and Velocity 2, so convert between the two by name, never by
        /// casting the integer.
        /// </summary>
        Encoder = 0,
        Velocity = 1,
        Current = 2
    }

    public enum VelocityPositionPlotType
    {

        /// <summary>
        /// Velocity plots take 0 to 14, position plots 15 to 26, and the combined velocity-position
        /// plants 27 to 29.
        /// </summary>
        VelocityPlant = 0,                       //(Bode, Nyquist),                  P
        VelocityOpenLoop = 1,                    //OpenLoop = Plant*Controller,      P
        VelocityClosedLoop = 2,                  //CloseLoop = OpenLoop/(1+OpenLoop), P
        VelocityControllerAndFilters = 3,      //D5*D6/(D7*D8)
        VelocityController = 4,                  //D5/D7
        VelocityFilters = 5,                   //D6/D8
        VelocityFeedbackFilters = 6,           //D9/D10
        VelocityFilter1 = 7,                   //D6/D8(i)
        VelocityFilter2 = 8,                   //D6/D8(i)
        VelocityFilter3 = 9,                   //D6/D8(i)
        VelocityFilter4 = 10,                  //D6/D8(i)
        VelocityScheduledFilter1 = 11,           //D6/D8(i)
        VelocityScheduledFilter2 = 12,           //D6/D8(i)
        VelocityFeedbackFilter1 = 13,          //D9/D10(i)
        VelocityFeedbackFilter2 = 14,          //D9/D10(i)

        PositionPlant = 15,                      //PositionPlantArray
        PositionOpenLoop = 16,                   //PositionOpenLoopCalcVector
        PosOpenLoopPIDEquivalent = 17,           //PositionOpenLoopPIDEquivCalcVector
        PositionClosedLoop = 18,                 //PositionClosedLoopCalcVector
        PosClosedLoopPIDEquivalent = 19,         //PositionClosedLoopPIDEquivCalcVector
        PosPIDEquivalentController = 20,         //PositionPIDEquivCalcVector
        PosPIDEquivalentControllerAndFilters = 21,//PositionPIDEquivCalcVector*PositionFilters
        PositionControllerAndFilters = 22,     //D11*D12/(D13*D14)
        PositionFilters = 23,                  //D12/D14
        PositionFilter1 = 24,                  //D12/D14(i)
        PositionFilter2 = 25,                  //D12/D14(i)
        PositionScheduledFilter1 = 26,           //D12/D14(i)

        VelPosPlant = 27,              //X/Iq
        VelPosVelMotorPlant = 28,      //X/V
        VelPosICmdPlant = 29,          //V/I
        /// <summary>
        /// From here on values are implicit: BodeAndPhase is 30 and Closed_Loop_Step_Response is
        /// 36, so inserting an unnumbered member among these shifts the ones after it.
        /// </summary>
        BodeAndPhase,
        BodeAndPhase_FreqLoop,
        PrimaryLoop,
        Position,
        VelocityBodeAndPhase,
        Velocity,
        Closed_Loop_Step_Response
    }
}
