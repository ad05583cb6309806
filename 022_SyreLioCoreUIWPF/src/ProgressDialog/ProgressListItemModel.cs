/*
 * Holds one status line for a progress list: a text plus a StatusDescriptionType saying how it is
 * shown (Text by default). Both setters raise PropertyChanged so a WPF binding can refresh. They
 * raise it on every assignment, even when the value is unchanged. Any exception thrown by a
 * handler is logged instead of reaching the caller.
 */
namespace SyreLio.Core.UI.WPF.ProgressDialog
{
    using System.ComponentModel;

    using Common.Logging;

    public class ProgressListItemModel : INotifyPropertyChanged
    {
        #region Constants and Fields

        private static readonly ILog log = LogManager.GetLogger(typeof(ProgressListItemModel));

        private StatusDescriptionType _statusDescriptionType = StatusDescriptionType.Text;

        private string _statusDescription;

        #endregion

        #region Constructors and Destructors

        public ProgressListItemModel()
        {
        }

        public ProgressListItemModel(string description)
        {
            this.StatusDescripton = description;
        }

        public ProgressListItemModel(string description, StatusDescriptionType descreptionType)
        {
            this.StatusDescripton = description;
            this.StatusDescriptionType = descreptionType;
        }
        #endregion

        #region Public Properties

        public string StatusDescripton
        {
            get
            {
                return this._statusDescription;
            }

            set
            {
                if (this._statusDescription != value)
                {
                    this._statusDescription = value;
                }

                // Raised outside the equality check, so assigning the same string again still
                // notifies bound views.
                this.OnPropertyChanged("StatusDescripton");
            }
        }

        public StatusDescriptionType StatusDescriptionType
        {
            get
            {
                return this._statusDescriptionType;
            }

            set
            {
                if (this._statusDescriptionType != value)
                {
                    this._statusDescriptionType = value;
                }

                // Same rule as the description: every assignment notifies, changed or not.
                this.OnPropertyChanged("StatusDescriptionType");
            }
        }

        #endregion

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Logs any exception from a subscriber with the property name so a faulty handler cannot
        /// fail the setter; handlers after the failing one in the invocation list are not called.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            try
            {
                // With no subscribers nothing is raised; in the constructors the event is still
                // unset, so their assignments notify nobody.
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (System.Exception ex)
            {
                log.Error(string.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }

        #endregion
    }
}
