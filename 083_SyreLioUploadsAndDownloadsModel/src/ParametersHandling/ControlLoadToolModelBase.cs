using System.Collections.Generic;
using System.Linq;
using SyreLio.Communication.Base;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
    /// <summary>
    /// Class represents base model for Uploads and Downloads modules
    /// </summary>
    public class ControlLoadToolModelBase : ToolModel
    {
        #region Protected Members
        private bool _stopIfComError;
        /// <summary>
        /// Default of 500 is exposed through CommandTimeout.
        /// </summary>
        public int _commandTimeout = 500;
        private Dictionary<string, ICommunication> _communications;
        private Dictionary<string, TargetModel> _targets;
        private bool _verificationResult;
        private string _verificationResultMessage;
        /// <summary>
        /// Starts empty rather than null so callers can compare or format it without a null check.
        /// </summary>
        private string _operationName = string.Empty;
        #endregion Protected Members

        #region Properties

        /// <summary>
        /// Time of the timeout 
        /// </summary>
        public int CommandTimeout { get { return _commandTimeout; } set { _commandTimeout = value; } }

        /// <summary>
        /// Gets or sets whether the operation should stop if communication error occured
        /// </summary>
        public bool StopIfComError { get { return _stopIfComError; } set { _stopIfComError = value; } }

        /// <summary>
        /// Gets or sets the communications dictionary
        /// </summary>
        public Dictionary<string, ICommunication> Communications { get { return this._communications; } set { this._communications = value; } }

        /// <summary>
        /// Gets or sets the targets dictionary
        /// </summary>
        public Dictionary<string, TargetModel> Targets
        {
            get { return this._targets; }
            set
            {
                this._targets = value;
                // Setting Targets rebuilds Communications from each target's Communication, so
                // both dictionaries always share the same keys; a null value throws here.
                this.Communications = this._targets.ToDictionary(k => k.Key, k => k.Value.Communication);
            }
        }

        /// <summary>
        /// Gets or sets whether the verification passed or not
        /// </summary>
        public bool VerificationResult { get { return _verificationResult; } set { _verificationResult = value; } }

        /// <summary>
        /// Gets or sets the verification result message
        /// </summary>
        public string VerificationResultMessage { get { return _verificationResultMessage; } set { _verificationResultMessage = value; } }

        /// <summary>
        /// Gets or sets the operation command name css, tx
        /// </summary>
        public string OperationName { get { return _operationName; } set { _operationName = value; } }
        #endregion
    }
}
