/*
 * WPF command that, given a SmartTerminalToolModel parameter, calls its
 * OnClearRichTextBox_Changed; it is always executable, and RaiseCanExecute fires CanExecuteChanged
 * on demand.
 */
using SyreLio.Core.UI.WPF;
using SyreLio.Tools.Model;
using System;
using System.Windows.Input;

namespace SyreLio.Tools.Command.Drive
{
    public class TerminalClearCommand : ICommand, IRaiseCanExecute
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A null or non-model parameter becomes null here, so the command then does nothing.
            var data = parameter as SmartTerminalToolModel;

            if (data != null)
            {
                data.OnClearRichTextBox_Changed();
            }
        }

        public void RaiseCanExecute()
        {
            // Raising is skipped when no handler has subscribed.
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
