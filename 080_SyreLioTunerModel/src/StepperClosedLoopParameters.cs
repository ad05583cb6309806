/*
 * Registers, on top of the GantryDesignParameters base, the six HT and FF parameter names that the
 * stepper closed loop page model reports through ParameterChanged.
 */
using SyreLio.Tuner.Model.Gantry;

namespace SyreLio.Tuner.Model
{
    public class StepperClosedLoopParameters : GantryDesignParameters
    {
        public StepperClosedLoopParameters()
        {
            Add("HT[1]");
            Add("HT[2]");
            Add("HT[3]");
            Add("FF[1]");
            Add("FF[2]");
            Add("FF[5]");
            
        }
    }
}
