using System.Text;
using DraleLix.GMAS.MMCLibDotNET;
using System.Collections.Generic;

namespace SyreLio.GmasScriptManager.Command.FileCommands
{
    /// <summary>
    /// Load Prop Items Utils.
    /// </summary>
    public class LoadPropItemsUtils
    {
        /// <summary>
        /// Gets or sets Error Messages.
        /// </summary>
        public StringBuilder ErrorMessages { get; set; }
        /// <summary>
        /// Gets or sets Axes.
        /// </summary>
        public Dictionary<string, MMCAxis> Axes { get; set; }   
    }
}
