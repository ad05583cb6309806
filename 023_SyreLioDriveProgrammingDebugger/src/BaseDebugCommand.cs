/*
 * Base for debugger commands that are kept and reused: it holds the drive connection, a list of
 * call arguments and the Result that a derived InvokeCommand fills in. A caller clears the
 * command, sets Communication, adds arguments and then calls InvokeCommand. Derived commands
 * report progress by publishing messages through the shared Messenger.
 */
using SyreLio.Core.Messages;
using System.Collections;
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Prism;

namespace SyreLio.DriveProgramming.Debugger
{
    public abstract class BaseDebugCommand :IDebugCommand, ICommutable
    {
        ICommunication _communication;
        public ICommunication Communication
        {
            get { return _communication; }
            set { _communication = value; }
        }
        public abstract bool InvokeCommand();

        #region Notification
        public event MessageHandler NewMessage;

        /// <summary>
        /// Publishes on the application-wide Messenger rather than raising NewMessage, so listeners
        /// must subscribe to BaseMessageNotification to see command messages.
        /// </summary>
        protected void InvokeHandler(BaseMessage msg)
        {
             Core.Base.Prism.Messenger.Instance.GetEvent<BaseMessageNotification>().Publish(msg);
        }
        #endregion

        #region IDebugCommand Members

        /// <summary>
        /// Command ID
        /// </summary>
        protected int _id;
        /// <summary>
        /// The one stored number serves both enums; for example, a command that sets _id to 56
        /// reports 56 cast to DebugCommandID and to InternalDebugCommandID alike.
        /// </summary>
        public DebugCommandID ID
        {
            get { return (DebugCommandID)_id; }
        }
        public InternalDebugCommandID InternalID
        {
            get { return (InternalDebugCommandID)_id; }
        }
        /// <summary>
        /// Arguments for the command
        /// </summary>
        protected ArrayList _args;
        /// <summary>
        /// The list is created on the first call, so a command that never receives an argument
        /// keeps _args null, and commands must check for null before reading it.
        /// </summary>
        public void AddArgument(ICallArg arg)
        {
            if (_args == null)
            {
                _args = new ArrayList();
            }
            _args.Add(arg);
        }
        /// <summary>
        /// Returned value from the command
        /// </summary>
        protected IReturnValue _res;
        public IReturnValue Result
        {
            get { return _res; }
        }
        /// <summary>
        /// Resets a reused command before its next call; _res is left untouched, so a command that
        /// fails before assigning it still exposes the previous Result.
        /// </summary>
        public void ClearCommand()
        {
            Communication = null;
            this.NewMessage = null;
            if (_args != null)
            {
                _args.Clear();
                _args = null;
            }
        }

        #endregion
    }

}
