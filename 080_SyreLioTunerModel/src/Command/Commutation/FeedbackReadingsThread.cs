using System.Globalization;
using System.Threading;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Commutation;

namespace SyreLio.Tuner.Command.Commutation
{
    /// <summary>
    /// While the commutation page is shown, reads the drive's feedback every ReadInterval ms into
    /// the page: the position (PX), the velocity (VX), the commutation sensor's position (PX of
    /// the commutation socket when it is the position socket, PY otherwise) and the active
    /// current (IQ). A refused read leaves the value shown as it was.
    /// </summary>
    public class FeedbackReadingsThread
    {
        public const int ReadInterval = 200;

        private readonly object _lock = new object();
        private Timer _timer;
        private SingleAxisTargetModel _target;
        private int _positionSocket;
        private int _velocitySocket;
        private int _commutationSocket;

        public CommutationPageModel PageModel { get; set; }

        public TunerToolModel TunerToolModel { get; set; }

        public void SetTarget(SingleAxisTargetModel target)
        {
            lock (_lock)
            {
                _target = target;
            }
        }

        public void SetFeedbackParams(int positionSocket, int velocitySocket, int commutationSocket)
        {
            lock (_lock)
            {
                _positionSocket = positionSocket;
                _velocitySocket = velocitySocket;
                _commutationSocket = commutationSocket;
            }
        }

        public void Launch()
        {
            lock (_lock)
            {
                if (_target == null && TunerToolModel != null)
                    _target = TunerToolModel.SelectedDrive;
                if (_timer == null)
                    _timer = new Timer(Read, null, 0, ReadInterval);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        private void Read(object state)
        {
            SingleAxisTargetModel target;
            bool sameSocket;
            lock (_lock)
            {
                target = _target;
                sameSocket = _commutationSocket == _positionSocket;
            }
            CommutationPageModel page = PageModel;
            if (page == null || target == null || !target.Connected)
                return;

            double value;
            if (ReadValue(target, "PX", out value))
                page.PositionFeeadback = value;
            if (ReadValue(target, "VX", out value))
                page.VelocityFeedback = value;
            if (ReadValue(target, sameSocket ? "PX" : "PY", out value))
                page.CommutationFeedback = value;
            if (ReadValue(target, "IQ", out value))
                page.ActiveCurrent = value;
        }

        private static bool ReadValue(SingleAxisTargetModel target, string command, out double value)
        {
            string response;
            string error;
            value = 0;
            return target.SendCommandCheckErr(command, out response, out error)
                && double.TryParse(response, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
