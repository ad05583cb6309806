/*
 * Backs an event-log ribbon tab. It holds the search text, the search options and a list of past
 * search terms, and it exposes commands that navigate, search, configure, save and load through a
 * MaestroEventLoggerToolModel. The model arrives through ToolModel, which also hands it to the
 * start, stop and clear commands. The relay commands read the model from the field each time they
 * run. Prev and Next search when search text is present and otherwise step the selection by one
 * line. Pressing Return in the search box acts as Next.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SyreLio.GMASEventLogger.ViewModel.Commands;
using SyreLio.Ribbons.Core.ViewModel;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
	/// <summary>
	///     Represents the Maestro event log ribbon view model.
	/// </summary>
	public class MaestroEventLoggerRibbonVM : RibbonViewModelBase, IToolRibbonTab
	{
		#region Fields

		/// <summary>
		/// History of search terms used by Prev and Next. It only grows, and a term is added only
		/// if an equal string is not already present.
		/// </summary>
		private ObservableCollection<string> _searchItems = new ObservableCollection<string>();
		private GMASEventLogger.ViewModel.MaestroEventLoggerToolModel _gmasEventLoggerToolModel;

		private string _searchText;
		private bool _wholeWordSearch;
		private bool _matchCaseSearch;

		#endregion

		#region IToolRibbonTab

		public global::SyreLio.Tools.Model.IToolModel ToolModel
		{
			get { return _gmasEventLoggerToolModel; }
			set
			{
				// The "as" conversion gives null for any other IToolModel type, so ToolModel then
				// reads back null and both navigation guards return false.
				_gmasEventLoggerToolModel = value as GMASEventLogger.ViewModel.MaestroEventLoggerToolModel;

				// When null is assigned, the start, stop and clear commands keep whatever model
				// they were last given.
				if (_gmasEventLoggerToolModel != null)
				{
					DeactivateCommand.ToolModel = _gmasEventLoggerToolModel;
					ActivateCommand.ToolModel = _gmasEventLoggerToolModel;
                    ClearCommand.ToolModel = _gmasEventLoggerToolModel;
				}

				// Raised on every assignment, even when the same model is set again.
				OnPropertyChanged("ToolModel");
			}
		}

		#endregion

		#region Properties

		/// <summary>
		///     Gets or sets search text
		/// </summary>
		public string SearchText
		{
			get { return _searchText; }
			set
			{
				_searchText = value;
				OnPropertyChanged("SearchText");
			}
		}

		public ObservableCollection<string> SearchItems
		{
			get { return _searchItems; }
			set
			{
				_searchItems = value;
				OnPropertyChanged("SearchItems");
			}
		}

		/// <summary>
		///     Gets or sets whole word search option
		/// </summary>
		public bool WholeWordSearch
		{
			get { return _wholeWordSearch; }
			set { _wholeWordSearch = value; }
		}

		/// <summary>
		///     Gets or sets match case search option
		/// </summary>
		public bool MatchCaseSearch
		{
			get { return _matchCaseSearch; }
			set { _matchCaseSearch = value; }
		}

		/// <summary>
		///     Gets the deactivate command
		/// </summary>
		public StopCommand DeactivateCommand { get; set; }

		/// <summary>
		///     Gets the activate command
		/// </summary>
		public StartCommand ActivateCommand { get; set; }

		/// <summary>
		///     Gets the clear command
		/// </summary>
		public ClearCommand ClearCommand { get; set; }

		/// <summary>
		///     Gets the previous command
		/// </summary>
		public RelayCommand PrevCommand { get; set; }

		/// <summary>
		///     Gets the next command
		/// </summary>
		public RelayCommand NextCommand { get; set; }

		/// <summary>
		///     Gets the configure colors command
		/// </summary>
		public RelayCommand ConfigureColorsCommand { get; set; }

		/// <summary>
		///     Gets the configure event filters command
		/// </summary>
		public RelayCommand ConfigureEventFiltersCommand { get; set; }

		/// <summary>
		///		Gets the online mode command
		/// </summary>
		public RelayCommand OnlineModeCommand { get; set; }

		/// <summary>
		///     Gets the save command
		/// </summary>
		public RelayCommand SaveCommand { get; set; }

		/// <summary>
		///     Gets the load command
		/// </summary>
		public RelayCommand LoadCommand { get; set; }
        public RelayCommand<KeyEventArgs> TextBoxKeyDownCommand { get; set; }
		#endregion

		#region Construction

		/// <summary>
		///     Initializes a new instance of the <see cref="SyreLio.Ribbons.ViewModel.RibbonTabs.MaestroEventLoggerRibbonVM" /> class.
		/// </summary>
		public MaestroEventLoggerRibbonVM()
		{
			// Only the three typed commands receive the model, through the ToolModel setter. The
			// relay commands below use the field directly, so they see model changes without being
			// rebuilt.
			DeactivateCommand = new StopCommand();
			ActivateCommand = new StartCommand();
			ClearCommand = new ClearCommand();
			PrevCommand = new RelayCommand(PrevExec, PrevCanExec);
			NextCommand = new RelayCommand(NextExec, NextCanExec);
			ConfigureColorsCommand = new RelayCommand(ConfigureColorsExec);
			ConfigureEventFiltersCommand = new RelayCommand(ConfigureEventFiltersExec);
			OnlineModeCommand = new RelayCommand(OnlineModeExec);
			SaveCommand = new RelayCommand(SaveExec);
            LoadCommand = new RelayCommand(LoadExec);
			TextBoxKeyDownCommand = new RelayCommand<KeyEventArgs>(TextBoxKeyDownExec);
		}

        #endregion

        #region Exec & CanExec
        /// <summary>
        /// With no model or no lines, this is always false. Without search text, it is false only
        /// at the first line. For example, with 5 lines and SelectedIndex 0 it is false for empty
        /// text, but true with text "err".
        /// </summary>
        private bool PrevCanExec()
        {
            if (_gmasEventLoggerToolModel == null ||
                _gmasEventLoggerToolModel.TableEventLoggerLineList.Count == 0 ||
                (String.IsNullOrEmpty(SearchText) && _gmasEventLoggerToolModel.SelectedIndex == 0) )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This mirrors PrevCanExec at the other end. With 5 lines, SelectedIndex 4 (Count - 1)
        /// disables Next only while the search text is empty.
        /// </summary>
        private bool NextCanExec()
        {
            if (_gmasEventLoggerToolModel == null ||
              _gmasEventLoggerToolModel.TableEventLoggerLineList.Count == 0 ||
              (String.IsNullOrEmpty(SearchText) && _gmasEventLoggerToolModel.SelectedIndex == _gmasEventLoggerToolModel.TableEventLoggerLineList.Count - 1))
            {
                return false;
            }

            return true;
        }

		private void PrevExec()
		{
			if (!String.IsNullOrEmpty(SearchText))
			{
				// String equality here is case-sensitive, so "Error" and "error" are stored as two
				// entries.
				if (!SearchItems.Contains(SearchText))
				{
					SearchItems.Add(SearchText);
				}
				// The model's parameter order is match case, then whole word.
				_gmasEventLoggerToolModel.SearchTextPrev(SearchText, MatchCaseSearch, WholeWordSearch);
			}
			else
			{
				// Without search text, this steps back one line. PrevCanExec keeps it from being
				// reached at index 0 through the command.
				_gmasEventLoggerToolModel.Prev();
			}
		}

		private void NextExec()
		{
			if (!String.IsNullOrEmpty(SearchText))
			{
				if (!SearchItems.Contains(SearchText))
				{
					SearchItems.Add(SearchText);
				}
				_gmasEventLoggerToolModel.SearchTextNext(SearchText, MatchCaseSearch, WholeWordSearch);
			}
			else
			{
				_gmasEventLoggerToolModel.Next();
			}
		}

		private void ConfigureColorsExec()
		{
			// Each run builds a new command object and passes the current model as its parameter.
			var command = new ConfigureColorsCommands();
			command.Execute(_gmasEventLoggerToolModel);
		}

		private void ConfigureEventFiltersExec()
		{
			var command = new ConfigureEventsFiltersCommands();
			command.Execute(_gmasEventLoggerToolModel);
		}

		private void OnlineModeExec()
		{
			// This only ever sets online mode on. Nothing in this class turns it off.
			_gmasEventLoggerToolModel.OnlineMode = true;
		}

        private void TextBoxKeyDownExec(KeyEventArgs e)
		{			
			// NextExec is called directly, not through NextCommand, so the command's CanExecute
			// check is repeated here by hand. That check also returns false when there is no
			// model.
			if (e.Key == Key.Return && NextCanExec())
			{
				NextExec();
			}
		}

		private void SaveExec()
		{
			var command = new SaveFileCommand();
			command.Execute(_gmasEventLoggerToolModel);
		}

		private void LoadExec()	
		{
			var command = new LoadFileCommand();
			command.Execute(_gmasEventLoggerToolModel);
		}
        #endregion
		#region RibbonViewModelBase

		public override string HelpKey
		{
			// This fixed key identifies the help topic for this tab.
			get { return "EASII_Infrastructure_Ribbon_MaestroEventLoggerTab"; }
		}

		#endregion
	}
}
