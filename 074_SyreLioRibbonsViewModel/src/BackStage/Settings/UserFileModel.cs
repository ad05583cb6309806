/*
 * Holds one file-location entry for a settings page: a description, a path value, whether that
 * path is an existing directory, a checked flag and a reflected property. Each setter stores its
 * value and raises PropertyChanged with the property's name, so bound views refresh. Setting Path
 * also recomputes IsPathValid first. Setting IsChecked also raises CheckedPath with the new flag
 * before its own notification.
 */
using System.ComponentModel;
using System.Reflection;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class UserFileModel :  INotifyPropertyChanged
    {

        #region Fields

        private string descripition;
        /// <summary>
        /// Typed as object, but only a string is tested as a directory. Any other value becomes
        /// null through "as", and Directory.Exists(null) returns false, so IsPathValid turns false.
        /// </summary>
        private object path;
        private bool isPathValid;
        private bool isChecked;
        private PropertyInfo filePropertyInfo;

        #endregion

        #region Properties
        public event CheckedPathEvent CheckedPath;

        public string Descripition
        {
            get { return descripition; }
            set { descripition = value; OnPropertyChanged("Descripition"); }
        }

        public object Path
        {
            get { return path; }
            set 
            { 
                // IsPathValid raises its notification before "Path" does.
                path = value; UpdateIsPathValid(); OnPropertyChanged("Path"); 
            }
        }

        /// <summary>
        /// Being public, it can re-check the disk without reassigning Path, for example after a
        /// directory is created.
        /// </summary>
        public void UpdateIsPathValid()
        {
            IsPathValid = System.IO.Directory.Exists(Path as string);
        }

        public bool IsPathValid
        {
            get { return isPathValid; }
            set { isPathValid = value;OnPropertyChanged("IsPathValid"); }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set 
            { 
                isChecked = value;
                // Fires on every assignment, even when the value is unchanged, and only when a
                // handler is attached.
                if(CheckedPath != null)
                {
                    CheckedPath(IsChecked);
                }
                OnPropertyChanged("IsChecked"); 
            }
        }



        public PropertyInfo FilePropertyInfo
        {
            get { return filePropertyInfo; }
            set { filePropertyInfo = value; OnPropertyChanged("FilePropertyInfo"); }
        }

        #endregion


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
