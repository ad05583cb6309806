/*
 * Wraps one text message as event data that handlers can receive as EventArgs.
 */
namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    using System;

    public class EventMessage : EventArgs
    {
        #region Constructor

        public EventMessage(string message)
		{
			this.Message = message;
		}

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Only the constructor sets this; a null message is stored unchanged.
        /// </summary>
        public string Message { get; private set; }

        #endregion Properties
    }
}
