using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Helper.Tools;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  /// <summary>
  /// Prints the user control through a print dialog, using the values 20 and 20 that this command
  /// and the preview command share.
  /// </summary>
  public class PrintControlIECCommand : BaseCommandEx
  {
    public override void Execute(object parameter)
    {
      UserControl userControl = GetUserControl(parameter);
      PrintHelper.PrintControlWithDialog(userControl, true, 20, 20);
    }
    /// <summary>
    /// The command is enabled only while the control is visible.
    /// </summary>
    public override bool CanExecute(object parameter)
    {
      UserControl userControl = GetUserControl(parameter);
      return userControl != null && userControl.Visible;
    }
  }
}
