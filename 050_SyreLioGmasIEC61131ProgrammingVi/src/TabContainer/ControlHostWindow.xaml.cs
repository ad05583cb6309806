/*
 * Defines the result a host window reports and the WPF commands that push an OK or Cancel result
 * into a ControlHostWindow passed as the command parameter. HostButtonClickCommand casts its
 * parameter and calls ApplyResult, and its two subclasses fix the result to OK or Cancel.
 * ControlHostWindowRetVal pairs a result with a validity flag, and TabControlPagesEventArgs
 * carries a tab page object to event handlers.
 */
namespace SyreLio.GmasIEC61131Programming.View.TabContainer
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    public struct ControlHostWindowRetVal
    {
        public MessageBoxResult Result;
        public bool ValidResult;

        public ControlHostWindowRetVal(MessageBoxResult result, bool validResult)
        {
            this.Result = result;
            this.ValidResult = validResult;
        }

        public bool IsOK
        {
            get
            {
                // An unset default struct has ValidResult false, so it never reads as OK, and a
                // Result of OK counts only once marked valid.
                return this.ValidResult && this.Result == MessageBoxResult.OK;
            }
        }
    }

    public class HostButtonClickCommand : ICommand
    {
        /// <summary>
        /// OK/Cancel
        /// </summary>
        public readonly MessageBoxResult Result;

        public HostButtonClickCommand(MessageBoxResult result)
        {
            this.Result = result;
        }

        public void Execute(object parameter)
        {
            var host = parameter as ControlHostWindow;
            if (host != null)
            {
                host.ApplyResult(this.Result);
            }
        }

        public bool CanExecute(object parameter)
        {
            // Matches the cast in Execute: any other parameter disables the command, and executing
            // it anyway does nothing.
            return parameter is ControlHostWindow;
        }

        public event EventHandler CanExecuteChanged;
    }

    public class HostButtonOkClickCommand : HostButtonClickCommand
    {
        public HostButtonOkClickCommand()
            : base(MessageBoxResult.OK)
        {
        }
    }

    public class HostButtonCancelClickCommand : HostButtonClickCommand
    {
        public HostButtonCancelClickCommand()
            : base(MessageBoxResult.Cancel)
        {
        }
    }

    public class TabControlPagesEventArgs : EventArgs
    {
        public TabControlPagesEventArgs(object tabPageObject)
        {
            this.TabPageObject = tabPageObject;
        }

        public object TabPageObject { get; private set; }
    }
}
