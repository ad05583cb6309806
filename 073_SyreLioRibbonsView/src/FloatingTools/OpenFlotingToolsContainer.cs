using System.Collections.Generic;
using System.Linq;
using SyreLio.View.Tools;

namespace SyreLio.Ribbons.View.FloatingTools
{
    /// <summary>
    /// The tool views shown in open floating windows; a window adds its view when the view is set
    /// and takes it out when the window closes.
    /// </summary>
    public class OpenFlotingToolsContainer : List<IToolView>
    {
        private static readonly OpenFlotingToolsContainer _instance = new OpenFlotingToolsContainer();

        private OpenFlotingToolsContainer()
        {
        }

        public static OpenFlotingToolsContainer Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The first open view whose tool model has the ID, or null.
        /// </summary>
        public IToolView GetToolViewByID(string toolId)
        {
            return this.FirstOrDefault(view => view.ToolModel != null && view.ToolModel.ID == toolId);
        }
    }
}
