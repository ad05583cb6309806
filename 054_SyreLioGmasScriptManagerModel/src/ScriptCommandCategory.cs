using SyreLio.Core.Base.Elements;
using System.Collections.Generic;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// Represents a category that rules the commands as they appear in the tool's window.
    /// </summary>
    public class ScriptCommandCategory : NamedElement, IScriptCommandItem
    {
        #region Members
        /// <summary>
        /// Children may be commands or nested categories. The list is not created here and must be
        /// assigned before the repository searches it.
        /// </summary>
        private IList<IScriptCommandItem> _items;
        #endregion

        #region Properties

        /// <summary>
        /// Indicates the child items of this category.
        /// </summary>
        public IList<IScriptCommandItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }
        #endregion
    }
}
