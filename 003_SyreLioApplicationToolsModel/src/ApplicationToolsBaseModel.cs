using SyreLio.Core;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.WPF;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.CurrentPageModel.Model;
using System;

namespace SyreLio.ApplicationTools.Model
{
    /// <summary>
    /// ApplicationTools Base Model
    /// </summary>
    public class ApplicationToolsBaseModel : ValidationViewModelBase
    {
        #region Event

        /// <summary>
        /// Parameter Changed Event
        /// </summary>
        public event ParameterChangedEventHandler ParameterChanged;

        /// <summary>
        /// On Parameter Changed
        /// </summary>
        /// <param name="paramName">parameter name</param>
        /// <param name="value">new value</param>
        protected void OnParameterChanged(string paramName, Object value)
        {
            // Raised only when a handler is attached; passes the parameter name and its new value.
            if(ParameterChanged != null)
            {
                ParameterChanged(paramName, value);
            }
        }

        #endregion
    }
}
