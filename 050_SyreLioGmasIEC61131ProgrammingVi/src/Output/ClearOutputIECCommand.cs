/*
 * Clears the messages of an output tab page, and is enabled only while that page's list box holds
 * items.
 */
namespace SyreLio.GmasIEC61131Programming.View.Output
{
	#region ClearOutputIECCommand Class

    public class ClearOutputIECCommand : BaseOutputIECCommand
    {
        public override void Execute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            var output = GetPageOutput(parameter);
            if (output == null || output.InnerList == null)
                return;
            try
            {
                // The finally block removes the visible items even if clearing the message queue
                // throws; the exception still propagates.
                output.InnerList.ClearMessageQueue();
            }
            finally
            {
                output.InnerList.Items.Clear();
            }
            
        }

        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            var output = GetPageOutput(parameter);
            if (output == null || output.InnerList == null)
                return false;

            // The count is read from the native list box through its window handle, not from
            // Items.
            return ListBoxEx.GetListBoxItemsCount(output.InnerList.Handle) > 0;
        }
    }

	#endregion ClearOutputIECCommand Class

}
