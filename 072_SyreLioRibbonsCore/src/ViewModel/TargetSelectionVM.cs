using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Target selection of a tool, shown in the target panel: the workspace's targets that match
    /// the selected filter, and the tool's selected target.
    /// </summary>
    public class TargetSelectionVM : INotifyPropertyChanged
    {
        #region Fields

        private IToolModel _toolModel;
        private FilterTargetItem _selectedFilter;
        private List<TargetModel> _targets = new List<TargetModel>();

        #endregion

        /// <summary>
        /// Offers every filter, all devices first, and follows the workspace's targets.
        /// </summary>
        public TargetSelectionVM()
        {
            Filters = Enum.GetValues(typeof(TargetsFilterEnum)).Cast<TargetsFilterEnum>().Select(filter => new FilterTargetItem(filter)).ToList();
            _selectedFilter = Filters[0];

            MainModel.Instance.Workspace.AddTargetEvent += Workspace_TargetsChanged;
            MainModel.Instance.Workspace.RemoveTargetEvent += Workspace_TargetsChanged;
            MainModel.Instance.Workspace.ChangeStatusEvent += Workspace_TargetsChanged;
        }

        #region Properties

        /// <summary>
        /// The tool whose target is selected.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (_toolModel != null)
                {
                    _toolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
                }

                _toolModel = value;

                if (_toolModel != null)
                {
                    _toolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
                }

                RefreshTargets();
                OnPropertyChanged("ToolModel");
                OnPropertyChanged("SelectedTarget");
            }
        }

        /// <summary>
        /// The filters offered in the filter menu.
        /// </summary>
        public List<FilterTargetItem> Filters { get; private set; }

        public FilterTargetItem SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                _selectedFilter = value;
                OnPropertyChanged("SelectedFilter");
                RefreshTargets();
            }
        }

        /// <summary>
        /// The workspace's targets that match the selected filter.
        /// </summary>
        public List<TargetModel> Targets
        {
            get { return _targets; }
        }

        /// <summary>
        /// The tool's selected target; null while there is no tool.
        /// </summary>
        public TargetModel SelectedTarget
        {
            get { return _toolModel == null ? null : _toolModel.SelectedTarget; }
            set
            {
                if (_toolModel != null)
                {
                    _toolModel.SelectedTarget = value;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the list of shown targets is rebuilt.
        /// </summary>
        public event EventHandler<TargetListEventArgs> TargetsListChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Selects the given filter in the filter menu.
        /// </summary>
        public void SelectFilter(TargetsFilterEnum filter)
        {
            SelectedFilter = Filters.First(item => item.Filter == filter);
        }

        private void RefreshTargets()
        {
            _targets = MainModel.Instance.Workspace.Targets.Where(target => FilterLogic.IsMatch(_selectedFilter.Filter, target)).ToList();
            OnPropertyChanged("Targets");

            if (TargetsListChanged != null)
            {
                TargetsListChanged(this, new TargetListEventArgs { NewList = _targets });
            }
        }

        private void Workspace_TargetsChanged(object sender, TargetModelEventArgs e)
        {
            RefreshTargets();
        }

        private void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            OnPropertyChanged("SelectedTarget");
        }

        #endregion
    }
}
