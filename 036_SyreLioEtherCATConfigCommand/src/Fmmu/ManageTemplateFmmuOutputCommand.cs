/*
 * Forwards the command to an EtherCATConfigToolModel by calling its
 * InvokeShowManageTemplateFmmuOutputDialogEvent with a new EventArgs; any other parameter type is
 * ignored. The cast model is kept in a field, which a non-matching parameter resets to null.
 */
namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    using System;
    using System.Windows.Input;
    using SyreLio.EtherCATConfig.Model;

    public class ManageTemplateFmmuOutputCommand : ICommand
    {
        private EtherCATConfigToolModel _etherCATToolModel;
 
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _etherCATToolModel = parameter as EtherCATConfigToolModel;
            if (_etherCATToolModel == null)
            {
                return;
            }

            _etherCATToolModel.InvokeShowManageTemplateFmmuOutputDialogEvent(new EventArgs());
        }
    }
}
