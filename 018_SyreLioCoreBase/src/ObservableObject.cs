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
    /// Base of the observable models: raises PropertyChanged for a property named as a string, or
    /// with the value it held before the change. Others (a dynamic tooltip) may raise it too,
    /// through <see cref="Interfaces.IUpdateTargetProperty"/>.
    /// </summary>
    public class ObservableObject : System.ComponentModel.INotifyPropertyChanged, Interfaces.IUpdateTargetProperty
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on every call, whether or not the value really changed.
        /// </summary>
        public virtual void RaisePropertyChanged(string propertyName)
        {
            FirePropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged with <see cref="ExPropertyChangedEventArgs"/>, so handlers can read
        /// the value the property held before the change.
        /// </summary>
        protected void RaiseExPropertyChanged(string propertyName, object oldValue)
        {
            FirePropertyChanged(new ExPropertyChangedEventArgs(propertyName, oldValue));
        }

        private void FirePropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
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
