using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model;

namespace SyreLio.Tools.Command.Drive
{
    /// <summary>
    /// Starts the sine test of the tool model passed in; a parameter that is not a sine tester
    /// model is ignored.
    /// </summary>
    public class SineStartCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var sineTester = parameter as ISineTesterModel;
            if (sineTester == null)
                return;

            var action = (SineTesterStartAction)ActionsRepository.Instance.GetIAction(typeof(SineTesterStartAction));
            action.Execute(sineTester);
        }
    }

    /// <summary>
    /// Stops the sine test of the tool model passed in.
    /// </summary>
    public class SineStopCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var sineTester = parameter as ISineTesterModel;
            if (sineTester == null)
                return;

            var action = (SineTesterStopAction)ActionsRepository.Instance.GetIAction(typeof(SineTesterStopAction));
            action.Execute(sineTester);
        }
    }
}
