using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.View.Tools.Properties;

namespace SyreLio.View.Tools.ParameterExplorer.Actions
{
    public class EditEndingAction : TriggerAction<TreeList>
    {
        /// <summary>
        /// A commit whose edited TextBox fails validation is cancelled, so the invalid value is not
        /// applied.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            // Expects to be triggered by a cell edit-ending event, since args is read without a
            // null check.
            var args = parameter as DataGridCellEditEndingEventArgs;

            /*Check if the user cancelled the edit, we don't need to continue*/
            if (args.EditAction == DataGridEditAction.Commit)
            {
                /*
                 * Check if the editting element has an error
                 * Here we are casting to a DataGridCell because this is suppossed 
                 * to be fired on the Cell Editing's Ending Event
                */
                var element = VisualTreeHelper.GetChild(args.EditingElement, 0) as TextBox;

                /*Check if we have an element, and it has errors*/
                if (element != null && Validation.GetHasError(element))
                {
                    // Shows only the first validation error; GetHasError above ensures the list
                    // has at least one entry.
                    MessagePanel.ShowErrorMessagePanel(Resources.UpdateFailed, Validation.GetErrors(element)[0].ErrorContent.ToString(), System.Windows.Forms.MessageBoxButtons.OK);
                    AssociatedObject.CancelEdit();

                    /*We cancel the Editting Event here.*/
                    args.Cancel = true;
                }
            }
        }
    }
}
