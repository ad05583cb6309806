namespace SyreLio.Tuner.Model.Velocity_Position
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides a list of parameters that need to be set to playback units when they change doring file change
    /// </summary>
    public class SchedulingParameters : List<string>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulingParameters"/> class.
        /// </summary>
        public SchedulingParameters()
            : base()
        {
            // Usual paraemters
            AddRange(new[]
            {
                "GS[1]",
                "GS[4]",
                "GS[5]",
                "GS[6]",
                "GS[7]",
                "GS[10]",
                "GS[11]",
                "GS[13]",
                "GS[19]",
                "GS[20]"
            });

            // Adding filters
            for (int i = 1; i <= 945; i++)
            {
                // Produces KG[1] through KG[945] inclusive, added after the ten GS entries, giving
                // 955 names in total.
                this.Add("KG[" + i.ToString() + "]");
            }
        }

        #endregion  // Constructors
    }
}
