using System;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Find
{
    /// <summary>
    /// Find in a program, or in its whole project.
    /// </summary>
    public class ProgramFindModel : ExtendedFindModel
    {
        private ScopeForFinding scopeForFinding;

        public ProgramFindModel(bool immediately = false, string title = "")
            : base(immediately, title)
        {
        }

        public ProgramFindModel(Action<string> findAction, Action<string> nextAction, Action<string> prevAction,
            string findWhat, ScopeForFinding scope, bool caseSensitive = false, bool wholeWord = false, bool immediately = false, string title = "")
            : base(findAction, nextAction, prevAction, findWhat, caseSensitive, wholeWord, immediately, title)
        {
            scopeForFinding = scope;
        }

        public ScopeForFinding ScopeForFinding
        {
            get { return scopeForFinding; }
            set
            {
                scopeForFinding = value;
                OnPropertyChanged("ScopeForFinding");
            }
        }
    }
}
