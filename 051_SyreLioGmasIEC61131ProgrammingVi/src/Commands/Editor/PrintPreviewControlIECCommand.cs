using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Helper.Tools;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  /// <summary>
  /// Shows a print preview of the user control, using the same 20 and 20 values as printing.
  /// </summary>
  public class PrintPreviewControlIECCommand : BaseCommandEx
  {
    public override void Execute(object parameter)
    {
      UserControl userControl = GetUserControl(parameter);
      PrintHelper.PrintControlWithPreview(userControl, true, 20, 20);
    }
    public override bool CanExecute(object parameter)
    {
      UserControl userControl = GetUserControl(parameter);
      return userControl != null && userControl.Visible;
    }
  }
}
