/*
 * Builds a fixed, ordered list of 74 input/output parameter names: IL[1..16], OL[1..16], GO[1..4],
 * GO[14..16], IB[1..16], OP, GI[2], GI[4] and IF[1..16].
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SyreLio.Tuner.Model
{
    public class InputsAndOutputsParameters : List<string>
    {
        public InputsAndOutputsParameters()
        {
            // The upper bound 17 is exclusive, so each such loop yields indices 1 to 16.
            for (int i = 1; i < 17; ++i)
            {
                this.Add("IL[" + i + "]");
            }
            for (int i = 1; i < 17; ++i)
            {
                this.Add("OL[" + i + "]");
            }
            for (int i = 1; i < 5; ++i)
            {
                this.Add("GO[" + i + "]");
            }
            // GO indices 5 to 13 are skipped; only 14, 15 and 16 follow the first four.
            for (int i = 14; i < 17; ++i)
            {
                this.Add("GO[" + i + "]");
            }
            for (int i = 1; i < 17; ++i)
            {
                this.Add("IB[" + i + "]");
            }
            this.Add("OP");
            this.Add("GI[2]");
            this.Add("GI[4]");
            for (int i = 1; i < 17; ++i)
            {
                this.Add("IF[" + i + "]");
            }
        }
    }
}
