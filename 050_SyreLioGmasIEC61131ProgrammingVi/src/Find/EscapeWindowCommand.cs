/*
 * Closes the Window passed as the command parameter. Any other parameter, including null, makes
 * CanExecute return false and Execute do nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace SyreLio.GmasIEC61131Programming.View.Find
{
    public class EscapeWindowCommand : ICommand
    {
        public void Execute(object parameter)
        {
            var wnd = parameter as Window;
            if (wnd != null)
                wnd.Close();
        }

        public bool CanExecute(object parameter)
        {
            var wnd = parameter as Window;
            return wnd != null;
        }

        public event EventHandler CanExecuteChanged;
    }
}
