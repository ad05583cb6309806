using System;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    /// <summary>
    /// The component (program or graphic) selected in the editors; the auxiliary panes follow it.
    /// </summary>
    public class SelectionModel
    {
        private ComponentModel selectedComponent;

        public ComponentModel SelectedComponent
        {
            get { return selectedComponent; }
            set
            {
                selectedComponent = value;
                var handler = SelectedComponentChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler SelectedComponentChanged;
    }
}
