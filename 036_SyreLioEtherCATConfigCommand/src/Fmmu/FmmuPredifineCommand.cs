/*
 * A WPF command that always reports it can execute, while Execute takes no action on its
 * parameter.
 */
using System;
using System.Windows.Input;

namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    public class FmmuPredifineCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
         return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
        }


    }
}
