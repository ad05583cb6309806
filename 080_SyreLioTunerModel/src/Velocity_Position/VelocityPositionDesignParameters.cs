/*
 * Builds a fixed, ordered list of 998 parameter names: nine named entries, then KG[1] to KG[945]
 * in four blocks, with KV entries placed between the blocks.
 */
using System.Collections.Generic;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityPositionDesignParameters : List<string>
    {
        public VelocityPositionDesignParameters()
        {
            this.AddRange(new string[] { "FF[1]", "FF[2]", "KP[2]", "KP[3]", "KI[2]", "GS[2]", "GS[16]", "GS[17]", "GS[18]" });
            // The exclusive bound stops at KG[189], and the next KG loop resumes at 190, so each
            // KG index from 1 to 945 appears exactly once.
            for (int i = 1; i < 190; i++)
                this.Add("KG[" + i + "]");
            for (int i = 1; i <= 20; i++)
                this.Add("KV[" + i + "]");
            for (int i = 190; i <= 441; i++)
                this.Add("KG[" + i + "]");
            this.Add("KV[25]");
            for (int i = 442; i <= 693; i++)
                this.Add("KG[" + i + "]");
            this.Add("KV[30]");
            // Together with the other KV adds, this gives KV indices 1–20, 25, 30–40, 45 and
            // 50–60.
            for (int i = 31; i <= 40; i++)
                this.Add("KV[" + i + "]");
            for (int i = 694; i <= 945; i++)
                this.Add("KG[" + i + "]");
            this.Add("KV[45]");
            this.Add("KV[50]");
            for (int i = 51; i <= 60; i++)
                this.Add("KV[" + i + "]");
        }
    }
}
