/*
 * Holds a path, a single-axis target model and the progress of an operation on them as a bindable
 * model. Only Percent, IsSucceeded and Error raise PropertyChanged, so views bound to them refresh
 * as those change.
 */
namespace SyreLio.Controls.Model
{
    using SyreLio.Target.Model.TargetDevices;
    using System.ComponentModel;

    public class UploadSingleAxisPersonalityModel : INotifyPropertyChanged
    {

        private string path;

        public string Path
        {
            get { return path; }
            // Path and Target raise no notification, so a bound view keeps showing their old
            // values after a change.
            set { path = value; }
        }

        private SingleAxisTargetModel target;

        public SingleAxisTargetModel Target
        {
            get { return target; }
            set { target = value; }
        }

        private int percent;

        public int Percent
        {
            get { return percent; }
            // No range is enforced, and the event fires on every assignment, even when the value
            // is unchanged.
            set { percent = value; NotifyPropertyChanged("Percent"); }
        }

        private bool isSucceeded;

        public bool IsSucceeded
        {
            get { return isSucceeded; }
            set { isSucceeded = value; NotifyPropertyChanged("IsSucceeded"); }
        }

        private string error;

        public string Error
        {
            get { return error; }
            set { error = value; NotifyPropertyChanged("Error"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            // When no handler is subscribed, raising is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
