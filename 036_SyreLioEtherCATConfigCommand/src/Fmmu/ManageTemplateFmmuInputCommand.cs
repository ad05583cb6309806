/*
 * Opens the dialog for managing input templates by raising the show event on the
 * EtherCATConfigToolModel passed as the parameter.
 */
using System;
using System.Windows.Input;
using SyreLio.Workspace.Model;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    public class ManageTemplateFmmuInputCommand : ICommand
    {
        private EtherCATConfigToolModel etherCATToolModel;

        #region ICommand Members

        /// <summary>
        /// Always allows execution
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            // The parameter is kept in a field, yet only this call reads it; a parameter of any
            // other type returns without raising the event.
            etherCATToolModel = parameter as EtherCATConfigToolModel;
            if (etherCATToolModel == null)
                return;


            etherCATToolModel.InvokeShowManageTemplateFmmuInputDialogEvent(new EventArgs());
        }

        #endregion

    }
}
