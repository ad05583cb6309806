/*
 * Polls position readings for the displayed sensors from a connected single-axis target and writes
 * them into each sensor's socket. A System.Timers.Timer ticks every 500 ms, and each tick runs one
 * update pass if the target is connected and polling is not paused. Polling can also start or stop
 * because of the Paused and Target setters and because of connection events from the Prism
 * messenger. Each pass sends one command per sensor, built from ParamToRead and the socket number,
 * and parses the reply into Socket.Position. Stopping the polling resets those positions to 0.
 */
using System;
using System.Collections.Generic;
using SyreLio.Target.Model;
using System.Timers;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Core.Base.Prism;
using SyreLio.Target.Model.TargetDevices;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Tuner.ViewModel
{
    public class SensorPositionUpdater
    {
        /// <summary>
        /// Supplies the sensors to poll; it is called on every update pass and when a running timer
        /// is stopped, so it must be assigned before either happens.
        /// </summary>
        public delegate IEnumerable<SensorBaseModel> GetDisplaySensorsDelegate();
        public GetDisplaySensorsDelegate GetDisplaySensors;
        /// <summary>
        /// Records which sensor last wrote each socket during the current pass, so a sensor listed
        /// twice in one pass is queried only once.
        /// </summary>
        private Dictionary<Socket, SensorBaseModel> _lastUpdatedSockets = new Dictionary<Socket, SensorBaseModel>();
        /// <summary>
        /// Timer ticks run on thread-pool threads, and ParamToRead changes can also start a pass,
        /// so this lock keeps passes from overlapping on the shared dictionary.
        /// </summary>
        private readonly object _updateLock = new object();
        private Timer timer;
        public string ToolModelName { get; set; }
        /// <summary>
        /// Starts paused, so nothing is polled until a caller sets Paused to false.
        /// </summary>
        private bool _paused = true;
        public bool Paused
        {
            get
            {
                return _paused;
            }
            set
            {
                if (value != _paused)
                {
                    _paused = value;
                    // Keeps runningNow in step with the timer, so StartTimer and StopTimer do not
                    // repeat work.
                    runningNow = !_paused;
                    if (_paused)
                    {
                        timer.Stop();
                    }
                    else
                    {
                        // Unpausing starts the timer even while disconnected; each tick then
                        // checks ShouldBeRunning before it sends anything.
                        timer.Start();
                    }
                }
            }
        }
        private string _paramToRead = "FP";

        public string ParamToRead
        {
            get { return _paramToRead; }
            set { if (_paramToRead != value)
                {
                    _paramToRead = value;
                    // Re-reads at once with the new parameter instead of waiting for the next
                    // tick.
                    if (ShouldBeRunning()&& !Paused)
                    {
                        UpdateSelectedSensors();
                    }
                }
            }
        }

        private bool runningNow;
        private TargetModel target;
        public TargetModel Target
        {
            get { return target; }
            set {
                lock (this)
                    {
                    TargetModel old = target;
                    target = value;
                    if (old != target)
                    {
                        // Stops the timer before a target switch, so stale positions from the old
                        // target are zeroed and a running timer is not left polling the new one
                        // unchecked.
                        StopTimer();
                        if ((target != null) && (ShouldBeRunning()) && (!runningNow)) StartTimer();
                    }
                }
            }
        }

        public SensorPositionUpdater()
        {
            timer = new Timer();
            timer.Interval = 500;
            timer.Elapsed+=new ElapsedEventHandler(UpdatePosition);
            // Prism delivers connection events on the UI thread, so starting and stopping run
            // there.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(TargetConnectionChaged, ThreadOption.UIThread);
        }

        private void TargetConnectionChaged(CommunicationEventData data)
        {
            // Ignores events from other targets; a connect starts polling and a disconnect stops
            // it.
            if ((data.TargetModel != null) && (data.TargetModel == this.Target))
            {
                if (ShouldBeRunning())
                {
                    StartTimer();
                }
                else
                {
                    StopTimer();
                }
            }
        }

        private bool ShouldBeRunning()
        {
            return (target != null) && target.Connected;
        }

        public void StartTimer()
        {
            // A pause overrides every start request.
            if (_paused)
            {
                return;
            }
            if (!runningNow)
            {
                timer.Start();
                runningNow = true;
            }
        }

        public void StopTimer()
        {
            if (runningNow)
            {
                timer.Stop();
                runningNow = false;
                // Clears shown positions so a stopped updater does not leave old readings on
                // screen.
                foreach (SensorBaseModel sensor in GetDisplaySensors())
                {
                    if ((sensor != null) && (sensor.Socket != null)) sensor.Socket.Position = 0;

                }
            }
        }

        private void UpdateSelectedSensors()
        {
            lock (_updateLock)
            {
                _lastUpdatedSockets.Clear();
                foreach (SensorBaseModel sensor in GetDisplaySensors())
                {
                    UpdateSensor(sensor);
                }
            }
        }

        private void UpdateSensor(SensorBaseModel sensor)
        {
            if ((sensor == null) || (String.IsNullOrEmpty(ParamToRead))) return;
            Socket socket = sensor.Socket;
            if (socket == null) return;
            // Skips only when this same sensor already updated this socket in the pass; a
            // different sensor on the same socket triggers another read that overwrites Position.
            if ((!_lastUpdatedSockets.ContainsKey(socket))|| _lastUpdatedSockets[socket] != sensor)
            {
                int socketNum = (int)socket.SocketNum;
                // With ParamToRead "FP" and socket number 3, the command is "FP[3]".
                string commandString = ParamToRead + "[" + socketNum+"]";
                string outValue;
                string err;
                // The target must be a SingleAxisTargetModel here; if the command reports failure,
                // Position and the dictionary stay unchanged.
                bool result = ((SingleAxisTargetModel)target).SendCommandCheckErr(commandString, out outValue, out err, 500);
                if (result)
                {
                    socket.Position = Convert.ToDouble(outValue);
                    // Recorded only after a successful read, so a failed socket is retried by a
                    // later entry in the same pass.
                    _lastUpdatedSockets[socket] = sensor;
                }
            }
        }

        private void UpdatePosition(Object sender, ElapsedEventArgs e)
        {
            // Rechecks the state on each tick, because Elapsed can still fire just after a stop or
            // a disconnect.
            if (ShouldBeRunning() && !Paused)
            {
                UpdateSelectedSensors();
            }

        }

    }
}
