/*
 * Backs a find bar. Its Find, Next and Prev commands pass their command parameter, cast to string,
 * to caller-supplied Action<string> handlers, and a null handler makes the command do nothing. The
 * bound pattern and title raise change notifications. When FindImmediately is on, every assignment
 * to FindPattern runs the find handler straight away.
 */
using System;
using System.ComponentModel;
using Microsoft.Practices.Prism.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Find
{
    public class BaseFindModel : INotifyPropertyChanged
    {
        #region Constants

        public const string FindTitleTag = "Find All";
        public const string ReplaceTitleTag = "Replace All";

        #endregion

        #region Members

        private string findTitle;
        private string findPattern;
        private bool findImmediately;

        #region Handlers

        /// <summary>
        /// Public fields that can be swapped at any time; each command handler reads them when it
        /// runs.
        /// </summary>
        public Action<string> FindAction;
        public Action<string> NextAction;
        public Action<string> PrevAction;

        #endregion

        #endregion

        #region Constructors

        public BaseFindModel(bool immediately = false, string title = "")
        {
            // A null or empty title falls back to the resource default.
            FindTitle = String.IsNullOrEmpty(title) ? Resources.BaseFindModel_BaseFindModel_Title_Find : title;

            FindCommand = new DelegateCommand<object>(OnFind);
            NextCommand = new DelegateCommand<object>(OnNext);
            PrevCommand = new DelegateCommand<object>(OnPrev);
            // No pattern is set at this point, so turning immediate mode on here runs no search.
            FindImmediately = immediately;
        }

        public BaseFindModel(Action<string> findAction, Action<string> nextAction, Action<string> prevAction, string findWhat, bool immediately = false, string title = "")
            :this(immediately, title)
        {
            FindAction = findAction;
            NextAction = nextAction;
            PrevAction = prevAction;
            FindPattern = findWhat;  // Should assign after handlers, because it can handle find immediately
        }

        #endregion

        #region Properties

        public bool FindImmediately
        {
            get
            {
                return findImmediately;
            }
            set
            {
                findImmediately = value;
                OnPropertyChanged("FindImmediately");
            }
        }
        public string FindPattern
        {
            get
            {
                return findPattern;
            }
            set
            {
                // There is no equality check, so assigning the same pattern again still raises the
                // notification and, in immediate mode, searches again.
                findPattern = value;
                OnPropertyChanged("FindPattern");
                if (FindImmediately)
                {
                    OnFind(findPattern);
                }
            }
        }
        public string FindTitle
        {
            get
            {
                return findTitle;
            }
            set
            {
                findTitle = value;
                OnPropertyChanged("FindTitle");
            }
        }
        
        #endregion

        #region Commands

        /// <summary>
        /// The setter is protected so subclasses can replace a command.
        /// </summary>
        public DelegateCommand<object> FindCommand { get; protected set; }
        public DelegateCommand<object> NextCommand { get; protected set; }
        public DelegateCommand<object> PrevCommand { get; protected set; }

        #endregion

        #region Commands handlers

        /// <summary>
        /// A command parameter that is not a string reaches the handler as null.
        /// </summary>
        protected virtual void OnFind(object obj)
        {
            if (FindAction != null)
            {
                FindAction(obj as string);
            }
        }

        protected virtual void OnNext(object obj)
        {
            if (NextAction != null)
            {
                NextAction(obj as string);
            }
        }

        protected virtual void OnPrev(object obj)
        {
            if (PrevAction != null)
            {
                PrevAction(obj as string);
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
