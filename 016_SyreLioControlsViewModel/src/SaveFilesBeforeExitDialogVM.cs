/*
 * Backs a dialog that lists unsaved files grouped by tool and records whether the user chose to
 * save or discard them. ApplyTree converts the dictionary into an ExitRepository of categories and
 * file items. ExitTreeModel then builds the nodes, this class copies its RootNodes, and every
 * top-level node is expanded. The two relay commands do nothing but set the SaveCommand flag: true
 * for save, false for discard. Both commands can always run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Tools.Model;
using GalaSoft.MvvmLight.Command;
using Common.Logging;
using SyreLio.Controls.ViewModel.Properties;

namespace SyreLio.Controls.ViewModel
{
    public class SaveFilesBeforeExitDialogVM : INotifyPropertyChanged
    {
        private ReadOnlyCollection<TreeNodeViewModel> _rootNodes;
        private RelayCommand _saveCommand;
        private RelayCommand _discardCommand;

        public SaveFilesBeforeExitDialogVM()
        {
            _saveCommand = new RelayCommand(OnSaveBtnCommand, CanSaveBtnCommand);
            _discardCommand = new RelayCommand(OnDiscardBtnCommand, CanDiscardBtnCommand);
        }

        public RelayCommand SaveBtnCommand
        {
            get { return _saveCommand; }
            private set { _saveCommand = value; }
        }

        public RelayCommand DiscardBtnCommand
        {
            get { return _discardCommand; }
            private set { _discardCommand = value; }
        }

        /// <summary>
        /// Defaults to false, the same value the discard command sets, until either command runs.
        /// </summary>
        public bool SaveCommand { get; set; }


        /// <summary>
        /// Returns the nodes connected directly to the root node.
        /// </summary>
        public ReadOnlyCollection<TreeNodeViewModel> RootNodes
        {
            get
            {
                return _rootNodes;
            }
            set
            {
                _rootNodes = value;
                OnPropertyChanged("RootNodes");
            }
        }

        /// <summary>
        /// Each dictionary key becomes one category named after the tool's DisplayName, and each
        /// file in its list becomes one leaf in list order. For example, two tools with 3 and 1
        /// unsaved files give two root nodes with 3 and 1 children.
        /// </summary>
        public void ApplyTree(Dictionary<IToolModel, List<FileModel>> unSavedFiles)
        {
            // A fresh model and repository are built on each call, so calling again replaces the
            // whole tree and raises RootNodes once.
            var exitTreeModel = new ExitTreeModel();
            var exitRepository = new ExitRepository();

            foreach (var tool in unSavedFiles.Keys)
            {
                var category = new ExitCategory();
                category.Name = tool.DisplayName;
                // Items gets a new list here, and the inner loop fills it.
                category.Items = new List<IExitItem>();
                exitRepository.Categories.Add(category);
                foreach (var file in unSavedFiles[tool])
                {
                    // Files that cannot be saved are still listed, with the resource message
                    // appended in parentheses, e.g. "a.txt (message)".
                    var item = new ExitName(file.CanBeSaved ? file.FileName : string.Format("{0} ({1})", file.FileName, Resources.FileCannotBeSaveMessage));
                    category.Items.Add(item);

                }
            }
            // Setting Repository is what builds the nodes, so RootNodes must be read after this
            // assignment.
            exitTreeModel.Repository = exitRepository;
            RootNodes = exitTreeModel.RootNodes;

            foreach (var node in RootNodes)
            {
                // Roots have no parent, so the upward expansion in IsExpanded stops here and only
                // the category level opens.
                node.IsExpanded = true;
            }
        }

        private void OnSaveBtnCommand()
        {
            SaveCommand = true;
        }

        /// <summary>
        /// Returns true unconditionally, like CanDiscardBtnCommand, so neither button is ever
        /// disabled.
        /// </summary>
        private bool CanSaveBtnCommand()
        {
            return true;
        }

        private void OnDiscardBtnCommand()
        {
            SaveCommand = false;
        }

        private bool CanDiscardBtnCommand()
        {
            return true;
        }

        #region INotifyPropertyChanged Member
        public event PropertyChangedEventHandler PropertyChanged;

        private static readonly ILog Log = LogManager.GetLogger(typeof(SaveFilesBeforeExitDialogVM));

        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                // Subscriber exceptions are logged here, so the RootNodes setter called from
                // ApplyTree still returns normally.
                Log.Error($"Exception in OnPropertyChanged({name})", ex);
            }
        }
        #endregion
    }
}
