namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    /// <summary>
    /// Opens the find and replace dialog on the given editor, seeded with the text given or the
    /// editor's selection.
    /// </summary>
    public class FindAndReplaceInEditorIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            var editor = GetEditor(parameter);
            if (GetProgrammingModel(parameter) == null || editor == null)
                return;

            string text = GetString(parameter);
            FindControl.ShowModal(editor, string.IsNullOrWhiteSpace(text) ? editor.GetSelText() : text);
        }

        public override bool CanExecute(object parameter)
        {
            return GetProgrammingModel(parameter) != null && GetEditor(parameter) != null;
        }
    }
}
