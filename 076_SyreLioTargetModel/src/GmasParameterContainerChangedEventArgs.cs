using System;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// Describes a request to change one element: ParameterArrIndex picks the array element, and
    /// defaults to 0 when not set.
    /// </summary>
    public class GmasParameterConatinerChangedEventArgs : EventArgs
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the name of the parameter's group that should be changed.
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// Gets or sets the new value to update parameter container to equal
        /// </summary>
        public object NewValue { get; set; }
        /// <summary>
        /// Gets or sets the name of the parameter that should be changed.
        /// </summary>
        public string ParameterName { get; set; }
        /// <summary>
        /// Gets or sets the array index of the parameter that should be changed.
        /// </summary>
        public int ParameterArrIndex{ get; set; }
        #endregion Public Properties
    }

    /// <summary>
    /// Carries only a group name, so handlers must reread the entire group rather than one
    /// parameter.
    /// </summary>
    public class GmasGroupParameterContainerChangedEventArgs : EventArgs
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the name of the parameter's group that has changed.
        /// </summary>
        public string GroupName { get; set; }
        #endregion Public Properties
    }

    /// <summary>
    /// OnConnect tells handlers whether the clear comes from a device connection or from a loaded
    /// configuration, since the file view grid reacts differently to each.
    /// </summary>
    public class ClearGmasParametersEventArgs : EventArgs
    {
        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether or not the parameters are changing on connof the device or because configuration
        /// has been loaded since as a result the DataGrid in File View need to change and it requires a little trick managment.
        /// </summary>
        public bool OnConnect { get; set; }
        #endregion Public Properties
    }
}
