/*
 * Describes a group of axes moved together: it reports a fixed coordinate system and transition
 * mode, and on reset it marks itself as a group and applies larger speed, acceleration and jerk
 * defaults than a single axis before running the base reset.
 */
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Target.Model.TargetDevices
{
    public class GmasGroupMotionModel : GmasChildMotionModel
    {
        public MC_COORD_SYSTEM_ENUM CoordSystem
        {
            get
            {
                return MC_COORD_SYSTEM_ENUM.MC_PCS_COORD;
            }
        }
        public NC_TRANSITION_MODE_ENUM TransitionMode
        {
            get
            {
                return NC_TRANSITION_MODE_ENUM.NC_TM_NONE_MODE;
            }
        }

        #region Methods
        /// <summary>
        /// Set default parameter values
        /// </summary>
        public override void SetDefaultParameters()
        {
            // This is set before the base call, so any read of IsGroup inside the base reset sees
            // true.
            IsGroup = true;
            Speed = 100000f;
            Acceleration = 1e+06f;
            Deceleration = 1e+06f;
            StopDeceleration = 1e+06f;
            Jerk = 2e+07f;
            BufferedMode = MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE;
            base.SetDefaultParameters();
        }
        #endregion
    }
}
