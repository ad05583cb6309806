using System;
using System.ComponentModel;
using Common.Logging;

namespace SyreLio.GMASEventLogger.Model.Data
{
    /// <summary>
    /// The filter parameters for event filtering
    /// </summary>
    public class MaestroFiltersData : INotifyPropertyChanged
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MaestroFiltersData));

        /// <summary>
        /// The name of maestro filters
        /// </summary>
        private string _nameMaestro;

        /// <summary>
        /// Select/deselect
        /// </summary>
        private bool _selectMaestro;

        /// <summary>
        /// Gets or sets the name maestro.
        /// </summary>
        /// <value>The name maestro.</value>
        public string NameMaestro
        {
            get { return _nameMaestro; }
            // The event is raised on every set, even when the new value equals the old one.
            set { _nameMaestro = value; OnPropertyChanged("NameMaestro"); }
        }

        /// <summary>
        /// Gets or sets the filter state.
        /// </summary>
        /// <value>The filter state.</value>
        public bool SelectMaestro
        {
            get { return _selectMaestro; }
            set { _selectMaestro = value; OnPropertyChanged("SelectMaestro"); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaestroFiltersData"/> class.
        /// </summary>
        public MaestroFiltersData()
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MaestroFiltersData"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="select">if set to <c>true</c> [select].</param>
        public MaestroFiltersData(string name, bool select)
        {
            // Setting through the properties raises PropertyChanged, but a new instance has no
            // subscribers yet, so nothing is notified.
            NameMaestro = name;
            SelectMaestro = select;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public  MaestroFiltersData Clone()
        {
            // The copy has the same name and selection but no subscribers.
            return new MaestroFiltersData(this.NameMaestro, this.SelectMaestro);
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                // A handler exception is logged, not rethrown, so the setter still completes with
                // the new value stored. Handlers after the failing one in the invocation list are
                // not called.
                try
                {
                    //raise the event
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
                catch (Exception e)
                {
                    //report the error
                    MaestroFiltersData.Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
                }
            }
        }
        #endregion
    }
}
