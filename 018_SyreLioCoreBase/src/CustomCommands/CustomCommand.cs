namespace SyreLio.Core.Base.CustomCommands
{
    /// <summary>
    /// One saved terminal command: its number in the list, name, body (the text sent) and
    /// comment, and whether it is selected in the list.
    /// </summary>
    public class CustomCommand : ObservableObject
    {
        private string _commandName = string.Empty;
        private string _commandBody = string.Empty;
        private string _commandComment = string.Empty;
        private bool _isSelected;

        /// <summary>
        /// For reading from settings files.
        /// </summary>
        public CustomCommand()
        {
        }

        public CustomCommand(int index)
        {
            Index = index;
        }

        /// <summary>
        /// A copy of another command, selection included.
        /// </summary>
        public CustomCommand(CustomCommand other)
        {
            Index = other.Index;
            _commandName = other.CommandName;
            _commandBody = other.CommandBody;
            _commandComment = other.CommandComment;
            _isSelected = other.IsSelected;
        }

        public int Index { get; set; }

        public string CommandName
        {
            get { return _commandName; }
            set
            {
                _commandName = value;
                RaisePropertyChanged("CommandName");
            }
        }

        public string CommandBody
        {
            get { return _commandBody; }
            set
            {
                _commandBody = value;
                RaisePropertyChanged("CommandBody");
            }
        }

        public string CommandComment
        {
            get { return _commandComment; }
            set
            {
                _commandComment = value;
                RaisePropertyChanged("CommandComment");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public void Set(string name, string body, string comment = "")
        {
            CommandName = name;
            CommandBody = body;
            CommandComment = comment;
        }
    }
}
