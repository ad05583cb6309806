/*
 * Builds a fixed list of thirteen parameter names: KP[4], KP[5] and KI[4], then KV[81] through
 * KV[90].
 */
using System.Collections.Generic;

namespace SyreLio.Tuner.Model.Gantry
{
    public class GantryDesignParameters : List<string>
    {
        public GantryDesignParameters()
        {
            AddRange(new []{  "KP[4]", "KP[5]", "KI[4]" });
            for (int i = 81; i <= 90; i++)
            {
                Add("KV[" + i + "]");
            }
        }
    }
}
