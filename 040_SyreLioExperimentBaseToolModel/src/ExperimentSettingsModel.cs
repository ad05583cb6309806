using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using SyreLio.Target.Model;

namespace SyreLio.ExperimentBaseTool.Model
{
    /// <summary>
    /// Class that holds experiment settings
    /// </summary>
    public class ExperimentSettingsModel : INotifyPropertyChanged
    {
        #region members

        /// <summary>
        /// Hold the full filename in which the experiment is stored
        /// </summary>
        private string experimentPath;

        /// <summary>
        /// Holds the dictionary that associate between target and AxisMotionParams model
        /// </summary>
        private Dictionary<ITargetModel, AxisMotionParams> axesMotionParamsDic = new Dictionary<ITargetModel, AxisMotionParams>();

        /// <summary>
        /// Holds the collection of the experiment steps
        /// </summary>
        private BetterObservableCollection<ExpStepModel> experimentSteps = new BetterObservableCollection<ExpStepModel>();

        /// <summary>
        /// List of available BaseTargets
        /// </summary>
        private BetterObservableCollection<ITargetModel> baseTargets;

        /// <summary>
        /// View of the available BaseTargets
        /// </summary>
        private ICollectionView baseTargetsView;

        /// <summary>
        /// List of available ExperimentBaseTargets
        /// </summary>
        private ObservableCollection<ExperimentBaseTarget> flatBaseTargets;

        /// <summary>
        /// View of the available ExperimentBaseTargets
        /// </summary>
        private ICollectionView flatBaseTargetsView;

        /// <summary>
        /// Hold the value of the dwell time for each step in the experiment
        /// </summary>
        private uint dwellTime;

        /// <summary>
        /// Event occurred when test list is needed to refresh (all tests were deleted or new tests added)
        /// </summary>
        public event EventHandler NeedRefreshTestsList;
        #endregion

        #region Properties

        /// <summary>
        /// The filename in which the experiment is stored
        /// </summary>
        public string ExperimentPath
        {
            get { return this.experimentPath; }
            set
            {
                if (this.experimentPath != value)
                {
                    this.experimentPath = value;
                    this.OnPropertyChanged("ExperimentPath");
                }
            }
        }

        /// <summary>
        /// List of available BaseTargets
        /// </summary>
        public BetterObservableCollection<ITargetModel> BaseTargets
        {
            get { return this.baseTargets; }
            private set
            {
                if (this.baseTargets != value)
                {
                    this.baseTargets = value;

                    // The view is rebuilt before BaseTargets is announced, so handlers reacting to
                    // that change already find the matching BaseTargetsView.
                    this.RefreshBaseTargetsView();
                    this.OnPropertyChanged("BaseTargets");
                }
            }
        }

        /// <summary>
        /// View of the available BaseTargets
        /// </summary>
        public ICollectionView BaseTargetsView
        {
            get { return this.baseTargetsView; }
            private set
            {
                this.baseTargetsView = value;
                this.OnPropertyChanged("BaseTargetsView");
            }
        }

        /// <summary>
        /// List of available ExperimentBaseTargets
        /// </summary>
        public ObservableCollection<ExperimentBaseTarget> FlatBaseTargets
        {
            get { return this.flatBaseTargets; }
            private set
            {
                if (this.flatBaseTargets != value)
                {
                    this.flatBaseTargets = value;
                                        
                    this.RefreshFlatBaseTargetsView();
                    this.OnPropertyChanged("FlatBaseTargets");
                }
            }
        }

        /// <summary>
        /// View of the available ExperimentBaseTargets
        /// </summary>
        public ICollectionView FlatBaseTargetsView
        {
            get { return this.flatBaseTargetsView; }
            private set
            {
                this.flatBaseTargetsView = value;
                this.OnPropertyChanged("FlatBaseTargetsView");
            }
        }

        /// <summary>
        /// Holds the dictionary that associate between target and AxisMotionParams model
        /// </summary>
        public Dictionary<ITargetModel, AxisMotionParams> AxesMotionParamsDic
        {
            get { return this.axesMotionParamsDic; }
            set
            {
                if (this.axesMotionParamsDic != value)
                {
                    this.axesMotionParamsDic = value;
                    this.OnPropertyChanged("AxesMotionParamsDic");
                }
            }
        }

        /// <summary>
        /// Holds the collection of the experiment steps
        /// </summary>
        public BetterObservableCollection<ExpStepModel> ExperimentSteps
        {
            get { return this.experimentSteps; }
            set
            {
                if (this.experimentSteps != value)
                {
                    this.experimentSteps = value;
                    this.OnPropertyChanged("ExperimentSteps");
                }
            }
        }

        /// <summary>
        /// Dwell time for each step in the experiment
        /// </summary>
        public uint DwellTime
        {
            // Being uint, the dwell time is never negative; zero is accepted.
            get { return dwellTime; }
            set 
            {
                if (dwellTime != value)
                {
                    dwellTime = value;
                    this.OnPropertyChanged("DwellTime");
                }
            }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ExperimentSettingsModel()
        {
            // Both collections are assigned through the private setters so their sorted views
            // exist once construction ends.
            this.BaseTargets = new BetterObservableCollection<ITargetModel>();
            this.FlatBaseTargets = new ObservableCollection<ExperimentBaseTarget>();
        }

        private void RefreshBaseTargetsView()
        {
            if (this.BaseTargets != null)
            {
                // GetDefaultView returns the view shared by every binding to this collection that
                // doesn't name its own view, so the sorting below applies to all of them.
                this.BaseTargetsView = CollectionViewSource.GetDefaultView(this.BaseTargets);
                // Sort descriptions are added, not replaced; running this again on the same
                // collection adds a second Name sort. The string must match a property name on the
                // items.
                this.BaseTargetsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

				this.BaseTargetsView.Refresh();
            }
            else
            {
                // A null collection gives a null view rather than a view over nothing.
                this.BaseTargetsView = null;
            }
        }

        private void RefreshFlatBaseTargetsView()
        {
            if (this.flatBaseTargets != null)
            {
                this.FlatBaseTargetsView = CollectionViewSource.GetDefaultView(this.FlatBaseTargets);
                // Order matters: ParentGroup is the primary key, KinematicName breaks ties within
                // a group, and Target.Name breaks ties within a kinematic.
                this.FlatBaseTargetsView.SortDescriptions.Add(new SortDescription("ParentGroup", ListSortDirection.Ascending));
                this.FlatBaseTargetsView.SortDescriptions.Add(new SortDescription("KinematicName", ListSortDirection.Ascending));
                // A property path through Target, so the items' Target must expose Name.
                this.FlatBaseTargetsView.SortDescriptions.Add(new SortDescription("Target.Name", ListSortDirection.Ascending));

                this.FlatBaseTargetsView.Refresh();
            }
            else
            {
                this.flatBaseTargets = null;
            }
        }

        /// <summary>
        /// Raise event that test list should be refreshed
        /// </summary>
        public void RaiseNeedRefreshTestsList()
        {
            if (this.NeedRefreshTestsList != null)
            {
                this.NeedRefreshTestsList(this, EventArgs.Empty);
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
