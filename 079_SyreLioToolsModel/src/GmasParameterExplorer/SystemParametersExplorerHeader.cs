using System;
using System.Collections;

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    /// <summary>Summary description for SystemParametersExplorerHeader.</summary>
    public class SystemParametersExplorerHeader : ParametersExplorerHeader
    {
        /// <summary>Gets or sets the model.</summary>
        public FileParametersModel Model { get; set; }

        /// <summary>Gets or sets the children.</summary>
        public override IList Children
        {
            get
            {
                // Children always come straight from Model.Data, so Model must be set before
                // Children is read. Assigning the list is not supported.
                return Model.Data;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
