using SyreLio.Target.Model;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// Payload to drivers programming state machine
    /// </summary>
    public class SmPayload
    {
        /// <summary>
        /// Target of the running operation; Idle clears it through Reset.
        /// </summary>
        internal TargetModel Target { get; set; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="target"></param>
        public SmPayload(TargetModel target)
        {
            this.Target = target;
        }

        /// <summary>
        /// Called when the debug machine returns to Idle so that no stale target outlives the
        /// session.
        /// </summary>
        internal void Reset()
        {
            this.Target = null;
        }
    }
}
