/*
 * Forwards a cancel request for the mailbox wait dialog. When the parameter is an
 * EtherCATConfigToolModel, Execute has the model raise its cancel event; any other parameter is
 * ignored. CanExecute always returns true.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.Mailbox
{
    public class CancelMailboxWaitedDialog : ICommand
    {
        #region ICommand Members

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        #endregion

        #endregion

        #region ICommand Members

        public void Execute(object parameter)
        {
            var model = parameter as EtherCATConfigToolModel;
            if (model == null)
                return;
            // The event carries an empty EventArgs; handlers learn nothing beyond the fact that a
            // cancel was requested.
            model.InvokeCancelMailboxWaitedDialogEvent(new EventArgs());
        }

        #region ICommand Members

        protected void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        #endregion

        #endregion
    }
}
