using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core.UI.WPF.ViewModel;
using SyreLio.EtherCATConfig.Command.Mailbox;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.ViewModel.Mailbox
{
    /// <summary>
    /// The wait dialog of a mailbox read: the read's progress, and a cancel button that asks the
    /// read to stop. The configuration view model opens it, moves it on and closes it from the
    /// tool model's MailboxWaitedDialogEvent.
    /// </summary>
    public class MailboxWaitedDialogViewModel : OpenDialogViewModel
    {
        private int _progress;
        private int _maxProgress;
        private bool _closeDialogSignal;

        public MailboxWaitedDialogViewModel()
        {
            CancelCommand = CommandRepository.Instance.GetCommand(typeof(CancelMailboxWaitedDialog));
        }

        public EtherCATConfigToolModel ToolModel { get; set; }

        /// <summary>
        /// Runs with ToolModel as its parameter.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        public int MaxProgress
        {
            get { return _maxProgress; }
            set
            {
                _maxProgress = value;
                RaisePropertyChanged("MaxProgress");
            }
        }

        /// <summary>
        /// Set when the read has ended; the dialog closes.
        /// </summary>
        public bool CloseDialogSignal
        {
            get { return _closeDialogSignal; }
            set
            {
                _closeDialogSignal = value;
                RaisePropertyChanged("CloseDialogSignal");
                if (_closeDialogSignal)
                {
                    IsOpen = false;
                }
            }
        }
    }
}
