/*
 * Holds the progress of an upload or download as a bindable model. Setting Progress,
 * IsProgressIndeterminate or Description calls OnPropertyChanged so bound views refresh, while End
 * and Status are stored without any event.
 */
using System.ComponentModel;

namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
    public class UpDownloadHandlingParamsModel : INotifyPropertyChanged
    {
         private int _progress;
         private bool _isProgressIndeterminate;
         private string _description;
         private UpDownloadStaus _status;

         public int Progress
         {
             get { return _progress; }
             set
             {
                 // Raises PropertyChanged on every assignment, even when the value is the same; no
                 // range is checked.
                 _progress = value;
                 OnPropertyChanged(nameof(Progress));
             }   
         }

         public bool IsProgressIndeterminate
         {
             get { return _isProgressIndeterminate; }
             set
             {
                 // Compares first, so setting the same flag again raises no event.
                 if (_isProgressIndeterminate != value)
                 {
                     _isProgressIndeterminate = value;
                     OnPropertyChanged(nameof(IsProgressIndeterminate));
                 }
             }
         }

         public string Description
         {
             get { return _description; }
             set
             {
                 _description = value;
                 OnPropertyChanged(nameof(Description));
             }
         }

         public bool End { get; set; }

         public UpDownloadStaus Status
         {
             get { return _status; }
             set
             {
                 // Raises no PropertyChanged, so listeners see a new status only when they read
                 // it.
                 _status = value;
             }
         }

         public event PropertyChangedEventHandler PropertyChanged;


         public void OnPropertyChanged(string propertyName)
         {
             if (PropertyChanged != null)
             {
                 PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
             }
         }
     }
}
