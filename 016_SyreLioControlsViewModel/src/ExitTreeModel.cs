/*
 * Turns an exit repository into the read-only list of top-level tree nodes that a view binds to,
 * and raises PropertyChanged whenever that list is replaced. Setting Repository rebuilds
 * RootNodes. A null repository yields a one-node placeholder list, which is built once and then
 * reused. Otherwise there is one ExitTreeNodeModel per category, and each of those loads its own
 * nested items. Exceptions thrown by change subscribers are logged instead of propagated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Common.Logging;

namespace SyreLio.Controls.ViewModel
{
    public class ExitTreeModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds a single empty TreeNodeViewModel. It is created lazily on the first switch to a
        /// null repository and shared by every later switch.
        /// </summary>
        ReadOnlyCollection<TreeNodeViewModel> _dummyNodes;
        ExitRepository _repository;
        private static readonly ILog Log = LogManager.GetLogger(typeof(ExitTreeModel));

        #region Properties

        /// <summary>
        /// Get/set the exit repository.
        /// </summary>
        public ExitRepository Repository
        {
            get => _repository;
            set
            {
                // Assigning the same instance again changes nothing. Because the field starts
                // null, assigning null before any repository has been set also leaves RootNodes
                // null rather than the placeholder.
                if (_repository != value)
                {
                    _repository = value;
                    if (_repository == null)
                    {
                        if (_dummyNodes == null)
                        {
                            IList<TreeNodeViewModel> dummy = new List<TreeNodeViewModel>();
                            dummy.Add(new TreeNodeViewModel());
                            _dummyNodes = new ReadOnlyCollection<TreeNodeViewModel>(dummy);
                        }
                        RootNodes = _dummyNodes;
                    }
                    else
                    {
                        // Each category becomes a parentless ExitTreeNodeModel whose constructor
                        // builds the nested nodes. ToList takes a snapshot, so categories added
                        // later do not show until a different repository is assigned.
                        RootNodes = new ReadOnlyCollection<TreeNodeViewModel>(_repository.Categories.Select(child => new ExitTreeNodeModel(child)).ToList<TreeNodeViewModel>());
                    }
                }
            }
        }
        #endregion // Properties


        /// <summary>
        /// Returns the nodes connected directly to the root tree node.
        /// </summary>
        public ReadOnlyCollection<TreeNodeViewModel> RootNodes
        {
            get => _rootNodes;
            set
            {
                _rootNodes = value;
                // Raised on every assignment, even when the same list is set again.
                OnPropertyChanged("RootNodes");
            }
        }

        #region Fields
        private ReadOnlyCollection<TreeNodeViewModel> _rootNodes;
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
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
                // A failing subscriber is logged here, so the Repository setter that triggered the
                // notification still completes.
                Log.Error($"Exception in OnPropertyChanged({name})", ex);
            }
        }

        #endregion // INotifyPropertyChanged Members
    }
}
