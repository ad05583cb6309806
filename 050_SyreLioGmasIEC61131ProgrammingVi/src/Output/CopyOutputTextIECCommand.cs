namespace SyreLio.GmasIEC61131Programming.View.Output
{
	#region CopyOutputTextIECCommand Class

    /// <summary>
    /// Copies all the lines of the output page to the clipboard.
    /// </summary>
    public class CopyOutputTextIECCommand : BaseOutputIECCommand
    {
        public override void Execute(object parameter)
        {
            var output = GetPageOutput(parameter);
            if (output == null || output.InnerList == null)
                return;

            ListBoxEx.CopyListBoxTextToClipboard(output.InnerList.Handle);
        }

        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            var output = GetPageOutput(parameter);
            if (output == null || output.InnerList == null)
                return false;

            return ListBoxEx.GetListBoxItemsCount(output.InnerList.Handle) > 0;
        }
    }

	#endregion CopyOutputTextIECCommand Class
}
