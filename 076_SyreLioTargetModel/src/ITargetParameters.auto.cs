using SyreLio.Communication.Base;

namespace SyreLio.Target.Model
{
	/// <summary>
	///   This interface expose all the needed properties of a target
	///   in order to be valid during an offline mode
	/// </summary>
	public interface ITargetParameters
	{
		/// <summary>
		/// These values stand in for data normally read from a connected device, so the target
		/// stays valid in offline mode.
		/// </summary>
		uint AnInputCount
		{
			get;
			set;
		}

		uint AnOutputCount
		{
			get;
			set;
		}

		BaudRateCAN BaudRateCAN
		{
			get;
			set;
		}

		uint BGCycleTime
		{
			get;
			set;
		}

		bool CAN
		{
			get;
			set;
		}

		uint CycleTime
		{
			get;
			set;
		}

		/// <summary>
		/// This holds an enum member, not the divisor itself; see the TimeDivider names.
		/// </summary>
		TimeDivider CycleTimeDivider
		{
			get;
			set;
		}

		int CycleTimeModulo
		{
			get;
			set;
		}

		uint DiInputCount
		{
			get;
			set;
		}

		uint DiOutputCount
		{
			get;
			set;
		}

		bool DoutSupport
		{
			get;
			set;
		}

		string Functionality
		{
			get;
			set;
		}

		bool HbtSupport
		{
			get;
			set;
		}

		uint IOModuleType
		{
			get;
			set;
		}

		uint MBCycleTime
		{
			get;
			set;
		}

		NNC Nnc
		{
			get;
			set;
		}

		bool ReceiveFBstatus
		{
			get;
			set;
		}

		string ResID
		{
			get;
			set;
		}

		uint SyncDelayTime
		{
			get;
			set;
		}
	}
}
