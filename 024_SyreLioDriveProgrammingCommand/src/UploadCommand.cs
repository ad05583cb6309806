#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System.IO;
    using System.Windows.Forms;
    using DraleLix.Drive.EASComponents;
    using DraleLix.Drive.EASComponents.UploadsAndDownloads;
    using SyreLio.Core.Base.Threading;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model.TargetDevices;

    /// <summary>
    /// Uploads the program held by the active drive into a file the user names, and opens that
    /// file in an editor tab once the transfer has finished. Errors go to the output pane.
    /// </summary>
    public class UploadCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var toolModel = parameter as DriveUPtoolModel;
            SingleAxisTargetModel target = toolModel.ActiveSingleAxisTargetModel;

            string path;
            using (var saveFileDialog = new SaveFileDialog
            {
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = true
            })
            {
                saveFileDialog.InitialDirectory = toolModel.SettingsModel.LoadSavePath;
                saveFileDialog.DefaultExt = ".ehl";
                saveFileDialog.Filter = Properties.Resources.GallerexDriveProgramFileFilter;
                saveFileDialog.AutoUpgradeEnabled = false;
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                path = saveFileDialog.FileName;
            }

            toolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(path);

            string error;
            IUploadDownloadModel transfer = target.UploadProgram(path, out error);
            if (transfer == null)
            {
                if (!string.IsNullOrEmpty(error))
                {
                    toolModel.InvokeOutputMessage(error);
                }
                return;
            }

            // The transfer reports from its worker thread; the tab is opened on the UI thread. A
            // tab already open on the same file is closed first, so the uploaded text is read anew.
            transfer.OnFinish += (s, e) => DispatchService.Invoke(() =>
            {
                toolModel.CloseBeforeRemove(path);
                toolModel.Call_AddFile(path);
            });
            transfer.OnFailed += (s, e) =>
            {
                if (!string.IsNullOrEmpty(transfer.Description))
                {
                    toolModel.InvokeOutputMessage(transfer.Description);
                }
            };

            IDriveErrorObject errorObject;
            if (!transfer.Start(out errorObject) && errorObject != null)
            {
                toolModel.InvokeOutputMessage(errorObject.ToString());
            }
        }

        /// <summary>
        /// Needs a connected single-axis active drive, no program download in progress and no
        /// debug session.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            var toolModel = parameter as DriveUPtoolModel;
            if (toolModel == null)
            {
                return false;
            }

            SingleAxisTargetModel target = toolModel.ActiveSingleAxisTargetModel;
            return target != null && target.Connected && !toolModel.IsDownloading && !toolModel.DebugModel.IsRunning();
        }
    }
}
