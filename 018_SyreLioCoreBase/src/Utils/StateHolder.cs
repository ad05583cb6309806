/*
 * One state of StateMachine: its State value, an optional list of allowed target states, and
 * delegates for the guard checks and enter and exit actions the machine calls with its payload.
 */
using System.Diagnostics;
using System.Linq;

namespace SyreLio.Core.Base.Utils
{
    [DebuggerDisplay("State = {State} ")]
	public class StateHolder<TPayload, TStats>
    {
	    public delegate void StateFunc(TPayload payload);
        public delegate bool CanChangeStateTo(TStats newState, TPayload payload);
        public delegate bool CanChangeState(TPayload payload);


	    public StateHolder()
	    {
			CanChange = null;
			CanChangeTo = null;
	        OnEnter = null;
	        OnExit = null;
            ValidChangeTo = null;
	    }

	    public StateHolder(TStats s)
        {
            // State has a private setter, so this constructor is the only place it gets a value;
            // the parameterless one leaves it default(TStats).
            State = s;
        }


        public CanChangeStateTo CanChangeTo;
        public CanChangeState CanChange;
        public StateFunc OnEnter;
        public StateFunc OnExit;

		public bool CanChangeToState(TStats s)
		{
		    // No list means any target is allowed; an empty array allows none.
		    if (ValidChangeTo == null)
		    {
		        return true;
		    }

			if (ValidChangeTo.Contains(s) == true)
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// 객체의 상태값을 나타낸다.
        /// </summary>
        public TStats State { get; private set; }
        

		public TStats[] ValidChangeTo { get; set; }
    }
}
