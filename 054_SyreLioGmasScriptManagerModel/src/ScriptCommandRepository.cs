using SyreLio.GmasScriptManager.Model.Commands;
using System.Collections.Generic;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// This class holds all the commands and the categories as they
    /// should be shown in the hierarchy in the tool window.
    /// It's used during the Export command process in the base class (<see cref=" ScriptCommand"/>).
    /// </summary>
    public class ScriptCommandRepository
    {
        #region Members
        private List<ScriptCommandCategory> _categories = new List<ScriptCommandCategory>();
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the categories.
        /// </summary>
        /// <value>
        /// The categories.
        /// </value>
        public List<ScriptCommandCategory> Categories
        {
            get { return _categories; }
            set { _categories = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Finds the command by id.
        /// </summary>
        /// <param name="commandID">The command ID.</param>
        /// <returns></returns>
        public ScriptCommand FindCommandByID(string commandID)
        {
            // Categories are searched in list order, depth first. The first command with an equal
            // ID wins, so duplicate IDs resolve to the earliest one. Returns null when nothing
            // matches or the list is empty.
            ScriptCommand cmd;
            foreach (ScriptCommandCategory category in Categories)
            {
                cmd = FindCommandInCategory(category, commandID);
                if (cmd != null)
                {
                    return cmd;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the command in category.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="commandID">The command ID.</param>
        /// <returns></returns>
        private ScriptCommand FindCommandInCategory(ScriptCommandCategory category, string commandID)
        {
            ScriptCommand cmd;
            foreach (IScriptCommandItem item in category.Items)
            {
                // A nested category is searched before the remaining siblings. A miss there moves
                // on to the next item.
                if (item is ScriptCommandCategory)
                {
                    cmd = FindCommandInCategory((ScriptCommandCategory)item, commandID);
                    if (cmd != null)
                    {
                        return cmd;
                    }
                    continue;
                }

                // Any item that is not a category is treated as a ScriptCommand. The string
                // comparison is ordinal and case-sensitive.
                cmd = item as ScriptCommand;
                if (cmd.ID == commandID)
                {
                    return cmd;
                }
            }
            return null;
        }
        #endregion

    }
}
