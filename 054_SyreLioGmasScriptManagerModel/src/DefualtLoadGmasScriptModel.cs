/*
 * Stores a script file name, its folder, a script model and a saved flag, and joins folder and
 * name into a load path. Only GmasFileName raises PropertyChanged, so bound views don't refresh
 * when the other properties change.
 */
using System.ComponentModel;
namespace SyreLio.GmasScriptManager.Model
{
    public class DefualtLoadGmasScriptModel : INotifyPropertyChanged
    {
        #region -----Properties-----

        private string gmasFileName;

        public string GmasFileName
        {
            get { return gmasFileName; }
            set
            {
                gmasFileName = value;
                OnPropertyChanged("GmasFileName");
            }
        }

        public GmasScriptModel GmasScriptModel { get; set; }

        /// <summary>
        /// Empty unless both parts are set, e.g. folder "scripts" and name "a" give "scripts\a".
        /// </summary>
        public string DefualtLoadPath { get { return (!string.IsNullOrEmpty(GmasFileName) && !string.IsNullOrEmpty(GmasPath)) ? (GmasPath + @"\" + GmasFileName) : string.Empty; } }

        public string GmasPath { get; set; }

        public bool IsSavedFile { get; set; }
        #endregion
        public DefualtLoadGmasScriptModel()
        {

        }
        #region -----INotifyPropertyChanged-----
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // The event is null when no handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
