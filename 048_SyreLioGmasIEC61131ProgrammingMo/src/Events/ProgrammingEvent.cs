/*
 * Defines the event argument types and the weak event managers for ProgrammingModel notifications.
 * Each manager attaches its DeliverEvent to one ProgrammingModel event when listening to a source
 * starts, and detaches it when listening stops. OutputEventArgs and its subclasses carry a
 * settable message, an OutputMessageType fixed by each subclass constructor, and a project that is
 * held only weakly.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Wrappers;
using SyreLio.GmasIEC61131Programming.Helper;

namespace SyreLio.GmasIEC61131Programming.Model.Events
{
    /// <summary>
    /// Parameters is a loosely typed array, so handlers must know the order and types agreed with
    /// whoever raises ProgrammingModelEvent.
    /// </summary>
    public class ProgrammingEventArgs : EventArgs
    {
        public ProgrammingEventArgs(object[] parameters)
        {
            this.Parameters = parameters;
        }

        /// <summary>
        /// this(null) binds to the object[] overload because it is more specific, so Parameters is
        /// null here, not an empty array.
        /// </summary>
        public ProgrammingEventArgs() : this(null)
        {
        }

        /// <summary>
        /// Wraps one value in a one-element array; a null passed as object still gives an array
        /// holding a single null.
        /// </summary>
        public ProgrammingEventArgs(object parameter) : this(new object[] { parameter })
        {
        }

        public object[] Parameters { get; set; }
    }

    public class ProgrammingWeakEventManager : WeakEventManagerBase<ProgrammingWeakEventManager, ProgrammingModel>
    {
        protected override void StartListening(ProgrammingModel source)
        {
            // Subscribes DeliverEvent on the source, so the manager, not each listener, holds the
            // event link.
            source.ProgrammingModelEvent += new EventHandler<ProgrammingEventArgs>(this.DeliverEvent);
        }

        protected override void StopListening(ProgrammingModel source)
        {
            // Removal builds a new delegate, which still unsubscribes because delegates with the
            // same target and method compare equal.
            source.ProgrammingModelEvent -= new EventHandler<ProgrammingEventArgs>(this.DeliverEvent);
        }
    }

    /// <summary>
    /// This manager and the next two differ only in which plain EventHandler event of
    /// ProgrammingModel they attach to.
    /// </summary>
    public class ActiveProjectWeakEventManager : WeakEventManagerBase<ActiveProjectWeakEventManager, ProgrammingModel>
    {
        protected override void StartListening(ProgrammingModel source)
        {
            source.ActiveProjectChanged += new EventHandler(this.DeliverEvent);
        }

        protected override void StopListening(ProgrammingModel source)
        {
            source.ActiveProjectChanged -= new EventHandler(this.DeliverEvent);
        }
    }

    public class LibrariesWeakEventManager : WeakEventManagerBase<LibrariesWeakEventManager, ProgrammingModel>
    {
        protected override void StartListening(ProgrammingModel source)
        {
            source.LibrariesEvent += new EventHandler(this.DeliverEvent);
        }

        protected override void StopListening(ProgrammingModel source)
        {
            source.LibrariesEvent -= new EventHandler(this.DeliverEvent);
        }
    }

    public class ProgramsWeakEventManager : WeakEventManagerBase<ProgramsWeakEventManager, ProgrammingModel>
    {
        protected override void StartListening(ProgrammingModel source)
        {
            source.ProgramsEvent += new EventHandler(this.DeliverEvent);
        }

        protected override void StopListening(ProgrammingModel source)
        {
            source.ProgramsEvent -= new EventHandler(this.DeliverEvent);
        }
    }

    public class DatabaseEventArgs : EventArgs
    {
        /// <summary>
        /// Both values default to 0.
        /// </summary>
        public DatabaseEventArgs() : this(0, 0)
        {
        }

        public DatabaseEventArgs(uint wParam, uint lParam)
        {
            this.WParam = wParam;
            this.LParam = lParam;
        }

        public UInt32 WParam { get; set; }
        public UInt32 LParam { get; set; }
    }

    public class OutputEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the project weakly, so event args kept by a listener do not keep the project
        /// alive.
        /// </summary>
        private System.WeakReference weakRef;

        public OutputEventArgs(ProjectModel project, OutputMessageType type)
        {
            this.EventType = type;
            this.Project = project;
        }

        public ProjectModel Project
        { 
            get
            {
                // Returns null when no project was given or it has been collected. The 'as' cast
                // also yields null if the target goes away after the IsAlive check.
                if (this.weakRef == null || !this.weakRef.IsAlive)
                {
                    return null;
                }

                return (this.weakRef.Target as ProjectModel);
            }

            protected set
            {
                // A null project stores no reference at all, rather than a WeakReference to null.
                this.weakRef = (null != value) ? new WeakReference(value) : null;
            }
        }
        public OutputMessageType EventType { get; protected set; }
        /// <summary>
        /// Message can be set by anyone after construction, unlike Project and EventType.
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// Each subclass fixes EventType through its constructor and adds the names of the items the
    /// message refers to.
    /// </summary>
    public class BuildEventArgs : OutputEventArgs
    {
        public BuildEventArgs(ProjectModel project) : base(project, OutputMessageType.BuidMessage)
        {
        }

        public string Program { get; set; }
    }

    public class RuntimeEventArgs : OutputEventArgs
    {
        public RuntimeEventArgs(ProjectModel project) : base(project, OutputMessageType.RuntimeMessage)
        {
        }

        public string Program { get; set; }
    }

    public class BreakpointEventArgs : OutputEventArgs
    {
        public BreakpointEventArgs(ProjectModel project) : base(project, OutputMessageType.BreakpointMessage)
        {
        }

        public string Program { get; set; }
    }

    public class CallStackEventArgs : OutputEventArgs
    {
        public CallStackEventArgs(ProjectModel project) : base(project, OutputMessageType.CallStackMessage)
        {
        }

        public string Program { get; set; }
    }

    public class VariableEventArgs : OutputEventArgs
    {
        public VariableEventArgs(ProjectModel project) : base(project, OutputMessageType.VariableMessage)
        {
        }

        public string Variable { get; set; }
        public string Group { get; set; }
    }

    public class CrossRefEventArgs : OutputEventArgs
    {
        public CrossRefEventArgs(ProjectModel project) : base(project, OutputMessageType.CrossRefMessage)
        {
        }

        public string Define { get; set; }
        public string Program { get; set; }
        public string Graphic { get; set; }
    }
}
