/*
 * Keyboard commands for a ControlHostWindow passed as the command parameter. The escape command
 * closes the window, and the enter command calls its CloseControl. Each acts only while the
 * window's matching enable flag is true.
 */
using System;
using System.Windows.Input;

namespace SyreLio.Core.WPF.ControlHost
{
    internal class EscapeControlHostCommand : ICommand
    {
        #region ICommand Members

        public void Execute(object parameter)
        {
            var controlHostWindow = parameter as ControlHostWindow;
            // A window whose IsEscapeCommandEnabled is false is left open silently, even though
            // CanExecute reported true for it.
            if (controlHostWindow != null)
                if (controlHostWindow.IsEscapeCommandEnabled)
                    controlHostWindow.Close();
        }

        public bool CanExecute(object parameter)
        {
            return parameter is ControlHostWindow;
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }

    internal class EnterControlHostCommand : ICommand
    {
        #region ICommand Members

        public void Execute(object parameter)
        {
            var controlHostWindow = parameter as ControlHostWindow;
            // This calls CloseControl rather than Close, and only when IsEnterCommandEnabled is
            // true.
            if (controlHostWindow != null)
                if (controlHostWindow.IsEnterCommandEnabled)
                    controlHostWindow.CloseControl();
        }

        public bool CanExecute(object parameter)
        {
            return parameter is ControlHostWindow;
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
