/*
 * Holds the state of a dialog that shows one process-image entry's header and value, with an
 * editable new value beside the original. The constructor copies the entry's data into three
 * properties whose setters each raise PropertyChanged through one helper.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;
using SyreLio.EtherCATConfig.Command.ProcessImage;

namespace SyreLio.EtherCATConfig.ViewModel.ProcessImage
{
    public class ProcessImageDlgViewModel : INotifyPropertyChanged
    {
        #region Members
        static readonly Common.Logging.ILog Log = Common.Logging.LogManager.GetLogger(typeof(ProcessImagePageViewModel));
        /// <summary>
        /// Source entry, read only in the constructor.
        /// </summary>
        private readonly HierarchyProcessImage hierarchy;
        private string name;
        private string oldValue;
        private string newValue;
        #endregion
        #region Functions and Delegats
        public string Name
        {
            get { return name; }
            // Raises the notification on every assignment, even when the value is unchanged.
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string OldValue
        {
            get { return oldValue; }
            set
            {
                oldValue = value;
                OnPropertyChanged("OldValue");
            }
        }

        public string NewValue
        {
            get { return newValue; }
            set
            {
                newValue = value;
                OnPropertyChanged("NewValue");
            }
        }

        public ICommand SaveOutCommand { get; set; }


        public ProcessImageDlgViewModel(HierarchyProcessImage hierarchyParam)
        {
            hierarchy = hierarchyParam;
            Name = hierarchy.Header;
            OldValue = hierarchyParam.Value;
            // Both copies start equal, so OldValue and NewValue differ only after NewValue is set
            // again.
            NewValue = hierarchyParam.Value;
        }
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string nameProperty)
        {
            // An exception from any subscribed handler is caught and logged here, so it does not
            // propagate out of a property setter.
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(nameProperty));
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", nameProperty), ex);
            }
        }
        #endregion

        #endregion
    }
}
