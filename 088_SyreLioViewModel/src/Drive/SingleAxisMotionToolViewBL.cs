/*
 * Feeds a single-axis motion tool with periodic drive reads. Launch subscribes to communication
 * events and schedules the tool's selected target on the shared DriveBulkReadingTasks instance
 * every 200 ms. SetTarget moves that schedule from one target to another, and Stop unschedules it
 * and unsubscribes. On each read, GetListOfBulkReadCommands builds the parameter list from the
 * shared CommonAxisMotionToolViewBL according to drive family and firmware, and
 * UpdateBulkReadResult stores the values on the target and refreshes the tool. A disconnect of the
 * selected target clears the tool's parameters.
 */
using System;
using System.Collections.Generic;
using SyreLio.Core.Base.Prism;
using SyreLio.Target.Model;
using SyreLio.Workspace.Action.ErrorHandling;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.View.Model.Drive
{
    public class SingleAxisMotionToolViewBL : IDriveBulkReadModel
    {
        private readonly Tools.Model.Drive.SingleAxisMotionToolModel _toolModel;

        private SingleAxisTargetModel _currentTargetModel;
        private readonly DriveBulkReadingTasks _bulkReadingThread; // reads data from a drive periodically

        private readonly CommonAxisMotionToolViewBL _commonAxis;
        private readonly TimeSpan readingInterval;

        /// <summary>
        /// True between Launch and Stop; SetTarget schedules a new target only while it is set.
        /// </summary>
        private bool _isActivated;

        public SingleAxisMotionToolViewBL(Tools.Model.Drive.SingleAxisMotionToolModel toolModel)
        {
            _isActivated = false;

            _commonAxis = CommonAxisMotionToolViewBL.Instance;

            _bulkReadingThread = DriveBulkReadingTasks.Instance;
            _toolModel = toolModel;
            readingInterval = new TimeSpan(0, 0, 0, 0, 200);
        }

        private void Target_CommunicationEvent(CommunicationEventData data)
        {
            SingleAxisTargetModel targetModel = data.TargetModel as SingleAxisTargetModel;
            if (targetModel == null)
            {
                return;
            }
            // Compares against the tool model's selected target, not against _currentTargetModel.
            if (data.CommunicationEventType == Communication.Base.CommunicationEventType.Disconnect &&
                Equals(_toolModel.SelectedTarget, targetModel))
            {
                _toolModel.ClearParameters();
            }
        }

        public void UpdateBulkReadResult(SingleAxisTargetModel targetModel, Dictionary<string, object> result)
        {
            // Update regular parameters
            targetModel.UpdateManyParams(result);
            //Read last drive fault
            targetModel.ReadParameter("LastDriveFault");
            // read Velocity Error 
            targetModel.ReadParameter("VelocityError");
            // read PositionError
            targetModel.ReadParameter("PositionError");

            // Values are stored on the target and three parameters are read individually even when
            // disconnected; only the tool refresh depends on the connection.
            if (targetModel.Connected)
                _toolModel.RefreshParameters();
        }

        public List<DriveBulkReadingTasks.DriveCommand> GetListOfBulkReadCommands(SingleAxisTargetModel targetModel)
        {
            List<DriveBulkReadingTasks.DriveCommand> retVal = new List<DriveBulkReadingTasks.DriveCommand>();

            //Add simple parameters
            _commonAxis.AddParamsToRetVal(_commonAxis.SingleMotionParameters, retVal, targetModel);

            //Add simple G/P-Drive parameters
            if (targetModel.IsGoldOrPlatDrive())
            {
                // Gold or Plat drives whose firmware main version is below the threshold get the
                // old parameter list and newer ones get the current list; all other drives get the
                // SimpliQ list.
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

        public void NotifyCommandWithSyntaxError(
           SingleAxisTargetModel targetModel,
           Dictionary<string, string> commandsErrs)
        {

        }

        public void Launch()
        {
            _isActivated = true;
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(Target_CommunicationEvent);
            // If there is no selection, or it is not single-axis, the subscription stays active
            // but nothing is scheduled.
            _currentTargetModel = _toolModel.SelectedTarget as SingleAxisTargetModel;
            if (_currentTargetModel == null)
            {
                return;
            }
            _bulkReadingThread.ScheduleOrRefreshExistingBulkRead(_currentTargetModel,
                                                                 this,
                                                                 readingInterval);
        }

        public void Stop()
        {
            _isActivated = false;
            Messenger.Instance.GetEvent<CommunicationEvent>().Unsubscribe(Target_CommunicationEvent);
            if (_currentTargetModel == null)
            {
                return;
            }
            _bulkReadingThread.UnscheduleBulkRead(_currentTargetModel, this);

            // When data load is on at stop, the tool shows DataLoad as the drive status.
            if (_currentTargetModel.DataLoadOn)
            {
                _toolModel.DriveStatus = Tools.Model.AxisState.DataLoad;
            }
        }

        public void SetTarget(SingleAxisTargetModel targetModel)
        {
            // Setting the same target again does nothing; otherwise the old target is unscheduled
            // even while inactive.
            if (Equals(_currentTargetModel, targetModel))
            {
                return;
            }

            if (_currentTargetModel != null)
            {
                _bulkReadingThread.UnscheduleBulkRead(_currentTargetModel, this);
            }

            if (_isActivated)
            {
                _bulkReadingThread.ScheduleOrRefreshExistingBulkRead(targetModel, this, readingInterval);
            }

            _currentTargetModel = targetModel;
        }
    }
}
