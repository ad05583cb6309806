namespace SyreLio.UploadsAndDownloads.ViewModel.Commands
{
    #region Using Directives

    using System;
    using System.Windows;
    using System.Windows.Input;
    using Core.Base.Strings;
    using Core.Model;
    using Microsoft.Win32;
    using Model;
    using WindowsForms = System.Windows.Forms;
    using Properties;
    using System.IO;

    #endregion Using Directives

    /// <summary>
    ///     Browse or save for upload and download ViewModel.
    /// </summary>
    public class BrowseCommand : ICommand
    {
        #region Public Events

        /// <summary>
        ///     Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion Public Events

        #region Public Methods and Operators

        /// <summary>
        ///     Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null. </param>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        public bool CanExecute(object parameter)
        {
            // The command is always enabled, so CanExecuteChanged is never needed.
            return true;
        }

        /// <summary>
        ///     Lets the user browse for the file or directory of the model and stores the chosen path.
        /// </summary>
        /// <param name="parameter">Parameter object.</param>
        public void Execute(object parameter)
        {
            {
                // Any parameter that is not an UpDownloadModelBase, including null, makes the
                // command do nothing.
                var model = parameter as UpDownloadModelBase;
                if (model == null)
                    return;

                // A path type other than FileToDownload, FileToUpload or Folder shows no dialog.
                if (model.PathType == PathType.FileToDownload)
                {
                    var openFileDialog = new WindowsForms.OpenFileDialog();
                    openFileDialog.Filter = model.FileExtensionFilter;

                    openFileDialog.InitialDirectory = EASApplicationContext.GetExistingDirectoryName(model.Path);

                    // Every branch returns on cancel, so the model path is only assigned after a
                    // confirmed choice.
                    if (openFileDialog.ShowDialog() != WindowsForms.DialogResult.OK)
                    {
                        return;
                    }

                    model.Path = openFileDialog.FileName;
                }
                else if (model.PathType == PathType.FileToUpload)
                {
                    // OverwritePrompt is off and CheckFileExists is off, so any new or existing
                    // file name can be returned without a confirmation step; only the folder must
                    // exist.
                    var saveFileDialog = new SaveFileDialog
                    {
                        AddExtension = true,
                        CheckFileExists = false,
                        CheckPathExists = true,
                        OverwritePrompt = false,
                        Title = Resource.SaveBrowseCommandTitle,
                        Filter = model.FileExtensionFilter,
                        DefaultExt = model.FileExtensionFilterShort,
                        FileName = PrepareFileName(model),
                        InitialDirectory = PrepareInitialPath(model)
                    };

                    // The WPF dialog returns bool?, so comparing with true treats both Cancel
                    // (false) and a closed dialog (null) as no choice; the model path is then left
                    // unchanged.
                    if (saveFileDialog.ShowDialog(null) != true)
                    {
                        return;
                    }

                    model.Path = saveFileDialog.FileName;
                }
                else if (model.PathType == PathType.Folder)
                {
                    using (WindowsForms.FolderBrowserDialog folderBrowserDialog = new WindowsForms.FolderBrowserDialog())
                    {
                        folderBrowserDialog.Description = Resource.BrowseCommandDescription;
                        // The user can only pick an existing folder, not create one here.
                        folderBrowserDialog.ShowNewFolderButton = false;

                        folderBrowserDialog.SelectedPath = model.Path;
                        if (folderBrowserDialog.ShowDialog() != WindowsForms.DialogResult.OK)
                        {
                            return;
                        }

                        model.Path = folderBrowserDialog.SelectedPath;
                    }
                }
            }
        }

        /// <summary>
        /// Preparies initial path to save.
        /// </summary>
        /// <param name="model">UpDownloadModelBase to work with.</param>
        /// <returns>Initial directory for save.</returns>
        public string PrepareInitialPath(UpDownloadModelBase model)
        {
            if (model == null)
                return string.Empty;

            return StringHelper.GetExistingDirectoryName(model.Path, "");
        }

        /// <summary>
        /// Preparies initial file name to save.
        /// </summary>
        /// <param name="model">UpDownloadModelBase to work with.</param>
        /// <returns>Initial file name for save.</returns>
        public static string PrepareFileName(UpDownloadModelBase model)
        {
            if (model == null)
                return string.Empty;

            // Any exception from reading the path, such as invalid characters, yields an empty
            // suggestion rather than stopping the dialog from opening.
            try
            {

                // Recorder and performance tuner log uploads never reuse the current path's name;
                // they fall straight through to the uploaded file name.
                if (model.UploadDownloadWorkingMode != UploadDownloadWorkingMode.UploadDrivePersonalityGold &&
                   model.UploadDownloadWorkingMode != UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq)
                {
                    // Only the bare name is kept and the short extension is appended, e.g. a path
                    // ending in "axis.txt" with extension ".cfg" suggests "axis.cfg".
                    string fileName = Path.GetFileNameWithoutExtension(model.Path);
                    if (!string.IsNullOrWhiteSpace(fileName))
                        return fileName + model.FileExtensionFilterShort;
                }

                return string.IsNullOrWhiteSpace(model.UploadedFileName) ? string.Empty : model.UploadedFileName;
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion Public Methods and Operators
    }
}
