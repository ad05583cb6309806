/*
 * Lazily builds one shared registry that holds a single instance of each task, keyed by its
 * runtime type. Every caller that looks a task up by Type or by simple type name gets the same
 * task objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.GmasIEC61131Programming.Tasks.Tasks
{
    public sealed class TasksRepository
    {
        private TasksRepository()
        {
            tasks = new Dictionary<Type, OngoingTask>();
            // One instance of each task; the task commands look them up by type name.
            foreach (var task in new OngoingTask[]
                {
                    new AttachToProjectTask(), new BuildProjectTask(), new StartProjectTask(),
                    new StartDebuggingProjectTask(), new StopProjectTask(), new SingleCycleProjectTask(),
                    new StepIntoProjectTask(), new StepOverProjectTask(), new StepOutProjectTask()
                })
            {
                // Dictionary.Add throws on a repeated key, so each task class may appear only once
                // in the list above.
                tasks.Add(task.GetType(), task);
            }
        }

        public static TasksRepository Instance => GetInstance();

        public static TasksRepository GetInstance()
        {
            lock (SyncObject)
            {
                // Creation happens inside the lock, so concurrent first calls build only one
                // registry; every later call still takes the lock.
                return instance ?? (instance = new TasksRepository());
            }
        }

        public OngoingTask this[Type type]
        {
            get { return !tasks.ContainsKey(type) ? null : tasks[type]; }
        }

        public OngoingTask this[string name]
        {
            // A linear scan that compares the exact, case-sensitive short type name without
            // namespace. An unknown name gives null, as an unknown type does in the other indexer.
            get { return tasks.Where(pair => String.CompareOrdinal(pair.Key.Name, name) == 0).Select(pair => pair.Value).FirstOrDefault(); }
        }

        public static OngoingTask GetByName(String name)
        {
            return Instance[name];
        }

        public static OngoingTask GetByType(Type type)
        {
            return Instance[type];
        }

        private Dictionary<Type, OngoingTask> tasks;
        private static readonly object SyncObject;
        static TasksRepository()
        {
            SyncObject = new object();
        }
        private static TasksRepository instance;
    }
}
