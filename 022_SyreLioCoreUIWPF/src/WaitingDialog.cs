/*
 * Keeps one shared loading indicator on screen while work runs. Each Start adds to a count, and
 * only the first Start shows the indicator; the last matching Stop hides it. Start, Stop and the
 * Text property pass their control work to DispatchService.Invoke. After hiding the indicator,
 * Stop swaps in a new control for the next round.
 */
namespace SyreLio.Core.UI.WPF
{
    using SyreLio.Core.Base.Threading;
    using SyreLio.Core.UI.WPF.LoadingControls;
    using System;
    using System.Windows.Interop;

    /// <summary>
    /// Singleton that shows a loading indicator while work is in progress.
    /// </summary>
    public class WaitingDialog
    {
        #region Data
        /// <summary>
        /// Guards creation of the single instance in GetInstance.
        /// </summary>
        private static object _syncRoot = new object();
        #endregion

        /// <summary>
        /// Private constructor.
        /// </summary>
        WaitingDialog()
        {
            // The control made here is replaced by Stop after each hide; a count of zero means
            // nothing is showing.
            _loadingControl = new LoadingControl();
            _RefCount = 0;
        }

        private static WaitingDialog _theDialog = null;
        public static WaitingDialog Instance
        {
            get
            {
                return GetInstance();
            }
        }

        /// <summary>
        /// Get an instance to the WaitingDialog singleton.
        /// </summary>
        /// <returns>The single instance.</returns>
        public static WaitingDialog GetInstance()
        {
            // Every call takes the lock, so two threads asking at once still share one instance.
            lock (_syncRoot)
            {
                if (_theDialog == null)
                {
                    _theDialog = new WaitingDialog();
                }

                return _theDialog;
            }
        }

        private LoadingControl _loadingControl;
        /// <summary>
        /// Gets or sets the text to display in the loading dialog.
        /// </summary>
        public string Text
        {
            get
            {
                // ret stays string.Empty if no control exists when the action runs.
                string ret = string.Empty;
                Action action = () =>
                {
                    if (_loadingControl != null)
                    {
                        ret = _loadingControl.LoadingText;
                    }
                };
                DispatchService.Invoke(action);

                return ret;
            }
            set
            {
                Action action = () =>
                {
                    if (_loadingControl != null)
                    {
                        _loadingControl.LoadingText = value;
                    }
                };
                DispatchService.Invoke(action);
            }
        }

        int _RefCount;
        /// <summary>
        /// Start the Loading dialog.
        /// </summary>
        public static void Start()
        {
            Action action = () =>
            {
                if (Instance._loadingControl == null)
                {
                    var helper = new WindowInteropHelper(Instance._loadingControl);
                    helper.Owner = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
                }
                // Only the step from 0 to 1 shows the control: after Start, Start, Stop the count
                // is 1 and the indicator stays visible.
                if (Instance._RefCount == 0)
                {
                    ++Instance._RefCount;
                    Instance._loadingControl.StartLoading();
                }
                else
                {
                    ++Instance._RefCount;
                }
            };

            DispatchService.Invoke(action);
        }

        /// <summary>
        /// Start the Loading dialog (visible).
        /// </summary>
        public static void Start(string text)
        {
            // On a nested Start, this changes the text of the indicator that is already showing.
            Instance.Text = text;
            Start();
        }

        /// <summary>
        /// Close and reset the Loading dialog.
        /// </summary>
        public static void Stop()
        {
            Instance._RefCount--;
            if (Instance._RefCount <= 0)
            {
                Action action = () =>
                {
                    Instance._loadingControl.EndLoading();
                    // The ended control is dropped, and a fresh one waits for the next first
                    // Start.
                    Instance._loadingControl = new LoadingControl();
                };

                DispatchService.Invoke(action);

                // Surplus Stops cannot leave a negative count: Start, Stop, Stop gives 1, 0, -1,
                // then 0 again.
                Instance._RefCount = 0;
            }
        }
    }
}
