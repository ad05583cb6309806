/*
 * Keeps a periodic bulk read of motion parameters running for one single-axis drive on behalf of
 * an AxisMotionToolModel. Launch subscribes to workspace status changes and schedules a 200 ms
 * read with the shared DriveBulkReadingTasks; Stop reverses both. SetTarget moves the schedule
 * from one drive to another, and it schedules the new drive only while activated. The reading
 * tasks call GetListOfBulkReadCommands to learn which parameters to read. They pass the values
 * back through UpdateBulkReadResult, where the first result after a target change triggers a
 * single parameter refresh.
 */
using System;
using System.Collections.Generic;
using SyreLio.Core.Base.Strings;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.View.Model.Drive;
using SyreLio.Workspace.Action.ErrorHandling;

namespace SyreLio.Tuner.ViewModel
{

    public class AxisMotionToolModelBL : IDriveBulkReadModel
    {
        private readonly AxisMotionToolModel _toolModel;
        /// <summary>
        /// Set to true on construction and whenever the target changes, and cleared by the first
        /// bulk result. The field is volatile, so UpdateBulkReadResult sees the latest value
        /// written by SetTarget.
        /// </summary>
        private volatile bool _isNewTarget = true;
        private SingleAxisTargetModel _currentTargetModel;
        private bool _isActivated;

        private readonly CommonAxisMotionToolViewBL _commonAxis;
        private readonly DriveBulkReadingTasks _bulkReadingThread;
        /// <summary>
        /// The 200 ms period is passed on every scheduling call.
        /// </summary>
        private readonly TimeSpan _readingInterval;

        public AxisMotionToolModelBL( AxisMotionToolModel toolModel )
        {
            _isActivated = false;
            _toolModel = toolModel;
            _commonAxis = CommonAxisMotionToolViewBL.Instance;
            _bulkReadingThread = DriveBulkReadingTasks.Instance;
            _readingInterval = new TimeSpan( days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: 200 );
        }

        /// <summary>
        /// Only a disconnect of the currently tracked target changes DriveStatus. Reconnects and
        /// other targets are ignored.
        /// </summary>
        private void ChangeStatusEvent( object sender, TargetModelEventArgs targetModelEventArgs )
        {
            // Only handling changes of single axis targets
            var singleAxisTargetModel = targetModelEventArgs.Target as SingleAxisTargetModel;
            if ( singleAxisTargetModel == null )
            {
                return;
            }

            // verifying if the target is disconnected and is the selected drive
            if (!singleAxisTargetModel.Connected && object.Equals(_currentTargetModel, singleAxisTargetModel))
            {
                _toolModel.DriveStatus = AxisState.Disconnected;
            }
        }

        /// <summary>
        /// The target is taken from SelectedTarget only when SetTarget has not already set one.
        /// With no single-axis target, the method stays subscribed but schedules nothing, and a
        /// later SetTarget schedules because _isActivated is already true.
        /// </summary>
        public void Launch()
        {
            _isActivated = true;
            MainModel.Instance.Workspace.ChangeStatusEvent += ChangeStatusEvent;

			if (_currentTargetModel == null)
			{
				_currentTargetModel = _toolModel.SelectedTarget as SingleAxisTargetModel;
			}

            if (_currentTargetModel == null)
            {
                return;
            }

            _bulkReadingThread.ScheduleOrRefreshExistingBulkRead( _currentTargetModel, this, _readingInterval );
        }

        /// <summary>
        /// _currentTargetModel is kept, so the next Launch reschedules the same drive.
        /// </summary>
        public void Stop()
        {
            _isActivated = false;

            MainModel.Instance.Workspace.ChangeStatusEvent -= ChangeStatusEvent;

            if (_currentTargetModel == null)
            {
                return;
            }
            
            _bulkReadingThread.UnscheduleBulkRead( _currentTargetModel, this );

            if ( _currentTargetModel.DataLoadOn )
            {
                _toolModel.DriveStatus = AxisState.Disconnected;
            }
        }

        /// <summary>
        /// Example: switching from drive A to drive B while activated unschedules A and schedules
        /// B. While inactive, A is unscheduled and B is only recorded for Launch. Passing the
        /// current target returns early, with no refresh.
        /// </summary>
        public void SetTarget( SingleAxisTargetModel targetModel )
        {
            if ( object.Equals( _currentTargetModel, targetModel ) )
            {
                return;
            }
			
            _isNewTarget = true;

            if ( _currentTargetModel != null )
            {
                _bulkReadingThread.UnscheduleBulkRead( _currentTargetModel, this );
            }
            if ( _isActivated )
            {
                _bulkReadingThread.ScheduleOrRefreshExistingBulkRead( targetModel, this, _readingInterval );
            }

            _currentTargetModel = targetModel;
        }

        #region IDriveBulkReadModel

        /// <summary>
        /// All values are applied first, then LastDriveFault is read separately.
        /// </summary>
        public void UpdateBulkReadResult( SingleAxisTargetModel targetModel, Dictionary<string, object> result )
        {
            targetModel.UpdateManyParams( result );
            targetModel.ReadParameter( "LastDriveFault" );

            if ( !_isNewTarget )
            {
                return;
            }

            _toolModel.RefreshParametersOnce();

            _isNewTarget = false;
        }

		/// <summary>
		/// The common multi-motion set is always included. Gold or Plat drives then add the old or
		/// new gold set depending on firmware; for example, firmware below PU_VU_FirmwareVersion
		/// gets OldGoldMotionParameters. All other drives add SimpliQMotionParamerter.
		/// </summary>
		public List<DriveBulkReadingTasks.DriveCommand> GetListOfBulkReadCommands( SingleAxisTargetModel targetModel )
        {
            var retVal = new List<DriveBulkReadingTasks.DriveCommand>();

			_commonAxis.AddParamsToRetVal(_commonAxis.MultiMotionParameters, retVal, targetModel);
			if (targetModel.IsGoldOrPlatDrive())
			{
				if (targetModel.FirmwareMainVersion < NotationConventions.PU_VU_FirmwareVersion)
				{
					_commonAxis.AddParamsToRetVal(_commonAxis.OldGoldMotionParameters, retVal, targetModel);
				}
				else
				{
					_commonAxis.AddParamsToRetVal(_commonAxis.GoldMotionParameters, retVal, targetModel);
				}
			}
			else
			{
				_commonAxis.AddParamsToRetVal(_commonAxis.SimpliQMotionParamerter, retVal, targetModel);
			}

			return retVal;
        }

	    public void NotifyCommandWithSyntaxError( SingleAxisTargetModel targetModel, Dictionary<string, string> commandsErrs )
        {
        }

        #endregion

    }
}
