/*
 * Keeps one shared instance per action type, with the repository itself created once on first use
 * behind a lock. GetIAction first looks the type up in the dictionary. When it is missing,
 * GetIAction asks ClassFactory for an object of that type and stores it if it implements
 * IActionBase. Later calls with the same type then return that same stored object.
 */
using System;
using System.Collections.Generic;

namespace SyreLio.Controller.Action
{
    public class ActionsRepository
    {
        private static ActionsRepository _instance;
        private static object syncRoot = new System.Object();
        /// <summary>
        /// Maps an action's runtime type, taken from GetType in RegisterAction, to the single
        /// instance handed out for it.
        /// </summary>
        private Dictionary<Type, IActionBase> _actions = new Dictionary<Type, IActionBase>();

        private ActionsRepository()
        {
        }

        public static ActionsRepository Instance
        {
            get { return GetInstance(); }
        }

        public static ActionsRepository GetInstance()
        {
            // The lock keeps concurrent first calls from creating two repositories.
            lock (syncRoot)
            {
                if (_instance == null)
                    _instance = new ActionsRepository();

                return _instance;
            }
        }

        public IActionBase this[Type type]
        {
            get
            {
                // Returns null rather than throwing when the type has no entry, which GetIAction
                // uses as its signal to create one.
                if (_actions.ContainsKey(type))
                    return _actions[type];
                return null;
            }
        }

        public IActionBase GetIAction(Type type)
        {
            IActionBase returnValue = this[type];
            // An action not yet registered is taken from the object definitions and kept.
            if (returnValue == null)
            {
                // The as cast yields null when the created object does not implement IActionBase;
                // nothing is stored then and null is returned.
                returnValue = SyreLio.Core.Base.ClassFactory.Instance.GetObject(type) as IActionBase;
                if (returnValue != null)
                    RegisterAction(returnValue);
            }

            return returnValue;
        }

        public void RegisterAction(IActionBase action)
        {
            try
            {
                Type key = action.GetType();
                if (!_actions.ContainsKey(key))
                {
                    _actions.Add(key, action);
                }
                else
                {
                    throw new ArgumentException("Action already registered");
                }
            }
            catch
            {
            }
        }
    }
}
