using System.Text;
using SyreLio.Tools.Model;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Represents an item in the tool ID - Text dictionary.
    /// </summary>
    public class ToolID_Text
    {
        string _id;
        string _name;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">Tool ID.</param>
        public ToolID_Text(string id)
        {
            _id = id;
        }

        /// <summary>
        /// The ID of the tool.
        /// </summary>
        public string ID { get { return _id; } }

        /// <summary>
        /// Text to be shown in the tools list.
        /// </summary>
        /// <returns>The tool name.</returns>
        public override string ToString()
        {
            // The name is looked up once and cached, so later calls skip the resource lookup.
            if (_name == null)
            {
                _name = SyreLio.Tools.Model.Properties.Resources.ResourceManager.GetString(_id + "_Name");
            }

            // When no "<id>_Name" resource exists the ID itself is shown, so this never returns
            // null for a non-null ID, and the fallback is also cached.
            if (_name == null)
            {
                _name = _id;
            }

            return _name;
        }
    }
}
