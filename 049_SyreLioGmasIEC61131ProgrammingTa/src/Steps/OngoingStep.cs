/*
 * Base for a task step. Each step has a timeout fixed at construction, a transitions list that can
 * be replaced afterwards, and an Execute that subclasses implement over an untyped data argument.
 */
using System;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
public abstract class OngoingStep : IOngoingStep
    {
        #region Interface

        /// <summary>
        /// Preset timeouts for subclasses to pass to the constructor. WithoutAnyTimeouts is 0.
        /// </summary>
        public const int IterationTimeout = 100;
        public const int DownloadProjectMinTimeout = 5000;
        public const int ConnectionTimeout = 5000;
		public const int StartStopTimeout = 5000;
        public const int SteppingTimeout = 500;        
        public const int WithoutAnyTimeouts = 0;

        public int Timeout { get; protected set; }
        public TransitionsList Transitions { get; set; }        

        public abstract bool Execute(object data);

        protected OngoingStep(int timeout)
        {
            Timeout = timeout;
        }

        /// <summary>
        /// Names the concrete type, so a subclass named X prints as "Step X".
        /// </summary>
        public override string ToString()
        {
            return String.Format("Step {0}", this.GetType().Name);
        }

        #endregion       
    }
}
