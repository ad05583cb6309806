namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// One shared instance; nested Start calls are counted, so only the Stop matching the first
    /// Start clears the busy flag.
    /// </summary>
    public class BusyIndicator
    {
        int _RefCount;
        private static object _syncRoot = new object();

        static BusyIndicator _theDialog;

        BusyIndicator()
        {
            _RefCount = 0;
            IsBusy = false;
        }

        public static BusyIndicator Instance
        {
            get
            {
                return GetInstance();
            }
        }

        public static BusyIndicator GetInstance()
        {
            lock (_syncRoot)
            {
                if (_theDialog == null)
                {
                    _theDialog = new BusyIndicator();
                }

                return _theDialog;
            }
        }

        public event BusyIndicatorChanged OnChanged;

        private string _text;
        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                if (_text != value)
                {
                    _text = value;

                    if (OnChanged != null)
                        OnChanged(_isBusy, _text);
                }
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                // Unlike Text, every assignment raises OnChanged, even when the flag is unchanged.
                _isBusy = value;

                if (OnChanged != null)
                    OnChanged(_isBusy, _text);
            }

        }

        public static void Start()
        {
            // Set the Busy Indicator
            BusyIndicator.Instance.IsBusy = true;

            // Check whether the reference count is zero
            if (BusyIndicator.Instance._RefCount == 0)
            {
                BusyIndicator.Instance._RefCount++;
            }
            else
            {
                // Not going to wait while old command ends, so we'll possibly overwrite our own text
                BusyIndicator.Instance._RefCount++;
            }
        }

        public static void Start(string text)
        {
            // Set the Busy Indicator
            Instance.Text = text;
            // Text is set before Start, so listeners see the new message; a nested call replaces
            // the outer call's text.
            Start();
        }

        public static void Stop()
        {
            BusyIndicator.Instance._RefCount--;
            // The count is clamped at zero, so extra Stops cannot go negative: two Starts then
            // three Stops leave count 0, not busy.
            if (BusyIndicator.Instance._RefCount <= 0)
            {
                BusyIndicator.Instance.IsBusy = false;
                BusyIndicator.Instance._RefCount = 0;
            }
        }
    }

    /// <summary>
    /// Define a delegate for busy indicating
    /// </summary>
    /// <param name="isBusy">Whether the application is busy.</param>
    /// <param name="text">The text to show while busy.</param>
    public delegate void BusyIndicatorChanged(bool isBusy, string text);
}
