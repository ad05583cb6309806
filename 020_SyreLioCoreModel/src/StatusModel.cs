/*
 * Keeps a current status and message plus a default status and message, and notifies listeners
 * through two events. Post methods set the current pair and restart a one-shot timer; when the
 * timer elapses, the current pair falls back to the defaults. Persistent posts stop that timer
 * instead, so their message stays until the next post. Formatted variants build the text from
 * resource strings looked up by key.
 */
using System;
using SyreLio.Core.Model.Properties;
using System.Timers;

namespace SyreLio.Core.Model
{
	public delegate void StatusModelChangeHandler();

    public class StatusModel
    {
		public event StatusModelChangeHandler StatusModelChangeEvent;
		public event StatusModelChangeHandler DefaultStatusModelChangeEvent;
                        
		public enum StatusEnum { ON, OFF, IDLE, OK, INFO, WARN, ERROR, NotDefined };

        /// <summary>
        /// Seconds. It is read only when the constructor builds the timer, so the default of 60
        /// gives a 60000 ms reset delay.
        /// </summary>
        private int _resetInterval = 60;
        public int ResetInterval
		{
            get { return _resetInterval; }
            set { _resetInterval = value; }
		}

        private StatusEnum _status = StatusEnum.IDLE;
        /// <summary>
        /// Setting Status alone raises no event; listeners learn of it only when Message or
        /// Progress changes afterwards.
        /// </summary>
        public StatusEnum Status
        {
            get { return _status; }
            set
            {
                if (value != _status) _status = value;
            }
        }

        private StatusEnum _defaultStatus = StatusEnum.IDLE;
        public StatusEnum DefaultStatus
        {
            get { return _defaultStatus; }
            set
            {
                if (value != _defaultStatus) _defaultStatus = value;
                // Status is forced to the new default whenever the default is set, even if the
                // default itself was unchanged.
                if (Status != _defaultStatus) Status = _defaultStatus;
            }
        }

        private string _message = "";
        public string Message
        {
            get { return _message; }
            set
            {
                if (!string.Equals(value, _message))
                {
                    _message = value;
                    OnStatusChange();
                }
            }
        }

        private int _progress = 0;
        public int Progress
        {
            get { return _progress; }
            set
            {
                if (_progress != value)
                {
                    _progress = value;
                    OnStatusChange();
                }
            }
        }

        private string _defaultMessage = "";
        public string DefaultMessage
        {
            get { return _defaultMessage; }
            // Raises DefaultStatusModelChangeEvent only when the text differs, then copies the
            // default into Message, which raises StatusModelChangeEvent if that differs too. A
            // default post therefore replaces any timed message at once.
            set
            {
                if (!string.Equals(value, _defaultMessage))
                {
                    _defaultMessage = value;
                    OnDefaultStatusChange();
                }
                if (!string.Equals(Message, _defaultMessage))
                {
                    Message = _defaultMessage;
                }
            }
        }

        private Timer _resetTimer;
        public StatusModel()
        {
            SetTimer();
        }

        private void SetTimer()
        {
            _resetTimer = new Timer();
            _resetTimer.Interval = ResetInterval*1000;
            // One-shot: each PostMessage restarts a single countdown instead of firing repeatedly.
            _resetTimer.AutoReset = false;
            _resetTimer.Elapsed += new ElapsedEventHandler(OnTimerEvent);
           
        }

        /// <summary>
        /// Runs on a thread-pool thread, as System.Timers.Timer does without a SynchronizingObject,
        /// so the change events raised here also arrive on that thread.
        /// </summary>
        private void OnTimerEvent(object source, ElapsedEventArgs e)
        {
            // Status is restored before Message so that handlers triggered by the message change
            // already see the default status.
            Status=DefaultStatus;
            Message = DefaultMessage;
        }

        private bool _persistentMsg = false;
        public bool PersistentMsg
        {
            get { return _persistentMsg; }
            set { _persistentMsg = value; }
        }

        public bool Errorneous(StatusEnum status)
        {
            return status != StatusEnum.WARN &&  status != StatusEnum.ERROR ;
        }

        public void PostDefaultMessage(string message)
		{
            PostDefaultMessage(StatusEnum.IDLE, message);
        }

