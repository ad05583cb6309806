namespace SyreLio.EtherCATConfig.View.Actions
{
    /// <summary>
    /// Sets the hosting window's DialogResult from a trigger (the EtherCAT configuration dialogs'
    /// accept buttons); the work is the core controls' DialogResultAction.
    /// </summary>
    public class DialogResultAction : SyreLio.Core.Controls.Workspace.WPF.Actions.DialogResultAction
    {
    }
}
