/*
 * View model for a perspective button panel: one displayed view plus a list of other views, with
 * change notification so bindings update when either is reassigned.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SyreLio.Ribbons.ViewModel.PerspectiveButtonPanels
{
    public class MainViewVM : INotifyPropertyChanged
    {
        ViewVM _displayView;
        List<ViewVM> _otherViews;

        #region Public properties


        public ViewVM DisplayView
        {
            get 
            { 
                return _displayView; 
            }
            set 
            { 
                _displayView = value;
                OnPropertyChanged("DisplayView");
            }
        }
        public List<ViewVM> OtherViews
        {
            get 
            { 
                return _otherViews; 
            }
            set 
            {
                _otherViews = value;
                OnPropertyChanged("OtherViews");
                // HasDropDownItems is derived from OtherViews, so it is raised here. Adding to or
                // removing from the existing list in place raises neither notification.
                OnPropertyChanged("HasDropDownItems");
            }
        }

        public bool HasDropDownItems
        {
            // True only for a non-null list with at least one item; null and empty both give
            // false.
            get { return OtherViews != null && OtherViews.Count > 0; }
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event 
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
