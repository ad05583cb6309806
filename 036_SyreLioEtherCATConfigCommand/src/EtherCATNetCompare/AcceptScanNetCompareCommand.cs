/*
 * Lets a bound WPF control accept the scanned network in a compare model: CanExecute always
 * returns true, and Execute acts only on an EthetCATNetCompareModel parameter.
 */
using System;
using System.Windows.Input;
using Common.Logging;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.EtherCATNetCompare
{
    public class AcceptScanNetCompareCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AcceptScanNetCompareCommand));

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            var actionNetCompareModel = parameter as EthetCATNetCompareModel;
            // A null parameter or one of another type fails the cast and leaves every model
            // untouched.
            if (actionNetCompareModel!=null) 
            {
                actionNetCompareModel.Selectlist = Accept.Scaning;
            
            }
        }
    }
}
