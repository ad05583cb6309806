/*
 * Adds match-case and whole-word flags to the find model; in immediate mode, changing either flag
 * reruns the find handler with the current pattern.
 */
using System;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Find
{
    public class ExtendedFindModel : BaseFindModel
    {
        #region Members

        private bool matchCase;
        private bool matchWholeWord;

        #endregion

        #region Constructors

        public ExtendedFindModel(bool immediately = false, string title = "")
            : base(immediately, title)
        {
        }

        /// <summary>
        /// Chains to the short constructor, so the handlers are assigned here; the flags are set
        /// before FindPattern, so in immediate mode each flag setter first calls the find handler
        /// with a null pattern, and then the FindPattern assignment searches with both flags in
        /// place.
        /// </summary>
        public ExtendedFindModel(Action<string> findAction, Action<string> nextAction, Action<string> prevAction,
            string findWhat, bool caseSensitive = false, bool wholeWord = false, bool immediately = false, string title = "")
            : this(immediately, title)
        {
            FindAction = findAction;
            NextAction = nextAction;
            PrevAction = prevAction;
            MatchCase = caseSensitive;
            MatchWholeWord = wholeWord;
            FindPattern = findWhat;  // Should assign after handlers, because it can handle find immediately
        }

        #endregion

        #region Properties

        public bool MatchCase
        {
            get
            {
                return matchCase;
            }
            set
            {
                // There is no change check, so any assignment raises the notification and, in
                // immediate mode, searches again.
                matchCase = value;
                OnPropertyChanged("MatchCase");
                
                // Find immediately
                if (FindImmediately)
                {
                    OnFind(FindPattern);
                }
            }
        }
        
        public bool MatchWholeWord
        {
            get
            {
                return matchWholeWord;
            }
            set
            {
                // Same as MatchCase: any assignment, even of the same value, notifies and may
                // rerun the find.
                matchWholeWord = value;
                OnPropertyChanged("MatchWholeWord");
                
                // Find immediately
                if (FindImmediately)
                {
                    OnFind(FindPattern);
                }
            }
        }
        #endregion
    }
}
