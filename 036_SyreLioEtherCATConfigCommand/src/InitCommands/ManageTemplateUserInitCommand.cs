/*
 * Asks an EtherCATConfigToolModel passed as the parameter to raise its event for showing the user
 * init template management dialog. A parameter of any other type is ignored, and the command is
 * always executable.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.InitCommands
{
    public class ManageTemplateUserInitCommand : ICommand
    {
        #region Fields

        private EtherCATConfigToolModel _etherCATToolModel;

        #endregion
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _etherCATToolModel = parameter as EtherCATConfigToolModel;
            if (_etherCATToolModel == null)
                return;

            // The event carries no data, so its handlers must obtain what they need from the model
            // itself.
            _etherCATToolModel.InvokeShowManageTemplateUserInitDialogEvent(new EventArgs());
        }

        #endregion
    }
}
