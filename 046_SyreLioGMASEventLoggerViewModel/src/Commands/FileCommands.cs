/*
 * Loads and saves the event logger table as ASCII ".mev" text files, one event per line. Both
 * commands take the MaestroEventLoggerToolModel as their parameter and ignore any other. Each asks
 * for a path with a dialog that starts in the "Maestro Event Log" folder under the user files path
 * when that folder exists. Loading clears the table, adds each line that parses and switches the
 * tool to file mode with the file name shown; saving overwrites the chosen file with each table
 * line's text.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;
using Common.Logging;
using SyreLio.GMASEventLogger.Model.Data;
using SyreLio.GMASEventLogger.ViewModel.Properties;
using SyreLio.Core.Model;

namespace SyreLio.GMASEventLogger.ViewModel.Commands
{

    public class LoadFileCommand : ICommand
    {
        #region Members

        private readonly ILog _log = LogManager.GetLogger(typeof(LoadFileCommand));
        private MaestroEventLoggerToolModel _toolModel;

        #endregion

        #region ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _toolModel = parameter as MaestroEventLoggerToolModel;
            if (_toolModel == null)
            {
                return;
            }
            string fileFullName = OpenDialog();

            // A cancelled dialog returns null, which is caught here along with an empty name.
            if (string.IsNullOrEmpty(fileFullName))
            {
                return;
            }
            // Errors from reading are logged, not rethrown; since the table is cleared first, a
            // failure part way leaves the lines read so far and keeps the previous mode and info
            // text.
            try
            {
                //Read from file and display it in Grid
                ReadLogFile(fileFullName);

                _toolModel.OnlineMode = false; //not onlineMode
                // For "C:\Logs\run1.mev" the info text gets "run1.mev" through the resource
                // format, while the tooltip keeps the full path.
                _toolModel.ExtraInfo = string.Format(Resources.FileModeFormat, Path.GetFileName(fileFullName));
                _toolModel.ExtraInfoTooltip = fileFullName;
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }
        #endregion

        public event EventHandler CanExecuteChanged;

        #region Read From LOG file

        private void ReadLogFile(string filePath)
        {
            // Cleared before the file is opened, so even a file that can't be opened leaves the
            // table empty.
            _toolModel.ClearTableList();

            string line;//Read line by line
            using (var file = new StreamReader(filePath, Encoding.ASCII))
            {
                while ((line = file.ReadLine()) != null)
                {
                    var data = new MaestroEventData();
                    // Lines that FromString rejects are skipped, so a blank or unreadable line
                    // doesn't stop the load.
                    if (data.FromString(line))
                    _toolModel.AddInTable(data);
                }
            }
            
        }
        #endregion
        #region Dialog

        /// <summary>
        /// Falls back to an empty initial directory, leaving the start folder to the dialog, when
        /// either the user files path or its subfolder is missing. File existence isn't checked, so
        /// a name for a missing file can come back; it then fails in StreamReader and Execute logs
        /// the error.
        /// </summary>
        private string OpenDialog()
        {
            var directory = string.Empty;
        
            var defaultManageFilesDirectory = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.UserFilesPath;
            if (Directory.Exists(defaultManageFilesDirectory))
            {
                directory = Path.Combine(defaultManageFilesDirectory, "Maestro Event Log");
                if (!Directory.Exists(directory))
                {
                    directory = string.Empty;
                }
            }

            //Set Dialog to open file
            var openFileDialog = new OpenFileDialog
            {
                Title = Resources.Open_Log_File,
                InitialDirectory = directory,
                Filter = Resources.Log_file____mev____mev,
                DefaultExt = ".mev",
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = false
            };
            //Show Dialog
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            return openFileDialog.FileName;
        }
        #endregion
    }


    public class SaveFileCommand : ICommand
    {
        #region Members

        private MaestroEventLoggerToolModel _toolModel;

        #endregion

        #region ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }


        public void Execute(object parameter)
        {
            _toolModel = parameter as MaestroEventLoggerToolModel;
            if (_toolModel == null)
            {
                return;
            }
            //Select the file and directory
            var fileFullname = SaveDialog();

            // Unlike loading, there is no try/catch here, so write errors reach the caller.
            if (fileFullname == null)
            {
                return;//if the user canceled
            }
            //Write data on LOG file as exel format
            using (var writer = new StreamWriter(fileFullname, false, Encoding.ASCII))
            {
                // The file is truncated (append is false) and written as ASCII, so characters
                // outside ASCII come out as '?'.
                foreach (var item in _toolModel.TableEventLoggerLineList)
                {
                    writer.WriteLine(item.ToLogExelString());
                }
            }
        }

        public event EventHandler CanExecuteChanged;

        #endregion

        #region Dialog

        /// <summary>
        /// Same start directory rule as OpenDialog; returns null when the user cancels.
        /// </summary>
        private string SaveDialog()
        {
            var directory = string.Empty;
            
            var defaultManageFilesDirectory = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.UserFilesPath;
            if (Directory.Exists(defaultManageFilesDirectory))
            {
                directory = Path.Combine(defaultManageFilesDirectory, "Maestro Event Log");
                if (!Directory.Exists(directory))
                {
                    directory = string.Empty;
                }
            }

            //Set Dialog to save file
            var saveFileDialog = new SaveFileDialog
            {
                Title = Resources.Save_Log_File,
                InitialDirectory = directory,
                Filter = Resources.Log_file____mev____mev,
                DefaultExt = ".mev",
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = false
            };
            //Show Dialog
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            return saveFileDialog.FileName;
        }
        #endregion
    }
}
