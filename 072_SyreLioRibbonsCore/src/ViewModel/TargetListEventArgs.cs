using System;
using System.Collections.Generic;
using SyreLio.Target.Model;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Arg type for targets list changed event.
    /// </summary>
    public class TargetListEventArgs : EventArgs
    {
        /// <summary>
        /// List of the new targets.
        /// </summary>
        public List<TargetModel> NewList { get; set; }
    }
}
