using System;

namespace SyreLio.Tools.Model
{
    /// <summary>
    /// EventArgs class that used by SubToolModelsChangedEvent.
    /// </summary>
    public class SubToolModelsChangedEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SubToolModelsChangedEventArgs(IToolModel toolModel, bool isVisible)
        {
            // IsVisible tells whether the sub-tool was shown (true) or hidden (false); the tool
            // model is stored as given, null included.
            ToolModel = toolModel;
            IsVisible = isVisible;
        }

        public IToolModel ToolModel;

        public bool IsVisible;
    }
}
