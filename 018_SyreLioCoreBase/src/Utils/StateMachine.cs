/*
 * Finite state machine over a value-type TStats with one payload that is handed to every guard and
 * enter or exit action. States are registered with AddState, each with an optional list of allowed
 * targets; Start fixes the payload, puts the machine on a hidden initial state and changes from
 * there to the first state. ChangeState checks the current state's list, its CanChangeTo guard and
 * the target's CanChange guard in that order, and only when all pass runs the old OnExit, swaps
 * CurrentState, raises OnStateChanged and runs the new OnEnter. Exit raises OnExit and stops the
 * machine.
 */
using System;
using System.Collections.Generic;
using Common.Logging;

namespace SyreLio.Core.Base.Utils
{
	public class StateMachine<TPayload, TStats> where TStats : struct, IConvertible
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(StateMachine<TPayload, TStats>));

		public delegate void StateChange(TStats oldState, TStats newState, string name);

		public delegate void ExitAction();


        /// <summary>
        /// Registered states keyed by value; ChangeState only moves to keys found here.
        /// </summary>
        private Dictionary<TStats, StateHolder<TPayload, TStats>> _states;
        /// <summary>
        /// Not stored in _states; its State is default(TStats), it has no list of targets and a
        /// guard that accepts any, so the first change may go to any registered state with no exit
        /// action run.
        /// </summary>
        private StateHolder<TPayload, TStats> _initState;

		public StateMachine(string name)
		{
			Name = name;

            _states = new Dictionary<TStats, StateHolder<TPayload, TStats>>();
            CurrentState = null;
		    Payload = default(TPayload);


            //InitState은 초기상태 State이며 OnExit or OnEnter로 지정된 Task를 인지하지 않는다.
            //최초/모든 상태는 InitState에서 변화될 수 있다.
            _initState = new StateHolder<TPayload, TStats>(default(TStats))
            {
                CanChangeTo = (TStats s, TPayload payload) => { return true; },                
                OnEnter = null,
                OnExit = null,
            };
		}

		public string Name { get; private set; }


		public event StateChange OnStateChanged;
		public event ExitAction OnExit;

		private bool IsValidState(TStats newState)
		{
            return _states.ContainsKey(newState);
		}

		/// <summary>
		/// False if already started or the first state is unregistered; otherwise the first
		/// ChangeState's result, which can still fail on the target's CanChange, leaving the
		/// machine started on the initial state.
		/// </summary>
		public bool Start(TStats newStateName, TPayload payload)
		{
            if (IsStarted == false)
            {
                if (_states.ContainsKey(newStateName) == true)
                {
                    Payload = payload;
                    IsStarted = true;

                    CurrentState = _initState;

                    return ChangeState(newStateName);
                }
            }

		    return false;
		}

		/// <summary>
		/// CurrentState is kept; a later Start replaces it with the initial state again.
		/// </summary>
		public void Exit()
		{
			if (OnExit != null)
			{
				OnExit();
			}

			IsStarted = false;
		}


		public bool IsStarted { get; private set; }

		public bool ChangeState(TStats newState)
		{
		    if (IsStarted == false)
		    {
		        return false;
		    }

		    string message;

		    //IsValidState(): newState에 대한 유효성을 먼저 체크
		    if (IsValidState(newState) == false)
		    {
		        message = string.Format("State '{0}' not valid", newState);
		        log.Error(message);
		        return false;
		    }

            StateHolder<TPayload, TStats> OldState = CurrentState;
            StateHolder<TPayload, TStats> nextState = _states[newState];

			if (OldState != null)
            {
                // The allowed-target list is checked first, so neither guard runs for a target
                // outside it.
                bool result = OldState.CanChangeToState(newState);

                //OldState에 설정된 CanChangeTo가 있었다면 
                if ((result == true) && (OldState.CanChangeTo != null))
                {
                    result = OldState.CanChangeTo(newState, Payload);
                }

				if ((result == true) && (nextState.CanChange != null))
				{
					result = nextState.CanChange(Payload);
				}

				if (result == true)
				{
					PerformChange(newState, OldState, nextState);
				    return true;
				}
				else
				{
					// Logs text like Can not change to State 'Main[Idle]' -> 'Run': machine name,
					// old state in brackets, then the target.
					message = string.Format("Can not change to State '{2}[{1}]' -> '{0}'", newState, OldState.State, Name);
					log.Error(message);
				}
			}


			return false;
		}

		private void PerformChange(TStats newStateName, StateHolder<TPayload, TStats> OldState, StateHolder<TPayload, TStats> nextState)
		{
			// On the first change after Start this becomes default(TStats), the initial state's
			// value.
			TStats oldStateName = default(TStats);

			if (CurrentState != null)
			{
				oldStateName = CurrentState.State;

                //OldState에 OnExit 이벤트를 실행한다.
				if (OldState.OnExit != null)
				{
                    OldState.OnExit(Payload);
				}
			}

            //상태 값을 newState로 변경시킨다.
			CurrentState = nextState;

            //변경된 CurrentState 상태를 호출자에게 알려준다.            
			if (OnStateChanged != null)
			{
				OnStateChanged(oldStateName, newStateName, Name);
			}

            //State가 변경되었으므로 nextState에 OnEnter 이벤트를 실행한다.
		    if (nextState.OnEnter != null)
		    {
		        nextState.OnEnter(Payload);
		    }
		}


        /// <summary>
        /// 객체의 상태를 나타낸다.
        /// </summary>
        public StateHolder<TPayload, TStats> CurrentState { get; private set; }


        public TPayload Payload { get; private set; }


        /// <summary>
        /// 만들수 있는 상태를 추가한다.
        /// </summary>
		public StateHolder<TPayload, TStats> AddState(TStats state, TStats[] validChangeTo)
		{
            StateHolder<TPayload, TStats> newState = new StateHolder<TPayload,TStats>(state)
            {
                ValidChangeTo = validChangeTo
            };

            // Dictionary.Add throws ArgumentException if the same state is added twice.
            _states.Add(state, newState);

		    // Returned so the caller can attach guards and enter or exit actions to it.
		    return newState;
		}


		/// <summary>
		/// Dry run of the checks ChangeState makes, without IsStarted and with both guards run
		/// before the allowed-target list; before the first Start CurrentState is null and only the
		/// target's CanChange applies.
		/// </summary>
		public bool CanChangeState(TStats newState)
		{
		    bool result = true;

            StateHolder<TPayload, TStats> oldState = CurrentState;
            StateHolder<TPayload, TStats> myNewState = null;

            //IsValidState(): newState에 대한 유효성을 먼저 체크
            if (IsValidState(newState) == true)
            {
                myNewState = _states[newState];
            }
            else
            {
                return false;
            }

            //oldState에 CanChangeTo가 존재하는지를 체크
            if ((oldState != null) && (oldState.CanChangeTo != null))
            {
                result = oldState.CanChangeTo(newState, Payload);
            }

            //새로운 상태(myNewState)에서 CanChange가 존재하는지를 체크
            if ((result == true) && (myNewState != null) && (myNewState.CanChange != null))
            {
                result = myNewState.CanChange(Payload);
            }

            //ValidChangeTo의 값이 존재하는지를 체크
            if ((result == true) && (oldState != null))
            {
                result = oldState.CanChangeToState(newState);
            }

		    return result;
		}


		/// <summary>
		/// Same checks from a given registered state instead of the current one; false when either
		/// state is unregistered.
		/// </summary>
		public bool CanChangeState(TStats oldState, TStats newState)
		{
            //OldState에 대한 유효성을 먼저 체크
            if (_states.ContainsKey(oldState) == true)
            {
                StateHolder<TPayload, TStats> tmp = _states[oldState];

                if (tmp != null)
                {
                    if (IsValidState(newState) == false)
                    {
                        return false;
                    }

                    StateHolder<TPayload, TStats> myNewState = _states[newState];
                    bool result = true;

                    if (tmp.CanChangeTo != null)
                    {
                        result = tmp.CanChangeTo(newState, Payload);
                    }

                    if ((result == true) && (myNewState.CanChange != null))
                    {
                        result = myNewState.CanChange(Payload);
                    }

                    if (result == true)
                    {
                        result = tmp.CanChangeToState(newState);
                    }

                    return result;
                }
            }

            return false;
		}


		public bool IsCurrentState(TStats state)
		{
            if (CurrentState.State.Equals(state) == true)
            {
                return true;
            }

		    return false;
		}
	}
}
