using System;
using System.Xml.Serialization;
using Common.Logging;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace SyreLio.Settings.Model
{
    /// <summary>
    /// The logger settings category: the level the program logs at, saved with the settings.
    /// Changing the level is applied to every log4net repository of the process.
    /// </summary>
    [Serializable]
    public class LoggerSettings : CategoryItem, ICloneable
    {
        /// <summary>
        /// Logger names of the special trace logs. They record only while the level is Trace.
        /// </summary>
        public const string DriveCommandsTraceLogName = "DriveCommandsTraceLog";
        public const string GmasEventsTraceLogName = "GmasEventsTraceLog";

        /// <summary>
        /// Every command sent to a drive and its response.
        /// </summary>
        public static readonly ILog DriveCommandsTraceLog = LogManager.GetLogger(DriveCommandsTraceLogName);

        /// <summary>
        /// Every event the motion controller reports.
        /// </summary>
        public static readonly ILog GmasEventsTraceLog = LogManager.GetLogger(GmasEventsTraceLogName);

        private LogLevelEnum _logLevel = LogLevelEnum.Info;

        public LoggerSettings()
            : base("Logger")
        {
        }

        [XmlAttribute]
        public LogLevelEnum LogLevel
        {
            get { return _logLevel; }
            set { _logLevel = value; }
        }

        /// <summary>
        /// Stores the level and sets it on the root logger of every log4net repository.
        /// </summary>
        public void UpdateLogLevel(LogLevelEnum logLevel)
        {
            LogLevel = logLevel;
            foreach (var repository in log4net.LogManager.GetAllRepositories())
            {
                var hierarchy = repository as Hierarchy;
                if (hierarchy == null)
                {
                    continue;
                }
                hierarchy.Root.Level = ToLevel(logLevel);
                hierarchy.RaiseConfigurationChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The special trace logs record at Trace level only; any other level switches them off.
        /// </summary>
        public void UpdateSpecialLogs(LogLevelEnum logLevel)
        {
            Level level = logLevel == LogLevelEnum.Trace ? Level.Trace : Level.Off;
            foreach (var repository in log4net.LogManager.GetAllRepositories())
            {
                var hierarchy = repository as Hierarchy;
                if (hierarchy == null)
                {
                    continue;
                }
                ((Logger)hierarchy.GetLogger(DriveCommandsTraceLogName)).Level = level;
                ((Logger)hierarchy.GetLogger(GmasEventsTraceLogName)).Level = level;
                hierarchy.RaiseConfigurationChanged(EventArgs.Empty);
            }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        private static Level ToLevel(LogLevelEnum logLevel)
        {
            switch (logLevel)
            {
                case LogLevelEnum.Trace:
                    return Level.Trace;
                case LogLevelEnum.Debug:
                    return Level.Debug;
                case LogLevelEnum.Warn:
                    return Level.Warn;
                case LogLevelEnum.Error:
                    return Level.Error;
                case LogLevelEnum.Fatal:
                    return Level.Fatal;
                default:
                    return Level.Info;
            }
        }
    }
}
