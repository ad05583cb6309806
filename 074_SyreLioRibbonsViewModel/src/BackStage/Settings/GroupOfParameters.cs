using System.Collections.ObjectModel;
using System.ComponentModel;

using SyreLio.Settings.Model;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    /// <summary>
    /// Defines a group of <see cref="GdiParameter"/>.
    /// </summary>
    public class GroupOfParameters : ObservableCollection<GdiParameter>
    {
        #region Constructor

        /// <summary>
        /// Creates the new instance of <see cref="GroupOfParameters"/>.
        /// </summary>
        /// <param name="name">Name of the group.</param>
        public GroupOfParameters(string name)
        {
            // The setter raises PropertyChanged here, but no binding can be attached yet during
            // construction.
            Name = name;
        }

        #endregion

        #region Properties

        private string _name;
        /// <summary>
        /// Name of the group.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // ObservableCollection's PropertyChanged covers only Count and the indexer, so
                // this raise is what notifies bindings to the group name.
                OnPropertyChanged(new PropertyChangedEventArgs("Name"));
            }
        }
        #endregion
    }
}
