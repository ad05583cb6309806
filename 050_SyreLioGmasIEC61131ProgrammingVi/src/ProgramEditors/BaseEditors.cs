#region Using Directives

using SyreLio.GmasIEC61131Programming.Helper.XML;
using SyreLio.GmasIEC61131Programming.View.TabContainer;

#endregion

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors
{
    /// <summary>
    /// Holds Selected Editor Fonts and Zoom values
    /// </summary>
    public class BaseEditors : SerializableDictionary<string, IBaseEditor>
    {
        #region Public

        /// <summary>
        /// Add Editor
        /// </summary>
        /// <param name="basePage"></param>
        public  void AddEditor(BaseTabPageWithLayout basePage)
        {
            // Dictionary.Add throws if the tooltip text is already a key. A tool that is not an
            // IBaseEditor is stored as null.
            this.Add(basePage.ToolTipText, basePage.MainTool as IBaseEditor);
        }
        #endregion
    }
}
