/*
 * Command that calls CloseControl on a WfControlHostWindow passed as the parameter, only while
 * that window's IsEnterCommandEnabled is true.
 */
using System;
using System.Windows.Input;

namespace SyreLio.Core.WPF.ControlHost
{
    internal class EnterWfControlHostCommand : ICommand
    {
        #region ICommand implementation

        public void Execute(object parameter)
        {
            var window = parameter as WfControlHostWindow;
            if (window != null && window.IsEnterCommandEnabled)
            {
                window.CloseControl();
            }
        }

        public bool CanExecute(object parameter)
        {
            // The enabled flag is not checked here, so this can return true while Execute does
            // nothing.
            return parameter is WfControlHostWindow;
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
