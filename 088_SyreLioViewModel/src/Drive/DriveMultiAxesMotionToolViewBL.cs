/*
 * Keeps a reference count of the single-axis targets shown in the multi-axes motion tool. When a
 * target is first counted, it asks the shared DriveBulkReadingTasks singleton to bulk-read that
 * target every 200 ms. The bulk reader calls back into GetListOfBulkReadCommands to learn which
 * parameters to read, and into UpdateBulkReadResult to hand back their values. Launch subscribes
 * to communication events and reschedules reads for every counted target; Stop undoes both. When a
 * counted target disconnects, each axis in the tool's design list that is bound to it is marked
 * Disconnected.
 */
using System;
using System.Collections.Generic;
using SyreLio.Communication.Base;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Perspectives.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Workspace.Action.ErrorHandling;

namespace SyreLio.View.Model.Drive
{
    public class DriveMultiAxesMotionToolViewBL : IDriveBulkReadModel
    {
        /// <summary>
        /// Guards displayedTargets inside AddTarget and RemoveTarget.
        /// </summary>
        private readonly object syncObj = new Object();

        /// <summary>
        /// Maps each displayed target to its number of adds minus removes; an entry is dropped once
        /// its count reaches zero.
        /// </summary>
        private readonly Dictionary<SingleAxisTargetModel, int> displayedTargets;
        private readonly DriveBulkReadingTasks _bulkReadingTasks;
        private readonly DriveMultiAxesMotionToolModel _toolModel;
        /// <summary>
        /// The 200 ms period passed to every bulk read this class schedules.
        /// </summary>
        readonly TimeSpan readingInterval = new TimeSpan(0, 0, 0, 0, 200);

        private readonly CommonAxisMotionToolViewBL _commonAxis;

        public DriveMultiAxesMotionToolViewBL(DriveMultiAxesMotionToolModel toolModel)
        {
            _toolModel = toolModel;
            displayedTargets = new Dictionary<SingleAxisTargetModel, int>();
            _bulkReadingTasks = DriveBulkReadingTasks.Instance;
            _commonAxis = CommonAxisMotionToolViewBL.Instance;
        }

        /// <summary>
        /// Acts only on Disconnect events for SingleAxisTargetModel targets that are currently
        /// counted; any other event returns early.
        /// </summary>
        private void Target_CommunicationEvent(CommunicationEventData data)
        {
            var targetModel = data.TargetModel as SingleAxisTargetModel;
            if (targetModel == null)
                return;

            if (data.CommunicationEventType != CommunicationEventType.Disconnect)
                return;

            if (!displayedTargets.ContainsKey(targetModel))
                return;

            // Design list entries that are not AxisMotionToolModel are skipped, and every axis
            // bound to the disconnected target is marked, not just the first.
            foreach (var baseAxis in _toolModel.DesignList)
            {
                var realAxisModel = baseAxis as AxisMotionToolModel;
                if (realAxisModel != null && Equals(realAxisModel.SelectedTarget, targetModel))
                    realAxisModel.DriveStatus = AxisState.Disconnected;
            }
        }

        public void AddTarget(SingleAxisTargetModel targetModel, bool run = true)
        {
            // Scheduling happens outside the lock and only when the target had no entry. For
            // example, the first AddTarget sets the count to 1 and schedules a read; a second call
            // raises it to 2 and schedules nothing.
            bool addAfterClose = false;
            lock (syncObj)
            {
                if (!displayedTargets.ContainsKey(targetModel))
                {
                    displayedTargets.Add(targetModel, 0);
                    addAfterClose = true;
                }

                displayedTargets[targetModel] = displayedTargets[targetModel] + 1;
            }

            if (addAfterClose)
                _bulkReadingTasks.ScheduleOrRefreshExistingBulkRead(targetModel, this, readingInterval);
        }

        public void RemoveTarget(SingleAxisTargetModel targetModel)
        {
            lock (syncObj)
            {
                // Null or uncounted targets are ignored, so a remove without a matching add does
                // nothing.
                if (targetModel == null || !displayedTargets.ContainsKey(targetModel))
                    return;

                // For example, a count of 2 drops to 1 and the method returns; a count of 1 drops
                // to 0, the entry is removed, and the read is unscheduled after the lock is
                // released.
                displayedTargets[targetModel] = displayedTargets[targetModel] - 1;
                if (displayedTargets[targetModel] > 0)
                    return;

                displayedTargets.Remove(targetModel);
            }
            _bulkReadingTasks.UnscheduleBulkRead(targetModel, this);
        }

        public void Launch()
        {
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(Target_CommunicationEvent);
            // Covers targets added before Launch and targets kept across a Stop, since Stop does
            // not clear the counts.
            foreach (var target in displayedTargets.Keys)
                _bulkReadingTasks.ScheduleOrRefreshExistingBulkRead(target, this, readingInterval);
        }

        public void Stop()
        {
            Messenger.Instance.GetEvent<CommunicationEvent>().Unsubscribe(Target_CommunicationEvent);
            foreach (var target in displayedTargets.Keys)
                _bulkReadingTasks.UnscheduleBulkRead(target, this);
        }


        /// <summary>
        /// Called by the bulk reader with parameter-name-to-value pairs for one target.
        /// </summary>
        public void UpdateBulkReadResult(SingleAxisTargetModel targetModel, Dictionary<string, object> result)
        {
            targetModel.UpdateManyParams(result);
            //update last drive fault
            targetModel.ReadParameter("LastDriveFault");

        }

        /// <summary>
        /// Builds the shared multi-motion commands first, then adds one drive-family set. Gold or
        /// Plat drives get the old Gold set when their firmware main version is below
        /// NotationConventions.PU_VU_FirmwareVersion, and the current Gold set otherwise; all other
        /// drives get the SimpliQ set.
        /// </summary>
        public List<DriveBulkReadingTasks.DriveCommand> GetListOfBulkReadCommands(SingleAxisTargetModel targetModel)
        {
            List<DriveBulkReadingTasks.DriveCommand> retVal = new List<DriveBulkReadingTasks.DriveCommand>();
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
                //Adding SimpliQ parameters
                _commonAxis.AddParamsToRetVal(_commonAxis.SimpliQMotionParamerter, retVal, targetModel);
            }

            return retVal;
        }

        #region IDriveBulkReadModel

        public void NotifyCommandWithSyntaxError(SingleAxisTargetModel targetModel, Dictionary<string, string> commandsErrs)
        {
            // nop
        }

        #endregion IDriveBulkReadModel

    }
}
