/*
 * Provides one shared instance, created on first use under a lock, that maps kinematic indexes to
 * names. The table is fetched from ClassFactory under the key "KinematicNames" when a lookup finds
 * it null, and is then reused until the property is set again.
 */
using System;
using System.Collections.Generic;
using SyreLio.Core.Base;
using SyreLio.Communication.Drive;

namespace SyreLio.Target.Model
{
    public class KinematicNamesHelper
    {
             #region singleton

        private static KinematicNamesHelper _instance;
        private static Object syncRoot = new Object();
        public Dictionary<int , string> KinematicNames { get; set; }

        public string GetKinematicNameByIndex(int index)
        {
            if (KinematicNames == null)
            {
                KinematicNames = ClassFactory.Instance.GetObject("KinematicNames") as Dictionary<int, string>;
            }
            // An index missing from the table yields an empty string rather than an exception.
            string result = String.Empty;
            if ((KinematicNames).ContainsKey(index))
            {
                result = KinematicNames[index];
            }
            return result;
        }
        public static KinematicNamesHelper Instance
        {
            get
            {
                return GetInstance();
            }
        }

        public static KinematicNamesHelper GetInstance()
        {
            lock (syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new KinematicNamesHelper();
                }
                return _instance;
            }
        }
        #endregion
	
        public KinematicNamesHelper()
        {
            
        }
    }
}
