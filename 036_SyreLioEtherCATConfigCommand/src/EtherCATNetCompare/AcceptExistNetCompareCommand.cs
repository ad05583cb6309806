/*
 * Marks the network comparison model to accept the existing configuration by setting its
 * Selectlist to Accept.Existing. A parameter of any other type, or null, leaves everything
 * unchanged, and execution is always allowed.
 */
using SyreLio.EtherCATConfig.Model;
using System;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Command.Properties;
using Common.Logging;

namespace SyreLio.EtherCATConfig.Command.EtherCATNetCompare
{
    public class AcceptExistNetCompareCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AcceptExistNetCompareCommand));
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            EthetCATNetCompareModel model = parameter as EthetCATNetCompareModel;

            if (model != null)
                model.Selectlist = Accept.Existing;

            return;
        }
    }
}
