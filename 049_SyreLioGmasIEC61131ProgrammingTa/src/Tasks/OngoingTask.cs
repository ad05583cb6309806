/*
 * Drives a chain of steps for one project: each step runs, and then its transitions decide whether
 * to move to the next step, fail, or wait. Activate stores the project and publisher and resets to
 * the first step. Start runs steps synchronously until one needs to wait. After that, a polling
 * timer and the project's status events both call ContinueCurrentStep, which rechecks transitions
 * against the step's remaining time. Success or failure deactivates the task, which stops the
 * timer, drops the project and publisher references, and unsubscribes from project status events.
 */
using System;
using System.Timers;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
    public abstract class OngoingTask : IOngoingTask
    {
        #region Constructors

        protected OngoingTask(IOngoingStep firstStep)
        {
            Locker = new object();

            FirstStep = firstStep;
            timer = new Timer();
            // Every tick goes to ContinueCurrentStep; the timer is not started here, only by
            // StartTimer.
            timer.Elapsed += OnTimerEvent;
        }

        #endregion Constructors

        #region Invocation methods

        public virtual void Activate(OngoingTaskContext context)
        {
            if (context == null) return;

            Activate(context.Project, context.EventPublisher);
        }

        public virtual void Activate(ProjectModel project, IProgrammingModelEventPublisher eventPupblisher)
        {
            if (project == null || eventPupblisher == null) return;

            lock (Locker)
            {
                EventPublisher = eventPupblisher;
                Project = project;
                // Resetting to FirstStep lets a task be activated again and rerun from the start.
                CurrentStep = FirstStep;
            }
        }

        public virtual void Deactivate()
        {
            lock (Locker)
            {
                StopTimer();

                // Clearing Project goes through its setter, which unsubscribes from the project's
                // status events.
                EventPublisher = null;
                Project = null;
                CurrentStep = null;
            }
        }

        #endregion Invocation methods

        #region Properties

        public IOngoingStep FirstStep { get; protected set; }
        public IOngoingStep CurrentStep { get; protected set; }

        #endregion Properties

        public virtual bool Start()
        {
            // Start returns false if Activate was never called or if the weak references have been
            // collected.
            if (Project == null || EventPublisher == null) return false;

            OnTaskStarted();
            return ExecuteCurrentStep();
        }

        protected virtual bool ExecuteCurrentStep()
        {
            if (CurrentStep == null)
            {
                OnTaskSucceeded();
                return true;
            }

            if (!CurrentStep.Execute(Context))
            {
                OnTaskFailed();
                return false;
            }

            // A step with no transitions ends the task successfully right after it executes.
            if (CurrentStep.Transitions == null)
            {
                OnTaskSucceeded();
                return true;
            }

            switch (CheckCurrentStep(CurrentStep.Timeout))
            {
                case OngoingStatus.Failed:
                    OnTaskFailed();
                    return false;

                case OngoingStatus.Continue:
                    // Continue has already moved CurrentStep, so this recursion runs the next step
                    // synchronously; a null NextStep ends the task as succeeded.
                    return ExecuteCurrentStep();

                case OngoingStatus.NeedToWait:
                    return StartTimer();

                default:
                    return false;
            }
        }

        protected virtual void ContinueCurrentStep()
        {
            int elapsed;
            lock (Locker)
            {
                // Only one caller may continue a waiting step; late ticks after finishing are ignored.
                if (CurrentStep == null || !timer.Enabled) return;

                elapsed = StopTimer();
            }
            // startTime is set only by the parameterless StartTimer, so elapsed is measured from
            // when the step began waiting. With Timeout 5000 and 300 ms gone, the transitions get
            // 4700.
            var newTimeout = CurrentStep.Timeout - elapsed;
            switch (CheckCurrentStep(newTimeout))
            {
                case OngoingStatus.Failed:
                    OnTaskFailed();
                    break;

                case OngoingStatus.Continue:
                    ExecuteCurrentStep();
                    break;

                case OngoingStatus.NeedToWait:
                    // Waiting resumes with the reduced budget; once the budget reaches zero or
                    // below, ExecuteTimeout fails the task.
                    ExecuteTimeout(newTimeout);
                    break;
            }
        }

        protected virtual OngoingStatus CheckCurrentStep(int timeout)
        {
            // Transitions are checked in order. The first Continue moves CurrentStep to its
            // NextStep and the first Failed ends the check, so an earlier transition takes
            // priority over later ones.
            foreach (var transition in CurrentStep.Transitions)
            {
                OngoingStatus status = transition.GetStatus(Context, timeout);
                switch (status)
                {
                    case OngoingStatus.Continue:
                        CurrentStep = transition.NextStep;
                        return OngoingStatus.Continue;

                    case OngoingStatus.Failed:
                        return OngoingStatus.Failed;
                }
            }

            return OngoingStatus.NeedToWait;
        }

        protected virtual void ExecuteTimeout(int timeout)
        {
            if (timeout > 0)
            {
                StartTimer(timeout);
                return;
            }

            OnTaskFailed();
        }

        protected bool StartTimer()
        {
            // A zero timeout cannot wait, so a step that needs to wait with Timeout 0 fails the
            // task.
            if (CurrentStep.Timeout == 0)
            {
                OnTaskFailed();
                return false;
            }

            startTime = DateTime.Now;
            StartTimer(CurrentStep.Timeout);

            return true;
        }

        protected void StartTimer(int timeout)
        {
            lock (Locker)
            {
                if (timer.Enabled)
                {
                    timer.Stop();
                }
                // The interval is capped at 100 ms, so transitions are polled at least every 100
                // ms; a 50 ms budget uses a 50 ms interval.
                timer.Interval = Math.Min(timeout, 100);
                timer.Start();
            }
        }

        protected int StopTimer()
        {
            lock (Locker)
            {
                // Returns 0 when the timer is not running, but ContinueCurrentStep never sees that
                // value because it checks Enabled first under the same lock.
                if (!timer.Enabled) return 0;

                timer.Stop();
                return (int)(DateTime.Now - startTime).TotalMilliseconds;
            }
        }

        protected bool IsTimerStarted
        {
            get
            {
                lock (Locker)
                {
                    return timer.Enabled;
                }
            }
        }

        public ProjectModel Project
        {
            get
            {
                lock (Locker)
                {
                    // The weak reference does not keep the project alive; once the project is
                    // collected this returns null and Start refuses to run.
                    return projectRef == null || !projectRef.IsAlive ? null : projectRef.Target as ProjectModel;
                }
            }
            protected set
            {
                lock (Locker)
                {
                    ProjectModel prjModel;
                    if (projectRef != null && projectRef.IsAlive)
                    {
                        prjModel = projectRef.Target as ProjectModel;
                        if (prjModel != null)
                            prjModel.ProjectStatusEvent -= OnProjectStatusEvent;
                    }
                    if (value == null)
                    {
                        projectRef = null;
                    }
                    else
                    {
                        value.ProjectStatusEvent += OnProjectStatusEvent;
                        // Records the concrete task type on the project each time a task takes it
                        // over.
                        value.LastActivatedTask = GetType();
                        projectRef = new WeakReference(value);
                    }
                }
            }
        }
        public IProgrammingModelEventPublisher EventPublisher
        {
            get
            {
                lock (Locker)
                {
                    return eventPublisherRef == null || !eventPublisherRef.IsAlive ? null : eventPublisherRef.Target as IProgrammingModelEventPublisher;
                }
            }
            protected set
            {
                lock (Locker)
                {
                    eventPublisherRef = value == null ? null : new WeakReference(value);
                }
            }
        }
        public OngoingTaskContext Context
        {
            get
            {
                lock (Locker)
                {
                    // Each access builds a new context from the current project and publisher, so
                    // steps get a snapshot of both.
                    return new OngoingTaskContext(Project, EventPublisher);
                }
            }
       }

        #region Event handlers

        public void OnProjectStatusEvent(ProjectModel prj, uint comm, uint app, DebuggingParams dbg)
        {
            // Status changes matter only while a step is waiting; otherwise they are ignored.
            if (!IsTimerStarted) return;

            ContinueCurrentStep();
        }

        public void OnTimerEvent(object source, ElapsedEventArgs args)
        {
            ContinueCurrentStep();
        }

        #endregion Event handlers

        #region Task notifications

        public virtual void OnTaskStarted()
        {
            // for inheritance needs
        }

        /// <summary>
        /// Overrides that keep this notification should still call the base, or the timer and the
        /// project subscription stay active.
        /// </summary>
        public virtual void OnTaskSucceeded()
        {
            Deactivate();
        }

        public virtual void OnTaskFailed()
        {
            Deactivate();
        }

        #endregion Task notifications

        public override string ToString()
        {
            return $"Task {GetType().Name}";
        }

        private WeakReference projectRef;
        private WeakReference eventPublisherRef;
        private readonly Timer timer;
        private DateTime startTime;
        protected object Locker; // object for implementation of thread safe procedures
    }
}
