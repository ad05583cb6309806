using System;
using System.ComponentModel;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.ViewModel
{
    /// <summary>
    /// The tab of the error mapping tool that is shown, and the table model that tab works on.
    /// </summary>
    public class SelectedTabViewModel : INotifyPropertyChanged
    {
        private ErrorMappingEditingModel _selectedModel;

        /// <summary>Raised after SelectedModel was replaced.</summary>
        public event EventHandler SelectedModelChangedEvent;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The table model of the shown tab; null while the tab has none.
        /// </summary>
        public ErrorMappingEditingModel SelectedModel
        {
            get { return _selectedModel; }
            set
            {
                if (_selectedModel != value)
                {
                    _selectedModel = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedModel"));
                    if (SelectedModelChangedEvent != null)
                        SelectedModelChangedEvent(this, EventArgs.Empty);
                }
            }
        }
    }
}
