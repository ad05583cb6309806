using System;
using Microsoft.Practices.Prism.Commands;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Find
{
    /// <summary>
    /// Find and replace in a program, a graphic or a project. Replacing is offered only while the
    /// project can be changed.
    /// </summary>
    public class ProgramFindReplaceModel : ProgramFindModel
    {
        private string replacePattern;
        private bool canReplace;

        public Action<Tuple<string, string>> ReplaceAllAction;
        public Action<Tuple<string, string>> ReplaceAction;

        public ProgramFindReplaceModel(Action<string> findAction, Action<string> nextAction, Action<string> prevAction,
            Action<Tuple<string, string>> replaceAllAction, Action<Tuple<string, string>> replaceAction,
            string findWhat, string replaceWith, ScopeForFinding scope, bool caseSensitive, bool wholeWord,
            bool immediately, bool readOnly, string language)
            : base(findAction, nextAction, prevAction, findWhat, scope, caseSensitive, wholeWord, immediately)
        {
            ReplaceAllAction = replaceAllAction;
            ReplaceAction = replaceAction;
            ReplacePattern = replaceWith;
            CanReplace = !readOnly;
            Language = language;

            ReplaceCommand = new DelegateCommand<object>(OnReplace);
            ReplaceAllCommand = new DelegateCommand<object>(OnReplaceAll);
        }

        /// <summary>
        /// The language of what is searched, empty for a project.
        /// </summary>
        public string Language { get; private set; }

        public string ReplacePattern
        {
            get { return replacePattern; }
            set
            {
                replacePattern = value;
                OnPropertyChanged("ReplacePattern");
            }
        }

        public bool CanReplace
        {
            get { return canReplace; }
            set
            {
                canReplace = value;
                OnPropertyChanged("CanReplace");
            }
        }

        public DelegateCommand<object> ReplaceCommand { get; protected set; }
        public DelegateCommand<object> ReplaceAllCommand { get; protected set; }

        /// <summary>
        /// Replaces the current pattern by the replacement, once.
        /// </summary>
        protected virtual void OnReplace(object obj)
        {
            if (CanReplace && ReplaceAction != null)
            {
                ReplaceAction(Tuple.Create(FindPattern, ReplacePattern));
            }
        }

        /// <summary>
        /// Replaces every occurrence of the current pattern by the replacement.
        /// </summary>
        protected virtual void OnReplaceAll(object obj)
        {
            if (CanReplace && ReplaceAllAction != null)
            {
                ReplaceAllAction(Tuple.Create(FindPattern, ReplacePattern));
            }
        }
    }
}
