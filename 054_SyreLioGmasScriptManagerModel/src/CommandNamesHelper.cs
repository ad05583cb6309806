/*
 * Process-wide lookup that maps stored command, property and value names to replacement names,
 * returning the input unchanged when no mapping exists. Property and value lookups first try a key
 * joining the name and a command name or axis type with "//", then fall back to the bare name. The
 * three dictionaries are not created here and must be assigned before any lookup.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SyreLio.GmasScriptManager.Model
{
    public class CommandNamesHelper
    {
        /// <summary>
        /// Single shared instance, created on first request under syncRoot.
        /// </summary>
        private static CommandNamesHelper _instance;
        private static readonly object syncRoot = new object();

        public Dictionary<string, string> CommandNames { get; set; }
        public Dictionary<string, string> PropertyNames { get; set; }
        public Dictionary<string, string> ValueNames { get; set; }

        public string GetNameFromCommandNames(string oldName)
        {
            string newName = oldName;
            // An unmapped command name comes back unchanged.
            if (CommandNames.ContainsKey(oldName))
            {
                newName = CommandNames[oldName];
            }

            return newName;
        }

        public string GetNameFromPropertyNames(string oldName, string commandName)
        {
            string newName = oldName;
            // For oldName "Speed" and commandName "Move", the key "Speed//Move" is tried first,
            // then "Speed"; if neither exists, "Speed" is returned.
            if (PropertyNames.ContainsKey(oldName + "//" + commandName))
            {
                newName = PropertyNames[oldName + "//" + commandName];
            }
            else if (PropertyNames.ContainsKey(oldName))
            {
                newName = PropertyNames[oldName];
            }

            return newName;
        }

        public string GetNameFromValueNames(string oldName, string axisType)
        {
            string newName = oldName;
            // Same two-step rule as property names, with the axis type taking the command name's
            // place in the combined key.
            if (ValueNames.ContainsKey(oldName + "//" + axisType))
            {
                newName = ValueNames[oldName + "//" + axisType];
            }
            else if (ValueNames.ContainsKey(oldName))
            {
                newName = ValueNames[oldName];
            }

            return newName;
        }

        public static CommandNamesHelper Instance
        {
            [SuppressMessage( "Microsoft.Usage", "CA1806" )]
            get { return GetInstance(); }
        }

        /// <summary>
        /// Only constructs the object; the name dictionaries it exposes are left for others to
        /// fill.
        /// </summary>
        public static CommandNamesHelper GetInstance()
        {
            // Support multithreaded applications by locking on each access.
            lock ( syncRoot )
            {
                if ( _instance == null )
                {
                    _instance = new CommandNamesHelper( );
                }

                return _instance;
            }
        }
    }
}
