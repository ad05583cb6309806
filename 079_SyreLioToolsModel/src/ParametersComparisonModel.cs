namespace SyreLio.Tools.Model
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    /// <summary> The parameters comparison tool's model.</summary>
    public class ParametersComparisonModel : ToolModel, INotifyPropertyChanged
    {
        private ObservableCollection<Compare> _comparationDisplay;

        /// <summary> List of file types to display in the left panel.</summary>
        public IList<FilterType> FilterTypeList { get; set; }

        /// <summary> The full, unfiltered comparison result.</summary>
        public IList<Compare> ComparisonResult { get; set; }
        
        /// <summary> The collection displayed on the list box.</summary>
        public ObservableCollection<Compare> ComparationDisplay
        {
            get => this._comparationDisplay;

            set 
            { 
                // The field is assigned before either event fires, so handlers already read the
                // new collection. Every assignment raises both events, even when the same instance
                // or null is set again.
                this._comparationDisplay = value;
                // Adding or removing items inside the current collection does not pass through
                // this setter; only replacing the whole collection raises these two events.
                this.ComparationDisplayChanged?.Invoke(this, System.EventArgs.Empty);

                this.OnPropertyChanged("ComparationDisplay");
            }
        }

        /// <summary> The event fired when the ComparationDisplay collection changes.</summary>
        public event System.EventHandler ComparationDisplayChanged;

        /// <summary> The event fired when any property of the model changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;
                
        /// <summary> Gets and sets the left comparison file's location.</summary>
        public string LeftFileLocation { get; set; }

        /// <summary> Gets and sets the right comparison file's location.</summary>
        public string RightFileLocation { get; set; }
        
        /// <summary> The selected item from the assorted list in ParametersComparisonViewer.</summary>
        public Difference DifferenceTypeDisplay { get; set; }
        
        /// <summary> The selected file type from the left list in ParametersComparisonViewer.</summary>
        public string SelectedFileType { get; set; }

        /// <summary> 
        /// Gets the help key for the tool. 
        /// </summary>
        public override string HelpKey => "ParametersComparisonToolModel";
        
        /// <summary>
        /// Notifies listeners that a specific property has changed.
        /// </summary>
        /// <param name="propName"> The property who's change needs to be notified.</param>
        public void OnPropertyChanged(string propName)
        {
            // With no subscribers this does nothing. The other properties of this model raise no
            // notification on their own, so a caller must invoke this with the property's name.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
