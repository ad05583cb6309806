using System;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// The graphic object selected in an editor: its type name and its properties text. Setting
    /// other properties raises PropertiesChanged, so the editor showing the object can take them.
    /// </summary>
    public class GraphicDescription
    {
        private string properties;

        public event EventHandler PropertiesChanged;

        public string Type { get; set; }

        public string Properties
        {
            get { return properties; }
            set
            {
                if (properties == value)
                {
                    return;
                }
                properties = value;
                var handler = PropertiesChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }
    }
}
