/*
 * Opens the workspace-files download tooling in the mode passed as the command parameter. Export
 * zips the tool's load/save folder into an archive the user chooses and returns without opening
 * the main view. Import first shows ImportEnvironmentDialog and stops unless that dialog is
 * confirmed. Every other valid mode, and a confirmed import, opens WorkspaceFilesDownloadView
 * modally over a WorkspaceFilesDownloadViewModel. Its configuration file, its tree and, in
 * download mode, its starting page are prepared before the view is shown.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Activity.Model;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.UploadsAndDownloads.View.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload;
using Microsoft.Practices.Prism.ViewModel;
using SyreLio.Tools.Model;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.Prism.Commands;

namespace SyreLio.Workspace.Command
{
    public class WorkspaceFilesDownloadLauncherCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WorkspaceFilesDownloadLauncherCommand));
        #region ICommand Implementation

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A boxed enum value unboxes to the nullable form; any other parameter, null included,
            // gives no value, and the command only logs.
            UploadDownloadWorkingMode? uploadOrDownloadMode = parameter as UploadDownloadWorkingMode?;
            if (!uploadOrDownloadMode.HasValue)
            {
                log.Fatal("Command parameter is not in UploadDownloadWorkingMode ENUM");
                return;
            }
            
            UploadDownloadWorkingMode mode = uploadOrDownloadMode.Value;
            
            if (mode == UploadDownloadWorkingMode.WorkspaceFilesDownloadExport)
            {
                string toolSettingsID = WorkspaceFilesDownloadToolSettingsModel.SettingsID;
                WorkspaceFilesDownloadToolSettingsModel toolSettings = null;
                SettingsModel appSettings = EASApplicationContext.Instance.CurrentSettingsModel;
                // The settings entry may be missing or of another type; either case leaves
                // toolSettings null and ends at the error panel below.
                if (appSettings.ToolSettings.ContainsKey(toolSettingsID))
                {
                    toolSettings = appSettings.ToolSettings[toolSettingsID] as WorkspaceFilesDownloadToolSettingsModel;
                }
                // Export needs a folder, a settings file name, and that file present inside the
                // folder.
                if (toolSettings == null ||
                    string.IsNullOrEmpty(toolSettings.LoadSavePath) ||
                    string.IsNullOrEmpty(toolSettings.SettingsFileName) ||
                    !File.Exists(Path.Combine(toolSettings.LoadSavePath, toolSettings.SettingsFileName)))
                {
                    MessagePanel.ShowErrorMessagePanel(Properties.Resource.WFDTitle, Properties.Resource.WFDFileNotExist, MessageBoxButtons.OK);
                    return;
                }

                                
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.InitialDirectory = toolSettings.ExportImportFolder;;
                // Suggests the settings file name with a .zip extension; for example, env.xml
                // becomes env.zip.
                sfd.FileName = Path.ChangeExtension(toolSettings.SettingsFileName, ".zip");
                sfd.Filter = Properties.Resource.wfd_LauncherCmdSaveDialogFilter;
                
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Rejects archives whose folder begins with the source folder text, since the
                    // archive would otherwise be written inside the folder being zipped. Because
                    // this is a plain string prefix test, a sibling such as C:\Data2 is also
                    // rejected when the source is C:\Data.
                    if (Path.GetDirectoryName(sfd.FileName).StartsWith(toolSettings.LoadSavePath))
                    {
                        MessagePanel.ShowErrorMessagePanel(Properties.Resource.WFDTitle, Properties.Resource.WFDZipLocatedUnderSource, MessageBoxButtons.OK);
                        return;
                    }
                    // ZipFile.CreateFromDirectory throws when the destination already exists, so
                    // the file is deleted first.
                    if (File.Exists(sfd.FileName))
                    {
                        File.Delete(sfd.FileName);
                    }

                    System.IO.Compression.ZipFile.CreateFromDirectory(toolSettings.LoadSavePath, sfd.FileName);
                    // Remembered so the next export, or the import dialog, starts in the same
                    // folder.
                    toolSettings.ExportImportFolder = Path.GetDirectoryName(sfd.FileName);
                }
                return;
            }

            // Created before the import dialog, because that dialog reads this model's settings
            // and current path and receives the model as WFD_VM.
            WorkspaceFilesDownloadViewModel vm = new WorkspaceFilesDownloadViewModel();

            if (mode == UploadDownloadWorkingMode.WorkspaceFilesDownloadImport)
            {
                var dlg = new ImportEnvironmentDialogVM();
                dlg.ZipFilePath = (vm.SettingsModel as WorkspaceFilesDownloadToolSettingsModel).ExportImportFolder;
                dlg.TargetLocation = vm.CurrentPath;
                dlg.WFD_VM = vm;
                var dlgView = new ImportEnvironmentDialog();
                dlgView.DataContext = dlg;
                VisualHelper.CenterInMainWindow(dlgView);
                bool? dlgResult = dlgView.ShowDialog();
                // A null or false result means the dialog was closed without being confirmed.
                if (dlgResult == null || dlgResult == false)
                {
                    return;
                }
            }
            WorkspaceFilesDownloadView view = new WorkspaceFilesDownloadView();
            VisualHelper.CenterInMainWindow(view);

            // Without a settings file, the view opens with no file name and SettingsFileExist set
            // to false.
            if (File.Exists(vm.SettingFullPath))
            {
                vm.InitConfigurationFile(false);
            }
            else
            {
                vm.SettingsFileExist = false;
                vm.SettingFileName = string.Empty;
            }

            vm.InitializeTree();

            // Only download mode preselects DownloadPage; if no page has that name, CurrentPage
            // becomes null.
            if (mode == UploadDownloadWorkingMode.WorkspaceFilesDownloadDownload)
            {
                vm.CurrentPage = vm.Pages.FirstOrDefault(x => x.Name == "DownloadPage");
                vm.SetCurrentPageTreeSelection();
            }

            view.DataContext = vm;
            // Blocks until the user closes the view.
            view.ShowDialog();
        }
        #endregion
    }
}
