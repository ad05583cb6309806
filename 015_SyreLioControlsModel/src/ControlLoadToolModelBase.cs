/*
 * Carries the shared settings of a control load tool: a command timeout, a flag to stop on a
 * communication error, target and communication maps keyed by the same strings, and a verification
 * result with its message and an operation name. Most members just store and return values; the
 * Targets setter is the only one that derives anything.
 */
using SyreLio.Communication.Base;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.Controls.Model
{
	public class ControlLoadToolModelBase : ToolModel
	{
		/// <summary>
		/// Defaults to 500 and is public, so callers can set it directly or through CommandTimeout.
		/// </summary>
		public int _commandTimeout = 500;
		private bool _stopIfComError;
		private Dictionary<string, ICommunication> _communications;
		private Dictionary<string, TargetModel> _targets;
		private bool _verificationResult;
		private string _verificationResultMessage;
		private string _operationName = string.Empty;

		public int CommandTimeout
		{
			get
			{
				return _commandTimeout;
			}
			set
			{
				_commandTimeout = value;
			}
		}

		public bool StopIfComError
		{
			get
			{
				return _stopIfComError;
			}
			set
			{
				_stopIfComError = value;
			}
		}

		public Dictionary<string, ICommunication> Communications
		{
			get
			{
				return _communications;
			}
			set
			{
				_communications = value;
			}
		}

		public Dictionary<string, TargetModel> Targets
		{
			get
			{
				return _targets;
			}
			set
			{
				_targets = value;
				// Replaces any earlier Communications map with one built from each target's
				// Communication under the same key, so targets {A: t1} give {A: t1.Communication}.
				Communications = _targets.ToDictionary(k => k.Key, k => k.Value.Communication);
			}
		}

		public bool VerificationResult
		{
			get
			{
				return _verificationResult;
			}
			set
			{
				_verificationResult = value;
			}
		}

		public string VerificationResultMessage
		{
			get
			{
				return _verificationResultMessage;
			}
			set
			{
				_verificationResultMessage = value;
			}
		}

		public string OperationName
		{
			get
			{
				return _operationName;
			}
			set
			{
				_operationName = value;
			}
		}
	}
}
