/*
 * Toggle button toolbar item that keeps separate icon and tooltip values for its checked state.
 * CheckedMemberPath and IsEnabledMemberPath hold member path strings for binding the checked and
 * enabled state, and each setter raises a change notification. When no checked-state value is set,
 * the unchecked IconPath or ToolTip is returned in its place.
 */
namespace SyreLio.View.Model.Toolbar
{
    public class ToolbarToggleButtonVM : ToolbarItemVM
    {
        private string _checkedIconPath;
        private string _checkedToolTip;
        private string _checkedMemberPath;
        private string _isEnabledMemberPath;

        public string CheckedIconPath
        {
            // A null or empty checked icon falls back to IconPath, so a button needs only one
            // icon.
            get { return string.IsNullOrEmpty(_checkedIconPath) ? IconPath : _checkedIconPath; }
            set { _checkedIconPath = value; RaisePropertyChanged("CheckedIconPath"); }
        }

        public string CheckedToolTip
        {
            get { return string.IsNullOrEmpty(_checkedToolTip) ? ToolTip : _checkedToolTip; }
            set { 
                // Unlike the other setters here, this one raises a change notification only when
                // the value actually differs.
                if (_checkedToolTip != value)
                {
                    _checkedToolTip = value;
                    RaisePropertyChanged("CheckedToolTip");
                }
            }
        }

        public string CheckedMemberPath
        {
            get { return _checkedMemberPath; }
            set
            {
                _checkedMemberPath = value;
                RaisePropertyChanged("CheckedMemberPath");
            }
        }

        public string IsEnabledMemberPath
        {
            get { return _isEnabledMemberPath; }
            set
            {
                _isEnabledMemberPath = value;
                RaisePropertyChanged("IsEnabledMemberPath");
            }
        }
    }
}
