/*
 * Resets the EtherCAT master statistics for a tool model passed as the command parameter; a
 * parameter of any other type does nothing.
 */
using System;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.SystemInformation
{
    public class ResertAllCommandSi : ICommand
    {
        private EtherCATConfigToolModel etherCATToolModel;
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute()
        {

        }

        public void Execute(object parameter)
        {
            // Each call overwrites the field with the cast result, which is null for a parameter
            // of another type.
            etherCATToolModel = parameter as EtherCATConfigToolModel;
            if (etherCATToolModel != null)
            {
                int ret = 0;
                ret = EtherCATClient.ResetStatistics(etherCATToolModel.MasterHandle);
            }
        }
        #endregion
    }
}
