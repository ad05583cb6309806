/*
 * Resolves ICommand objects through ClassFactory and caches them inside one shared instance, keyed
 * either by Type or by string id. A Type lookup checks its cache first, then asks the factory for
 * that type. If the factory yields no ICommand, it falls back to the string lookup, using the
 * type's assembly-qualified name cut before its version part. Both lookups cache only non-null
 * results, so a failed resolution is tried again on the next call.
 */
namespace SyreLio.Controller.Command
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using SyreLio.Core.Base;
    using Common.Logging;
    public class CommandRepository
    {
        /// <summary>
        /// Commands by ID
        /// </summary>
        private Dictionary<string, ICommand> _commandById = new Dictionary<string, ICommand>();

        /// <summary>
        /// Commands by Type
        /// </summary>
        private Dictionary<Type, ICommand> _commandByType = new Dictionary<Type, ICommand>();
       
       
        private static readonly ILog log = LogManager.GetLogger(typeof(CommandRepository));
        
        private static CommandRepository _instance;
        /// <summary>
        /// Guards the lazy creation of the single instance in GetInstance.
        /// </summary>
        private static object syncRoot = new Object();

        /// <summary>
        /// private constructor
        /// </summary>
        private CommandRepository() { }

        /// <summary>
        /// returns an instance of this class (singleton)
        /// </summary>
        /// <returns></returns>
        public static CommandRepository GetInstance()
        {
            // Holding the lock across the null check and the assignment means concurrent first
            // calls still create only one repository.
            lock (syncRoot)
            {
                if (_instance == null)
                    _instance = new CommandRepository();
                return _instance;
            }
        }

        public static CommandRepository Instance
        {
            get
            {
                return CommandRepository.GetInstance();
            }
           
        }
        public ICommand GetCommand(Type type)
        {
            ICommand command=null;
            if (type != null)
            {
                if (_commandByType.ContainsKey(type))
                {
                    command = _commandByType[type];
                }
                else
                {
                    
                    string typeName = type.AssemblyQualifiedName;
                    object obj = ClassFactory.Instance.GetObject(type);
                    command = obj as ICommand;
                    if (command == null)
                    {
                        // Keeps the type and assembly names, e.g. "App.SaveCommand, App", and
                        // drops the version, culture and key parts, so the id lookup uses only
                        // those names.
                        typeName = typeName.Substring(0, typeName.IndexOf(", Version="));
                        command = this.GetCommand(typeName);
                        log.Warn(string.Format("Command not found for type '{0}'", typeName));
                    }

                    if (command != null)
                    {
                        _commandByType.Add(type, command);
                    }
                }
               
            }

            return command;
        }

        public ICommand GetCommand(string id)
        {
            ICommand command=null;
            // Dictionary keys reject null, so id must not be null here.
            if (_commandById.ContainsKey(id))
            {
                return _commandById[id];
            }
            command = ClassFactory.Instance.GetObject(id) as ICommand;            
            if (command != null)
            {
                // Only factory hits are cached; a null result is logged as fatal and returned to
                // the caller.
                _commandById.Add(id, command);
            }
            if (command == null)
            {
                log.Fatal(string.Format("Command not found for type '{0}'", id));
            }
            return command;
        }
    }
}
