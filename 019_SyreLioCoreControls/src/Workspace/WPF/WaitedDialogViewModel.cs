using System;
using System.Windows.Threading;
using SyreLio.Core.Base;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Core.Controls.Workspace.WPF
{
    /// <summary>
    /// Model of a dialog that shows a message and a progress bar while the given time passes for
    /// the target, then raises CloseSignal. Created on the UI thread.
    /// </summary>
    public class WaitedDialogViewModel : ObservableObject
    {
        private const int TickMilliseconds = 100;
        private readonly DispatcherTimer _timer;
        private readonly DateTime _start;
        private int _progress;
        private bool _closeSignal;

        public WaitedDialogViewModel(int timeoutMilliseconds, MaestroTargetModel target, string message)
        {
            Timeout = timeoutMilliseconds;
            Target = target;
            Message = message;
            _start = DateTime.Now;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(TickMilliseconds) };
            _timer.Tick += OnTick;
            _timer.Start();
        }

        public int Timeout { get; private set; }

        public MaestroTargetModel Target { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// Elapsed share of the timeout, 0 to 100.
        /// </summary>
        public int Progress
        {
            get { return _progress; }
            private set
            {
                _progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        public bool CloseSignal
        {
            get { return _closeSignal; }
            private set
            {
                _closeSignal = value;
                RaisePropertyChanged("CloseSignal");
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            var elapsed = (DateTime.Now - _start).TotalMilliseconds;
            if (Timeout <= 0 || elapsed >= Timeout)
            {
                _timer.Stop();
                Progress = 100;
                CloseSignal = true;
                return;
            }
            Progress = (int)(elapsed * 100 / Timeout);
        }
    }
}
