/*
 * Carries the project and event publisher that task steps and transitions read, stored as the two
 * items of an immutable tuple. It is built either from the pair directly or from an untyped
 * argument array, where each item is found by its type. The message helpers raise a cross-thread
 * event on the publisher and also print the same text into the project.
 */
using System;

using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
    public class OngoingTaskContext : Tuple<ProjectModel, IProgrammingModelEventPublisher>
    {
        public OngoingTaskContext(ProjectModel project, IProgrammingModelEventPublisher eventPupblisher) : base(project, eventPupblisher)
        {
        }

        public OngoingTaskContext(Object[] values) : base(FindProjectModel(values), FindEventPublisher(values))
        {
        }

        /// <summary>
        /// Takes the first ProjectModel in the array. Failing that, it uses the active project of
        /// the first event publisher if that publisher also implements IActiveProjectOwner, so an
        /// array holding only such a publisher still yields a project. A null array or no match
        /// gives null.
        /// </summary>
        protected static ProjectModel FindProjectModel(Object[] values)
        {
            if (values != null)
            {
                foreach (var value in values)
                {
                    if(value is ProjectModel)
                        return (value as ProjectModel);
                }
            }
            var projectOwner = FindEventPublisher(values) as IActiveProjectOwner;
            return projectOwner?.ActiveProject;
        }

        protected static IProgrammingModelEventPublisher FindEventPublisher(Object[] values)
        {
            if (values != null)
            {
                foreach (var value in values)
                {
                    if (value is IProgrammingModelEventPublisher)
                        return (value as IProgrammingModelEventPublisher);
                }
            }
            return null;
        }

        public ProjectModel Project => Item1;

        public IProgrammingModelEventPublisher EventPublisher => Item2;

        public bool HasInvalidArgs
        {
            get
            {
                if (EventPublisher == null) 
                    return true;
                if (Project == null) 
                    return true;
                // The context is also invalid when the publisher is not a ProgrammingModel or its
                // active project is a different one, so a context made before the active project
                // changed reads as invalid.
                var eventPublisher = EventPublisher as ProgrammingModel;
                return eventPublisher == null
                    || eventPublisher.ActiveProject != Project;
            }
        }

        public void FireEventCrossThread(ProgrammingModelEventType eventType, object data)
        {
            if(EventPublisher == null)
                return;
            EventPublisher.FireProgrammingModelEventCrossThread(eventType, data, true);
        }

        public void FireEventCrossThread(ProgrammingModelEventType eventType)
        {
            FireEventCrossThread(eventType, null);
        }

        /// <summary>
        /// The event carries the message as its data. The project print still runs when there is no
        /// publisher, and the event still fires when there is no project.
        /// </summary>
        public void PrintMessage(string message, ProgrammingModelEventType eventType = ProgrammingModelEventType.OutputMessage)
        {
            FireEventCrossThread(eventType, message);
            if (Project != null)
            {
                Project.Print(message);
            }
        }

        public void PrintRuntimeMessage(string message)
        {
            PrintMessage(message, ProgrammingModelEventType.RuntimeOutputMessage);
        }

        public void PrintBuildMessage(string message)
        {
            PrintMessage(message, ProgrammingModelEventType.BuildOutputMessage);
        }
    }
}
