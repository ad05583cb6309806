using System;
using System.IO;
using System.Linq;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using log4net.Appender;
using log4net.Layout;
using GalaSoft.MvvmLight.Command;
using log4net;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    /// <summary>
    /// This class implements the model for logger settings dialog
    /// </summary>
    public class LoggerSettingViewModel
    {
        #region <Data Members>

        /// <summary>
        /// indicates if the TraceDriveCommand is true or false
        /// </summary>
        private bool traceDriveCommands;

        /// <summary>
        /// this string represents the name of the dialog, it will be initialized 
        /// in the constructor.
        /// This string wiil be presented to the user in the GDI
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.LoggerSettings.DisplayName;

        #endregion

        #region <Ctor>
        /// <summary>
        /// Constructor, copies the settings model to private member variables
        /// </summary>
        public LoggerSettingViewModel()
        {
            var currentSettings = EASApplicationContext.Instance.CurrentSettingsModel.LoggerSettings;
            // Edits go to a clone so the shared settings stay unchanged until SaveData assigns it
            // back.
            Model = currentSettings.Clone() as LoggerSettings;

            OpenLog = new RelayCommand(OpenLogExecute);
            ClearLog = new RelayCommand(ClearLogExecute);

        }
        #endregion

        #region <Properties>

        /// <summary>
        /// logger settings model
        /// </summary>
        public LoggerSettings Model { get; set; }

        #region <Gdi visual properties>

        /// <summary>
        /// this string represents the name of the dialog.
        /// this string wiil be presented to the user in the GDI
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }

        }
        /// <summary>
        /// boolean property indicating whether to write dirve commands to the log or not
        /// </summary>
        public bool TraceDriveCommands
        {

            get
            {
                return traceDriveCommands;

            }
            set
            {
                traceDriveCommands = value;

            }
        }

        /// <summary>
        /// Gets or sets the open log command.
        /// </summary>
        public RelayCommand OpenLog { get; set; }

        /// <summary>
        /// Gets or sets the clear log command.
        /// </summary>
        public RelayCommand ClearLog { get; set; }
        #endregion

        #endregion
        #region <Methods>

        /// <summary>
        /// open the log file in the Notepad
        /// </summary>
        private void OpenLogExecute()
        {
            // Only the first RollingFileAppender in the log4net repository is opened; with none
            // configured, the command does nothing.
            var appender = LogManager.GetRepository().GetAppenders().FirstOrDefault(a => a is RollingFileAppender);
            if (appender != null)
            {
                // get the file name
                var filename = ((FileAppender)appender).File;

                if (File.Exists(filename))
                {
                    System.Diagnostics.Process.Start("notepad.exe", filename);
                }
            }

        }
        #endregion

        private void ClearLogExecute()
        {
            RollingFileAppender appender = LogManager.GetRepository().GetAppenders().FirstOrDefault(a => a is RollingFileAppender) as RollingFileAppender;
            
            if (appender != null)
            {
                // get the file name
                var filename = appender.File;

                if (File.Exists(appender.File))
                {
                    // Reassigning File leaves the path unchanged; it changes the appender only as
                    // far as log4net's File setter does.
                    appender.File = filename;

                    FileStream fs = null;
                    try
                    {
                        // FileMode.Create truncates the existing log to zero bytes; an error is
                        // logged and the backup cleanup below still runs.
                        fs = new FileStream(filename, FileMode.Create);
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetLogger(GetType()).Error("Could not clear the file DriveCommandsTraceLog", ex);
                    }
                    finally
                    {
                        if (fs != null)
                            fs.Close();
                    }

                    //try to clear back up files
                    try
                    {
                        string folder = Path.GetDirectoryName(filename);
                        if (Directory.Exists(folder))
                        {
                            string[] files = Directory.GetFiles(folder);
                            foreach (string file in files)
                            {
                                // Only rolled backups, whose names start with the log's file name
                                // and whose extension is not .drivecommandstracelog, are deleted.
                                if (Path.GetFileName(file).StartsWith(Path.GetFileName(filename), StringComparison.OrdinalIgnoreCase)
                                    && Path.GetExtension(file).ToLower() != ".drivecommandstracelog")
                                    File.Delete(file);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetLogger(GetType()).Error("Could not clear DriveCommandsTraceLog backup files", ex);
                    }
                }
            }                
        }

        /// <summary>
        /// Save data to logger setting singleton.
        /// </summary>
        public void SaveData()
        {
            // The log level change is applied through the current settings before they are
            // replaced by Model, since after the assignment the comparison would always be equal.
            if (Model != null)
            {
                //update does the log4net handling in the process of changing different log level
                if (EASApplicationContext.Instance.CurrentSettingsModel.LoggerSettings.LogLevel != Model.LogLevel)
                {
                    EASApplicationContext.Instance.CurrentSettingsModel.LoggerSettings.UpdateLogLevel(Model.LogLevel);
                }
                EASApplicationContext.Instance.CurrentSettingsModel.LoggerSettings = Model;

                // Special logs are updated on every save, whether or not the level changed.
                Model.UpdateSpecialLogs(Model.LogLevel);
            }
        }
    }
}
