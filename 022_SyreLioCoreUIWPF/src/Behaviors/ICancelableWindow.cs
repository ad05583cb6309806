namespace SyreLio.Core.UI.WPF.Behaviors
{
    using System.Windows.Input;

    /// <summary>
    /// Implemented by content that must approve or veto closing a sliding pane.
    /// </summary>
    public interface ICancelableWindow
    {
        /// <summary>
        /// Command to execute when user tries to close sliding pane by clicking close button or pressing ESC key.
        /// Moving focus away from sliding pane content does not trigger this command.
        /// Note:  Validation should be done on every content model property change or everytime this command is triggered.
        /// In a case when validation returns invalid results Execute should show a message box in reason of invalidation.
        /// Afterwards content model should call Cancel in if SetRow=True, otherwise should call Commit. This will close the dialog
        /// or abort the close operation.
        /// </summary>
        ICommand CancellingCommand { get; }
    }
}
