/*
 * Shared core of a drive debugger that forwards debug commands to the target over the target
 * model's connection. Commands are looked up by ID in one of two tables: a static table shared by
 * every debugger instance, or a per-instance table of internal commands. Each send clears the
 * stored command object, gives it the target's connection and the call arguments, and then runs
 * it. Setting Image hands the path to InitParser, which is defined elsewhere in this partial
 * class.
 */
using System;
using System.Collections.Generic;
using SyreLio.Core.Messages;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Communication.Base;

namespace SyreLio.DriveProgramming.Debugger
{
    public abstract partial class BaseDebugger : IDebugger
    {
        #region IDebuggerSupport Members
        MessageFilter _messageFilter;
        public MessageFilter MessageFilter
        {
            get
            {
                return this._messageFilter;
            }
            set
            {
                this._messageFilter = value;
            }
        }

        /// <summary>
        /// The result of MessageFilter.Accept is discarded, and MessageFilter must be set before
        /// any message arrives.
        /// </summary>
        public virtual void ReceiveMessage(BaseMessage message)
        {
            MessageFilter.Accept(message.MessageType);
        }
        #endregion



        #region IDebugger Members

        /// <summary>
        /// Returns null while no target model is assigned, and both SendDebugCommand overloads
        /// refuse to run in that case.
        /// </summary>
        public ICommunication Communication
        {
            get
            {
                if (null != TargetModel)
                    return TargetModel.Communication;
                return null;
            }
        }
        SingleAxisTargetModel _targetModel;
        public SingleAxisTargetModel TargetModel
        {
            get
            {
                return this._targetModel;
            }
            set
            {
                this._targetModel = value;
            }
        }
        string _source;
        public string Source
        {
            get
            {
                return this._source;
            }
            set
            {
                this._source = value;
            }
        }
        protected string _image;
        public string Image
        {
            get
            {
                return this._image;
            }
            set
            {
                this._image = value;
                // If InitParser rejects the path, Image becomes null rather than going back to its
                // earlier value.
                if (!InitParser(_image))
                    _image = null;
            }
        }
        /// <summary>
        /// Used as the default entry point; DebugHelper also falls back to "main()" when no label
        /// is given.
        /// </summary>
        protected string _startLabel = "main()";
        public string StartLabel
        {
            get
            {
                return this._startLabel;
            }
            set
            {
                this._startLabel = value;
            }
        }
        public virtual bool IsRunning
        {
            get { return false; }
        }
        /// <summary>
        /// Static, so every debugger instance shares one set of command objects, and a command's
        /// arguments and Result belong to whichever call ran it last.
        /// </summary>
        protected static Dictionary<DebugCommandID, IDebugCommand> _cmdArray;
        /// <summary>
        /// Returns false when the table is missing or empty, when no target model is set, or when
        /// the ID is unknown; otherwise returns the command's own result. Every stored command must
        /// derive from BaseDebugCommand, or the cast below throws.
        /// </summary>
        public virtual bool SendDebugCommand(DebugCommandID id, ICallArg[] args)
        {
            if ((_cmdArray == null) || (_cmdArray.Count <= 0) || (null == TargetModel))
                return false;
            if (!_cmdArray.ContainsKey(id))
                return false;

            IDebugCommand cmd = null;
            int i = 0;
            if (_cmdArray.TryGetValue(id, out cmd))
            {
                ((BaseDebugCommand)cmd).ClearCommand();
                cmd.Communication = TargetModel.Communication;
                if (args != null)
                {
                    for (i = 0; i < args.Length; i++)
                    {
                        cmd.AddArgument(args[i]);
                    }
                }
            }
            else
                return false;
            if (cmd == null)
                return false;
            return cmd.InvokeCommand();
        }

        protected Dictionary<InternalDebugCommandID, IDebugCommand> _internalcmdArray;
        /// <summary>
        /// Same flow as the public overload, but it uses the per-instance internal table and checks
        /// the Communication property, which is null whenever TargetModel is null.
        /// </summary>
        public virtual bool SendDebugCommand(InternalDebugCommandID id, ICallArg[] args)
        {
            if ((_internalcmdArray == null) || (_internalcmdArray.Count <= 0) || (null == this.Communication))
                return false;
            if (!_internalcmdArray.ContainsKey(id))
                return false;

            IDebugCommand cmd = null;
            int i = 0;
            if (_internalcmdArray.TryGetValue(id, out cmd))
            {
                ((BaseDebugCommand)cmd).ClearCommand();
                cmd.Communication = TargetModel.Communication;
                if (args != null)
                {
                    for (i = 0; i < args.Length; i++)
                    {
                        cmd.AddArgument(args[i]);
                    }
                }
            }
            else
                return false;
            if (cmd == null)
                return false;
            return cmd.InvokeCommand();
        }
        /// <summary>
        /// Returns null for an unknown ID; _internalcmdArray must already be assigned, because
        /// TryGetValue on a null table throws.
        /// </summary>
        public BaseDebugCommand GetDebugCommand(InternalDebugCommandID id)
        {
            IDebugCommand cmd = null;
            if (_internalcmdArray.TryGetValue(id, out cmd))
            {
                return (BaseDebugCommand)cmd;
            }
            return null;
        }
        #endregion
    }


}
