/*
 * Abstract tree model for the drive tool that lets callers raise node-change events and routes F1
 * to F12 presses to a command looked up by name from the class factory.
 */
using SyreLio.Core.Base;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI.Tree;
using System.Windows.Input;
namespace SyreLio.DriveProgramming.Model
{
  public abstract class DriveUPTreeModel : TreeModel
  {

    #region public properties

    protected DriveUPtoolModel _toolModel;
    public abstract DriveUPtoolModel ToolModel { get; set; }

    #endregion

    public void CallNodeChangeEvent(TreeNodeModelExpandEventArgs args)
    {
      OnTreeNodeChanged(args);
    }

    #region KeyDownCommand

    public override void KeyDownCommandExecute(KeyEventArgs e)
    {

      // Before running the command, right-click results are cleared and the key is recorded in
      // WinForms form on the tool model. Keys outside F1 to F12, or a missing command, do nothing.
      if (e.Key >= Key.F1 && e.Key <= Key.F12)
      {
        ToolModel.RightClickSelectionResults = null;
        ToolModel.PressedFunctionalKey = GuiUtils.GetWinFormsKeyEventArgs(e);

        ICommand cmd = ClassFactory.Instance.GetObject("ProceedKeyDownCommand") as ICommand;

        if (cmd != null) { cmd.Execute(ToolModel); }
      }


    }
    #endregion
  }
}
