
/*
 * Mirrors a group's packed status register as two observable enum properties for bound listeners.
 * Writing StatusRegister decodes a group state and a motion state from its bits, each through an
 * ordered chain of checks where the first set bit wins. It then raises change notifications,
 * announcing the derived properties before StatusRegister itself. The derived setters can also be
 * written directly, and a later register write replaces those values.
 */
using System.ComponentModel;

namespace SyreLio.Target.Model.ErrorHandling
{
	public class GmasAxesGroupStatus : INotifyPropertyChanged
	{
		/// <summary>
		/// Until a register value maps to a state, the group reads as disabled.
		/// </summary>
		private GroupStatus _groupState = GroupStatus.NC_GROUP_DISABLED_MASK;
		private GroupMotionStatus _groupMotionState;
		private uint _statusRegister;

		public GroupStatus GroupState
		{
			get { return _groupState; }
			set
			{
				if (_groupState == value) return;
				_groupState = value;
				NotifyPropertyChanged("GroupState");
			}
		}

		public GroupMotionStatus GroupMotionState
		{
			get { return _groupMotionState; }
			set
			{
				if (_groupMotionState == value) return;
				_groupMotionState = value;
				NotifyPropertyChanged("GroupMotionState");
			}
		}

		public uint StatusRegister
		{
			get { return _statusRegister; }
			set
			{
				if (_statusRegister == value) return;
				_statusRegister = value;
				// When no group bit is set, the previous GroupState is kept, unlike the motion
				// state below.
				var newState = ParseMotionStatusAndSetPlcState(_statusRegister);
				if (newState.HasValue)
					GroupState = newState.Value;
				GroupMotionState = ParseStatusAndSetPlcState(_statusRegister);

				NotifyPropertyChanged("StatusRegister");
			}
		}

		/// <summary>
		/// The check order sets the priority: 0x06000 has both the error-stop and the moving bits,
		/// so it yields error stop.
		/// </summary>
		private GroupStatus? ParseMotionStatusAndSetPlcState(ulong state)
		{
			//ErrorStop
			if ((state & 0x04000) > 0) return GroupStatus.NC_GROUP_ERROR_STOP_MASK;
			//Standby
			if ((state & 0x020000) > 0) return GroupStatus.NC_GROUP_STANDBY_MASK;
			//Disabled
			if ((state & 0x010000) > 0) return GroupStatus.NC_GROUP_DISABLED_MASK;
			//Homing
			if ((state & 0x008000) > 0) return GroupStatus.NC_GROUP_HOMING_MASK;
			//Moving
			if ((state & 0x02000) > 0) return GroupStatus.NC_GROUP_MOVING_MASK;
			//Stopping
			if ((state & 0x01000) > 0) return GroupStatus.NC_GROUP_STOPPING_MASK;
			//Synchronized motion
			if ((state & 0x00010) > 0) return GroupStatus.NC_GROUP_SYNCHRONIZED_MOTION_MASK;


			return null;
		}

		private GroupMotionStatus ParseStatusAndSetPlcState(ulong state)
		{
			//Constant Velocity
			if ((state & 0x00004) > 0) return GroupMotionStatus.NC_AXIS_CONSTANT_VELOCITY_MASK;
			//Accelerating
			if ((state & 0x00002) > 0) return GroupMotionStatus.NC_AXIS_ACCELERATING_MASK;
			//Decelerating
			if ((state & 0x00001) > 0) return GroupMotionStatus.NC_AXIS_DECELERATING_MASK;
			//Track Superposed Motion Finished
			if ((state & 0x040000) > 0) return GroupMotionStatus.NC_AXIS_TRACK_NO_MOTION_MASK;

			// With no motion bit set, the motion state falls back to the enum's zero value.
			return 0;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
