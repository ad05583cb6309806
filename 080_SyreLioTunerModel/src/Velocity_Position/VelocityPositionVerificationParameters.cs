/*
 * Builds one name list from all VelocityPositionDesignParameters names followed by those of
 * GantryDesignParameters, keeping that order and any duplicates.
 */
using System.Collections.Generic;
using SyreLio.Tuner.Model.Gantry;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityPositionVerificationParameters : List<string>
    {
        public VelocityPositionVerificationParameters()
        {
            this.AddRange(new VelocityPositionDesignParameters());
            this.AddRange(new GantryDesignParameters());
        }
    }
}
