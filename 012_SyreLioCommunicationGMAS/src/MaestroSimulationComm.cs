using System;
using SyreLio.Communication.Base;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS
{
	public class MaestroSimulationComm : GMASCommunication
	{
		#region Fields

		readonly int _connectionHandle;
		MMCSingleAxis _singleAxis;
		MMCGroupAxis _groupAxis;
		readonly MMCProfilerSimulator _profilerSim;
		#endregion // Fields

		#region Constructor

		public MaestroSimulationComm()
		{
			// Must run before the axes are built, because it fills the connection handle they are
			// created with.
			_profilerSim = MMCConnection.ConnectProfilerSimulator(out _connectionHandle, false);

			_singleAxis = new MMCSingleAxis("a01", _connectionHandle);
			_groupAxis = new MMCGroupAxis("v01", _connectionHandle);
		}

		#endregion

		#region Properties

		public MMCProfilerSimulator ProfilerSimulator
		{
			get { return _profilerSim; }
		}
		#endregion // Properties

		#region Methods

		#region events

		public override event CommunicationFailEventHandler<CommunicationFailEventArgs> CommunicationFailEvent;

		public override event EventHandler AcceptResultEvent;

		#endregion //events

		/// <summary>
		/// The axisName argument is ignored: every call returns the same instance built in the
		/// constructor, so all callers share one axis object.
		/// </summary>
		public override MMCSingleAxis GetSingleAxisInstance(string axisName)
		{
			return _singleAxis;
		}

		/// <summary>
		/// Also ignores axisName and always hands back the one group created at construction.
		/// </summary>
		public override MMCGroupAxis GetGroupAxisInstance(string axisName)
		{
			return _groupAxis;
		}
		#endregion // Methods
	}
}
