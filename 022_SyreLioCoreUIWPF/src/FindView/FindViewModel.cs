namespace SyreLio.Core.UI.WPF.FindView
{
    using SyreLio.Core.Base;
    using SyreLio.Core.Base.Collections;

    /// <summary>
    /// What the find dialog edits: the text to search, the earlier searches, case sensitivity and
    /// where to search.
    /// </summary>
    public class FindViewModel : ObservableObject
    {
        private string _currentSearch;
        private SerializableList<string> _historyList;
        private bool _caseSens;
        private SearchLocation _location;

        public string CurrentSearch
        {
            get { return _currentSearch; }
            set
            {
                _currentSearch = value;
                RaisePropertyChanged("CurrentSearch");
            }
        }

        public SerializableList<string> HistoryList
        {
            get { return _historyList; }
            set
            {
                _historyList = value;
                RaisePropertyChanged("HistoryList");
            }
        }

        public bool CaseSens
        {
            get { return _caseSens; }
            set
            {
                _caseSens = value;
                RaisePropertyChanged("CaseSens");
            }
        }

        public SearchLocation Location
        {
            get { return _location; }
            set
            {
                _location = value;
                RaisePropertyChanged("Location");
            }
        }
    }
}
