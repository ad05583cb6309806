/*
 * Kinds of sine test, numbered 0 to 16 in declaration order, from Current through the Bode tests
 * to RippleAnalysis. ISineTesterModel.TestType holds one of them.
 */
using SyreLio.Core.Base.Elements;
using DraleLix.Common.EASComponents;
using SyreLio.Target.Model;
using Common.Logging;

namespace SyreLio.Tools.Model.SineTester
{
    public enum SineTestType
    {
        Current,
        Velocity,
        VelocityCurrent,
        Position,
        PositionCurrent,
        PositionVelocity,
        Yaw,
        CurrentRefSine,
        VelocitySine,
        PositionFbkSine,
        PositionRefSine,
        DualLoopVelocitySine,
        VelocityRefSine,
        QCurrentSine,
        BodeCommutation,
        BodeMeasurement,
        RippleAnalysis
    }

}
