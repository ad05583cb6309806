/*
 * Command that gives a WfControlHostWindow, passed as the command parameter, the MessageResult
 * fixed at construction by calling its ApplyResult.
 */
using System;
using System.Windows.Input;

namespace SyreLio.Core.WPF.ControlHost
{
    internal class ButtonWfClickCommand : ICommand
    {
        /// <summary>
        /// Set only in the constructor, so each instance always applies the same result.
        /// </summary>
        public readonly MessageResult Result;

        #region CTORs

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="result">Message result</param>
        public ButtonWfClickCommand(MessageResult result)
        {
            Result = result;
        }

        #endregion

        public void Execute(object parameter)
        {
            var window = parameter as WfControlHostWindow;
            // Null or any other parameter type makes Execute do nothing, matching CanExecute
            // returning false.
            if (window != null)
            {
                window.ApplyResult(Result);
            }
        }

        public bool CanExecute(object parameter)
        {
            return parameter is WfControlHostWindow;
        }

        public event EventHandler CanExecuteChanged;
    }
}
