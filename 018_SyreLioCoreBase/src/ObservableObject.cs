using System;
using Microsoft.Practices.Prism.ViewModel;

namespace SyreLio.Core.Base
{
    /// <summary>
    /// Property changed event arguments extended by the <see cref="OldValue"/> of the changed property.
    /// </summary>
    public class ExPropertyChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs
    {
        public object OldValue { get; set; }

        /// <summary>
        /// The old value is stored as given, so null is kept and not told apart from a missing
        /// value.
        /// </summary>
        public ExPropertyChangedEventArgs(String propertyName, object oldValue) : 
            base(propertyName)
        {
            OldValue = oldValue;
        }
    }

    /// <summary>
    /// Observable object extended with image name property.
    /// </summary>
    public class ObservableObjectWithImage : ObservableObject
    {

        #region Fields

        private string _imageName;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The change is raised on every set, even when the new name equals the current one.
        /// </summary>
        public virtual string ImageName
        {
            get
            {
                return _imageName;
            }
            set
            {
                _imageName = value;
                RaisePropertyChanged("ImageName");
            }
        }

        #endregion Properties

    }
}
