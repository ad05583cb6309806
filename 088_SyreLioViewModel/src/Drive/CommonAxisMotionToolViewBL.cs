/*
 * Provides one shared instance holding fixed lists of drive property names for motion views, and
 * turns such a list into drive read commands. AddParamsToRetVal looks each name up as a property
 * of the target's IDriveModel interface, reads its DriveCommandAttribute, and appends a command
 * carrying the drive-side command name and the property's type.
 */
using System;
using System.Collections.Generic;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Action.ErrorHandling;
using SyreLio.Target.Model;
using SyreLio.Target.Model.Attributes;

namespace SyreLio.View.Model.Drive
{
    public class CommonAxisMotionToolViewBL
    {
        /// <summary>
        /// volatile makes the instance written inside the lock visible to threads that read it
        /// without taking the lock.
        /// </summary>
        private static volatile CommonAxisMotionToolViewBL instance;
        private static readonly object syncRoot = new Object();

        private readonly List<string> _singleMotionParameters = new List<string>() { "StatusRegister", "MotionStatus", "VelocityCommand",
            "ActiveCurrent", "ProgramStatus", "InputPorts", "OutputPorts", "OV2", "SineMode" };
        /// <summary>
        /// Same names as the single-motion list except OutputPorts.
        /// </summary>
        private readonly List<string> _multiMotionParameters = new List<string>() { "StatusRegister", "MotionStatus", "VelocityCommand",
            "ActiveCurrent", "ProgramStatus", "InputPorts", "OV2", "SineMode" };
        private readonly List<string> _oldGoldMotionParameters = new List<string>() { "StatusWord", "MainPosition", "VelocityOfMainFeedback"};
        private readonly List<string> _goldMotionParameters = new List<string>() { "StatusWord", "MainPositionUU", "VelocityOfMainFeedbackUU"};

        private readonly List<string> _simpliQMotionParamerter = new List<string>() { "MainPosition", "VelocityOfMainFeedback"};

        private CommonAxisMotionToolViewBL()
        {

        }

        public static CommonAxisMotionToolViewBL Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once created, the inner
                // test stops two threads that both passed the outer test from creating two
                // instances.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new CommonAxisMotionToolViewBL();
                        }
                    }
                }

                return instance;
            }
        }

        public List<string> SingleMotionParameters
        {
            // Getters return the shared list itself, so a caller that modifies it changes it for
            // every other user of the singleton.
            get { return _singleMotionParameters; }
        }

        public List<string> MultiMotionParameters
        {
            get { return _multiMotionParameters; }
        }

        public List<string> OldGoldMotionParameters
        {
            get { return _oldGoldMotionParameters; }
        }

        public List<string> GoldMotionParameters
        {
            get { return _goldMotionParameters; }
        }

        public List<string> SimpliQMotionParamerter
        {
            get { return _simpliQMotionParamerter; }
        }

        public void AddParamsToRetVal(List<string> motionParameters, List<DriveBulkReadingTasks.DriveCommand> retVal, SingleAxisTargetModel targetModel)
        {
            // Decides once for all parameters whether the platform-specific command names apply.
            bool isPlatinum = targetModel.IsPlatinumDrive();
            foreach (var param in motionParameters)
            {
                // Each name must be a property of the IDriveModel interface the target implements;
                // otherwise GetInterface or GetProperty returns null and the following call
                // throws.
                System.Reflection.PropertyInfo paramPropertyInfo =
                    targetModel.GetType().
                        GetInterface("IDriveModel").GetProperty(param);
                DriveCommandAttribute[] attributes =
                    (DriveCommandAttribute[]) paramPropertyInfo.GetCustomAttributes(typeof (DriveCommandAttribute), true);

                // Properties without a DriveCommandAttribute add no command.
                if (attributes.Length > 0)
                {
                    // On a Platinum drive a non-empty PlatName is used; otherwise, or on other
                    // drives, Name is used. The command's type is the property's declared type.
                    retVal.Add(new DriveBulkReadingTasks.DriveCommand() {command = isPlatinum && !string.IsNullOrEmpty(attributes[0].PlatName) ? attributes[0].PlatName : attributes[0].Name , commandType = paramPropertyInfo.PropertyType});
                }
            }
        }
    }
}
