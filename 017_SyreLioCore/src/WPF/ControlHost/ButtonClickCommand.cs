/*
 * Commands that report which of three buttons was pressed. Each instance holds a fixed
 * MessageResult set at construction. When executed with a ControlHostWindow as its parameter, it
 * passes that result to the window's ApplyResult.
 */
using System;
using System.Windows.Input;

namespace SyreLio.Core.WPF.ControlHost
{
    internal class ButtonClickCommand : ICommand
    {
        public readonly MessageResult Result;

        #region Constructor(s)

        public ButtonClickCommand(MessageResult result)
        {
            this.Result = result;
        }

        #endregion

        #region ICommand Members

        public void Execute(object parameter)
        {
            // A parameter that is not a ControlHostWindow, including null, makes Execute do
            // nothing, which matches CanExecute returning false for it.
            var source = parameter as ControlHostWindow;
            if (source != null)
                source.ApplyResult(Result);
        }

        public bool CanExecute(object parameter)
        {
            return parameter is ControlHostWindow;
        }

        /// <summary>
        /// This class never raises the event, so bound controls are never told that CanExecute's
        /// answer changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion
    }

    internal class Button1ClickCommand : ButtonClickCommand
    {
        #region Constructor(s)

        /// <summary>
        /// The Button2 and Button3 subclasses differ from this one only in the MessageResult they
        /// pass to the base.
        /// </summary>
        public Button1ClickCommand() : base(MessageResult.FirstButton) {}

        #endregion
    }

    internal class Button2ClickCommand : ButtonClickCommand
    {
        #region Constructor(s)

        public Button2ClickCommand() : base(MessageResult.SecondButton) {}

        #endregion
    }

    internal class Button3ClickCommand : ButtonClickCommand
    {
        #region Constructor(s)

        public Button3ClickCommand() : base(MessageResult.ThirdButton) {}

        #endregion
    }
}
