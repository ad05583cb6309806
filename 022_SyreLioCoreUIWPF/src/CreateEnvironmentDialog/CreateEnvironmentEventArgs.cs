/*
 * Cancelable event arguments that carry the create-environment dialog model, so a handler can read
 * its values and stop the operation by setting Cancel.
 */
using System.ComponentModel;

namespace SyreLio.Core.UI.WPF.CreateEnvironmentDialog
{
    public class CreateEnvironmentEventArgs : CancelEventArgs
    {
        public CreateEnvironmentDialogModel CreateEnvironmentModel { get; set; }
        
        /// <summary>
        /// The cancel argument defaults to false, so the operation goes ahead unless a handler sets
        /// Cancel.
        /// </summary>
        public CreateEnvironmentEventArgs(CreateEnvironmentDialogModel createEnvironmentModel, bool cancel = false)
            : base(cancel)
        {
            this.CreateEnvironmentModel = createEnvironmentModel;
        }

    }
}
