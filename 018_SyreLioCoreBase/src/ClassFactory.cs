/*
 * Keeps one shared instance for the whole process that looks up objects in a Spring application
 * context held in Factory. Callers must assign Factory before lookups succeed. Objects are looked
 * up by id, or by type through the first name Spring reports for that type. Any failure is logged
 * and returned as null instead of being thrown.
 */
using Common.Logging;
using Spring.Context;
using Spring.Context.Support;
using Spring.Objects.Factory;
using System;
using System.Linq;

namespace SyreLio.Core.Base
{
    public class ClassFactory
    {
        /// <summary>
        /// One logger for the class; lookup failures are written here instead of being passed to
        /// the caller.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(ClassFactory));

        //the one instance of this class
        private static ClassFactory _theInstance;

        private ClassFactory()
        {
            // Singleton people dont have public constructors
        }

        public static ClassFactory Instance
        {
            get
            {
                return ClassFactory.GetInstance();
            }
        }

        private static object _syncRoot = new object(); // singleton thread lock

        public static ClassFactory GetInstance()
        {
            // The null check and the creation happen under one lock, so threads racing on the
            // first call still get the same instance; every call takes the lock, even after
            // creation.
            lock (_syncRoot) // two threads could get passed the test at the same time
            {
                if (_theInstance == null)
                {
                    _theInstance = new ClassFactory();
                }

                return _theInstance;
            }
        }

        /// <summary>
        /// Spring context behind all lookups; it stays null until a caller sets it.
        /// </summary>
        public IApplicationContext Factory { get; set; }

        /// <summary>
        /// Returns null when Factory is unset, and also when Spring throws, for example for an
        /// unknown id; that exception is logged with the id and not rethrown.
        /// </summary>
        public object GetObject(string key)
        {
            try
            {
                if (Factory != null)
                {
                    return Factory.GetObject(key);
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Can not create Object with Id='{0}'\n{1}", key, ex.ToString()));
            }

            return null;
        }

        public object GetObject(Type t)
        {
            object instance = null;

            if (t != null)
            {
                try
                {
                    // If Factory is unset this call throws; the catch below logs it and the method
                    // returns null.
                    String[] names = Factory.GetObjectNamesForType(t);
                    if (names != null && names.Count() > 0)
                    {
                        // When several definitions match the type, only the first name Spring
                        // returns is used.
                        string objName = names.First();
                        instance = GetObject(objName);

                        if (instance == null)
                        {
                            log.Error(string.Format("object not found for type '{0}'", t.ToString()));
                        }
                    }
                    else
                    {
                        log.Fatal(string.Format("Object of type '{0}' not found", t.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Error Creating object for type '{0}'\nException:{1}", t.ToString(), ex.ToString()));
                }
            }

            return instance;
        }

        public bool TestMode { get; set; }
    }
}
