using System.Collections.Generic;
using System.Xml.Serialization;

namespace SyreLio.Tools.Model
{
    public class TerminalCommands
    {
        public static string TERMINAL_COMMANDS_FILE_NAME = @"\TerminalCommannds.xml";

        private static TerminalCommands _instance;
        private List<string> _commands;

        
        //This will be called only once - The first time someone requests an instance of
        //Commands -- and will then assign this instance to _instance. All other requests
        //for an instance will be given _instance (see the Instance property).
        private TerminalCommands()
        {
            MaxHistoryCount = 50;
        }

        private static object syncRoot = new object();

        public static TerminalCommands Instance
        {
            get
            {
                // Unlocked fast path; once _instance is set it is never replaced, so reading it
                // without the lock returns the single instance.
                if (_instance != null)
                {
                    return _instance;
                }
                else
                {
                    return GetInstance();
                }
            }
        }

        //Used for keeping track of Thread-Safe code, where only one thread can
        //execute a certain piece of code at any time:
        public static TerminalCommands GetInstance()
        {
            lock (syncRoot)
            {
                // Checked again inside the lock so two threads racing past the fast path still
                // create only one instance.
                if (_instance == null)
                {
                    _instance = new TerminalCommands();
                }
                return _instance;
            }
        }


        public List<string> Commands
        {
            get 
            {
                if (_commands == null)
                {
                    // Created on first read, so Commands is never null through this getter, even
                    // after the setter assigns null.
                    _commands = new List<string>();
                }
                return _commands; 
            }
            set { _commands = value; }
        }

        public int MaxHistoryCount { get; set; }

        public void AddCommand(string command)
        {
            Commands.Add(command);
         
            // Oldest entries are at the front; with MaxHistoryCount 50, adding a 51st command
            // drops index 0. A cap of zero or less empties the list.
            while (Commands.Count > MaxHistoryCount)
            {
                Commands.RemoveAt(0);
            }
        }
    }
}