        public void PostDefaultMessage(StatusEnum statusEnum, string message)
        {            
            // DefaultStatus goes first because its setter moves Status; by the time the
            // DefaultMessage setter raises the change event, both status and text are already the
            // new defaults.
            DefaultStatus = statusEnum;
            DefaultMessage = message;
        }

        public void PostMessage(StatusEnum status, string message)
		{
            // Status is set before Message because only the Message setter raises the change
            // event. Posting the same text as the current message raises no event, even if the
            // status changed.
            Status = status;
			Message = message;
            // Stop then Start restarts the full interval, so a message posted shortly before the
            // previous one expires still gets the whole delay.
            _resetTimer.Stop();
            //Start the timer to reset the status back to whatever the normal default state is
            _resetTimer.Start();       		
        }

        /// <summary>
        /// Not timed: a reset already started by an earlier PostMessage is stopped, so it does
        /// not overwrite this message.
        /// </summary>
        public void PostPersistentMessage(StatusEnum status, string message)
        {
            Status = status;
            Message = message;            
            _resetTimer.Stop();
        }

        public void OkMsg(string message)
        {
            PostMessage(StatusEnum.OK, message);
        }

        public void Info(string message)
        {
            PostMessage(StatusEnum.INFO, message);
        }

        public void Warn(string message)
        {
            PostMessage(StatusEnum.WARN, message);
        }

        public void Error(string message)
        {
            PostMessage(StatusEnum.ERROR, message);
        }

        /// <summary>
        /// Every entry in msgKeys is itself a resource key, not a literal value: for keys "A" and
        /// "B", the strings found for A and B fill {0} and {1} of the format found for messageKey.
        /// With no msgKeys, the format text is returned as is, without passing through
        /// string.Format.
        /// </summary>
        private string FormatMessageKeys(string messageKey, params string[] msgKeys)
        {
            string message = null;
            string[] fillMessage = null;
            string format = StatusModelResources.ResourceManager.GetString(messageKey);
            if (msgKeys != null && msgKeys.Length > 0)
            {
                fillMessage = new string[msgKeys.Length];
                for (int i = 0; i < msgKeys.Length; i++)
                {
                    fillMessage[i] = StatusModelResources.ResourceManager.GetString(msgKeys[i]);
                }
                message = string.Format(format, fillMessage);
            }
            else
            {
                message = format;
            }
            return message;
        }

        public void PostFormattedDefaultMessage(string messageKey, params string[] msgKeys)
        {
            PostFormattedDefaultMessage(StatusEnum.IDLE, messageKey, msgKeys);
        }

        public void PostFormattedDefaultMessage(StatusEnum status, string messageKey, params string[] msgKeys)
        {
            DefaultStatus = status;
            DefaultMessage = FormatMessageKeys(messageKey, msgKeys);
        }

        public void PostFormattedMessage(StatusEnum status, string messageKey, params string[] msgKeys)
        {
            Status = status;
            Message = FormatMessageKeys(messageKey, msgKeys);
            _resetTimer.Stop();
            //Start the timer to reset the status back to whatever the normal default state is
            _resetTimer.Start();
        }

        public void PostFormattedPersistentMessage(StatusEnum status, string messageKey, params string[] msgKeys)
        {
            Status = status;
            Message = FormatMessageKeys(messageKey, msgKeys);
            _resetTimer.Stop();
        }

        public void OkMsg(string messageKey, params string[] msgKeys)
        {
            PostFormattedMessage(StatusEnum.OK, messageKey, msgKeys);
        }

        public void Info(string messageKey, params string[] msgKeys)
        {
            PostFormattedMessage(StatusEnum.INFO, messageKey, msgKeys);
        }

        public void Warn(string messageKey, params string[] msgKeys)
        {
            PostFormattedMessage(StatusEnum.WARN, messageKey, msgKeys);
        }

        public void Error(string messageKey, params string[] msgKeys)
        {
            PostFormattedMessage(StatusEnum.ERROR, messageKey, msgKeys);
        }

        private void OnStatusChange()
        {
            if (null != StatusModelChangeEvent)
                StatusModelChangeEvent();
        }

        private void OnDefaultStatusChange()
        {
            if (null != DefaultStatusModelChangeEvent)
                DefaultStatusModelChangeEvent();
        }
    }
}
