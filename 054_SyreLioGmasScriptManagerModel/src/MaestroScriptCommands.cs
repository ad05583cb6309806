/*
 * Holds one process-wide set of Maestro script command catalogs: four command repositories, a
 * wait-state command and a list of command strings. Each repository is fetched lazily from
 * ClassFactory by a fixed key on first read. It passes through SortRepository both when fetched
 * and when assigned, so readers see category items ordered by name. The single instance is created
 * under a lock in GetInstance, and Instance calls GetInstance only while no instance exists yet.
 */
namespace SyreLio.GmasScriptManager.Model
{
    using System.Collections.Generic;
    using SyreLio.Core.Base;
    using SyreLio.GmasScriptManager.Model.Commands;
    using System.Linq;

    public class MaestroScriptCommands
    {
        /// <summary>
        /// Set once by GetInstance. The private constructor keeps other code from creating a second
        /// instance.
        /// </summary>
        static MaestroScriptCommands _instance;
        private List<string> _commands;
        private ScriptCommandRepository _groupCommandRepository;
        private ScriptCommandRepository _axisCommandRepository;
        private ScriptCommandRepository _IOCommandRepository;
        private ScriptCommandRepository _independentCommandRepository;
        private WaitStateCommand _waitStateCommand;

        private MaestroScriptCommands()
        {

        }

        public static MaestroScriptCommands Instance
        {
            get
            {
                // The check outside the lock avoids locking once the instance exists. GetInstance
                // checks again inside the lock, so two racing first calls still create only one
                // instance.
                if (_instance == null)
                {
                    return GetInstance();
                }
                return _instance;
            }
        }

        #region Methods

        /// <summary>
        /// Get the instance of the singleton instance
        /// </summary>
        /// <returns></returns>
        public static MaestroScriptCommands GetInstance()
        {
            lock (syncRoot)
            {
                if (_instance == null)
                    _instance = new MaestroScriptCommands();
            }

            return _instance;
        }

        #endregion Methods


        #region Properties

        public List<string> Commands
        {
            get
            {
                // Recreates an empty list whenever the field is null, so this getter never returns
                // null, even after null is assigned.
                if (_commands == null)
                {
                    _commands = new List<string>();
                }
                return _commands;
            }
            set
            {
                _commands = value;
            }
        }


        public ScriptCommandRepository GroupCommandRepository
        {
            get
            {
                if (_groupCommandRepository == null)
                {
                    // Fetched once by key and sorted before it is cached, so later reads return
                    // the cached, already sorted repository.
                    _groupCommandRepository = SortRepository(ClassFactory.Instance.GetObject("GmasScriptGroupCommandRepository") as ScriptCommandRepository);
                }
                return _groupCommandRepository;
            }
            set
            {
                // Assigned repositories are sorted too, so the ordering holds however the
                // repository arrives.
                _groupCommandRepository = SortRepository(value);
            }
        }

        public ScriptCommandRepository AxisCommandRepository
        {
            get
            {
                if (_axisCommandRepository == null)
                {
                    _axisCommandRepository = SortRepository(ClassFactory.Instance.GetObject("GmasScriptAxisCommandRepository") as ScriptCommandRepository);
                }
                return _axisCommandRepository;
            }
            set
            {
                _axisCommandRepository = SortRepository(value);
            }
        }

        public ScriptCommandRepository IOCommandRepository
        {
            get
            {
                if (_IOCommandRepository == null)
                {
                    _IOCommandRepository = SortRepository(ClassFactory.Instance.GetObject("GmasScriptIOCommandRepository") as ScriptCommandRepository);
                }
                return _IOCommandRepository;
            }
            set
            {
                _IOCommandRepository = SortRepository(value);
            }
        }

        public ScriptCommandRepository IndependentCommandRepository
        {
            get
            {
                if (_independentCommandRepository == null)
                {
                    _independentCommandRepository = SortRepository(ClassFactory.Instance.GetObject("GmasScriptIndependentCommandRepository") as ScriptCommandRepository);
                }
                return _independentCommandRepository;
            }
            set
            {
                _independentCommandRepository = SortRepository(value);
            }
        }

        public WaitStateCommand WaitStateCommand
        {
            get
            {
                if (_waitStateCommand == null)
                {
                    // Unlike the repositories, the wait-state command is cached exactly as
                    // returned, without sorting.
                    _waitStateCommand = ClassFactory.Instance.GetObject("WaitStateCommand") as WaitStateCommand;
                }
                return _waitStateCommand;
            }
            set
            {
                _waitStateCommand = value;
            }
        }
        #endregion Properties

        #region private methods
        /// <summary>
        /// Sorts in place and returns the same repository. Each category's Items are reordered by
        /// Name, and any item that is itself a category has its own Items sorted as well. Only
        /// these two levels are sorted. For example, Stop, Home, Abort become Abort, Home, Stop,
        /// while items in a category three levels down keep their order.
        /// </summary>
        private ScriptCommandRepository SortRepository(ScriptCommandRepository repository)
        {
            foreach (ScriptCommandCategory item in repository.Categories)
            {
                // OrderBy uses the default string comparer, so the order follows the current
                // culture's comparison rules rather than ordinal order.
                item.Items = item.Items.OrderBy(
                    i => i.Name).ToList();

                foreach (var subNode in item.Items)
                {
                    if (subNode is ScriptCommandCategory)
                    {
                        ((ScriptCommandCategory)subNode).Items = ((ScriptCommandCategory)subNode).Items.OrderBy(
                        si => si.Name).ToList();
                    }
                }
            }

            return repository;
        }

        #endregion private methods

        #region Locking its static fields
        /// <summary>
        /// Lock object that guards the creation of _instance. It is initialized with the other
        /// static fields, before GetInstance can lock on it.
        /// </summary>
        static object syncRoot = new object();
        #endregion Locking its static fields
    }
}
