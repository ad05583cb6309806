using System.Collections.Generic;

namespace SyreLio.View.Tools
{
    internal class ToolModelViewMap
    {
        private Dictionary<string, string> _toolModelViewMap;
        /// <summary>
        /// Maps a tool model ID to the Spring object name of its view; the object definitions fill
        /// it.
        /// </summary>
        public Dictionary<string, string> Map
        {
            get
            {
                return _toolModelViewMap;
            }
            set
            {
                _toolModelViewMap = value;
            }
        }
    }
}
