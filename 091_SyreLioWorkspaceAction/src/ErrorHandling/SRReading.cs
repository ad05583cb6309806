/*
 * Keeps drive status current by running periodic bulk reads through DriveBulkReadingTasks. On each
 * cycle it asks for "SR", plus "WI[30]" on drives that qualify, and writes the returned values
 * onto the target model. A single lazily created instance is registered as the bulk-read model.
 * Reading is switched on at creation when the general settings enable it, and is later scheduled
 * or unscheduled from the settings change event. A null reply from the drive is treated as a
 * communication fault, which disconnects the target.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Common.Logging;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;


namespace SyreLio.Workspace.Action.ErrorHandling
{
    public class SRReading : IDriveBulkReadModel
    {
        /// <summary>
        /// Lock object for GetInstance, so that concurrent first calls create one instance and add
        /// one event subscription.
        /// </summary>
        private static readonly object syncRoot = new object();
        private static SRReading _instance;
        private static readonly ILog log = LogManager.GetLogger(typeof(SRReading));

        /// <summary>
        /// Assigned in GetInstance before SrReadingChangeStatus can run, because that static
        /// handler uses it.
        /// </summary>
        private static DriveBulkReadingTasks bulkReadingThread;
        /// <summary>
        /// Private constructor, so instances come only from GetInstance.
        /// </summary>
        SRReading()
        {
        }

        public static SRReading Instance
        {
            get { return GetInstance(); }
        }

        /// <summary>
        /// Every call takes the lock. Only the first call creates the instance, captures the bulk
        /// reader, schedules reading if the setting is on, and subscribes to the setting's change
        /// event. Later calls just return the stored instance.
        /// </summary>
        public static SRReading GetInstance()
        {
            lock (syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new SRReading();
                    // Must come before the SrReadingChangeStatus call below, which uses
                    // bulkReadingThread.
                    bulkReadingThread = DriveBulkReadingTasks.Instance;
                    if (EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsSRReadingThreadEnable)
                        SrReadingChangeStatus(true, new EventArgs());

                    // Subscribed inside the null check, so the handler is attached once however
                    // often GetInstance is called.
                    GeneralSettings.SrReadingThreadPropertyChanged += new GeneralSettings.BoolValueChanged(SrReadingChangeStatus);
                }
                return _instance;
            }
        }

        /// <summary>
        /// true schedules this model, or refreshes its schedule, with a 5-second TimeSpan; false
        /// unschedules it. Both calls pass null as the first argument and depend on _instance and
        /// bulkReadingThread already being set by GetInstance.
        /// </summary>
        public static void SrReadingChangeStatus(bool newValue, EventArgs e)
        {
            if (newValue)
                bulkReadingThread.ScheduleOrRefreshExistingBulkRead(null, _instance, new TimeSpan(0, 0, 0, 5));
            else
                bulkReadingThread.UnscheduleBulkRead(null, _instance);
        }

        /// <summary>
        /// Results for a disconnected target are dropped. The "SR" entry is read with the indexer,
        /// so a missing key throws KeyNotFoundException. A present but null value disconnects the
        /// target before StatusRegister is touched.
        /// </summary>
        public void UpdateBulkReadResult(SingleAxisTargetModel target, Dictionary<string, object> result)
        {
            if (!target.Connected)
                return;

            object value = result["SR"];
            if (value == null)
            {
                TargetIsDisconnectedWithError(target);
                return;
            }
            target.CurrentStatus.StatusRegister = Convert.ToInt32(value, CultureInfo.InvariantCulture);

            // WI[30] is handled only when it was requested, which matches the conditional add in
            // GetListOfBulkReadCommands.
            if (result.ContainsKey("WI[30]"))
            {
                value = result["WI[30]"];
                if (value == null)
                {
                    TargetIsDisconnectedWithError(target);
                    return;
                }

                target.FieldbusState = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
        }

        public List<DriveBulkReadingTasks.DriveCommand> GetListOfBulkReadCommands(SingleAxisTargetModel target)
        {
            var driveCommands = new List<DriveBulkReadingTasks.DriveCommand>()
                                    {
                                        new DriveBulkReadingTasks.DriveCommand()
                                            {
                                                command = "SR",
                                                commandType = typeof(int)
                                            }
                                    };
            // add WI[30] only for later firmwares for older drives
            if (target.FirmwareMainVersion >= new Version("01.01.07.14") && !target.IsSimplIQDrive() && target.DeviceType != DeviceTypeEnum.Servostar)
            {
                driveCommands.Add(new DriveBulkReadingTasks.DriveCommand()
                {
                    command = "WI[30]",
                    commandType = typeof(int)
                });
            }
            return driveCommands;
        }

        /// <summary>
        /// Reported syntax errors are ignored, and no target state changes.
        /// </summary>
        public void NotifyCommandWithSyntaxError(SingleAxisTargetModel targetModel, Dictionary<string, string> commandsErrs)
        {
        }

        /// <summary>
        /// Logs the target name, marks the fault flag, then calls Disconnect on the target.
        /// </summary>
        private static void TargetIsDisconnectedWithError(SingleAxisTargetModel target)
        {
            log.Error(String.Format("target {0} disconnected due to communication fault", target.Name));
            target.IsDisconnectedDueToCommunicationFault = true;
            target.Disconnect();
        }
    }
}
