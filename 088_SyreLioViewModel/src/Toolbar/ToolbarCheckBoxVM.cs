
namespace SyreLio.View.Model.Toolbar
{
    /// <summary>
    /// CheckBox toolbar item. Supports both Text in peferences (bind to Text) and CheckedMemberPath - to bind 
    /// to commands in viewer's AllCommands property (used for reflection).
    /// </summary>
    public class ToolbarCheckBoxVM : ToolbarItemVM
    {
        /// <summary>
        /// Holds the preference text shown beside the box; the setter raises Text only when the
        /// value actually changes.
        /// </summary>
        private string _text;
        private string _checkedMemberPath;

        public virtual string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Path used to bind the checked state by reflection; the setter raises the change even
        /// when the value is the same.
        /// </summary>
        public string CheckedMemberPath
        {
            get { return _checkedMemberPath; }
            set
            {
                _checkedMemberPath = value;
                RaisePropertyChanged("CheckedMemberPath");
            }
        }
    }
}
