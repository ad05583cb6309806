/*
 * Imports an ESI XML file chosen by the user into the EtherCAT slave user library folder from the
 * current application settings. Execute accepts either an EtherCATConfigToolModel or a
 * PathAndStatus and uses its path as the dialog's starting folder. It writes the outcome back to
 * that same object's StatusICommand, which is true only after the copy succeeds. OpenDialog shows
 * the file dialog through DispatchService, and RemoveReadOnlyAttribute clears attributes so an
 * existing file can be deleted before it is replaced.
 */
namespace SyreLio.EtherCATConfig.Command
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Windows.Input;
    using Common.Logging;
    using SyreLio.Core.WPF.ControlHost;
    using SyreLio.EtherCAT.ConfigurationFile;
    using Model;
    using Tools.Model;
    using Workspace.Model;

    public class ImportEtherCATConfigFileCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ImportEtherCATConfigFileCommand));
        private string path;
        private bool statusICommand;

        /// <summary>
        /// Besides answering, CanExecute stores the cast parameter in the inherited
        /// EtherCATToolModel. The command is unavailable for other parameter types and while
        /// OnlineMaster is true.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
            {
                return false;
            }

            return !EtherCATToolModel.OnlineMaster;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // When the parameter is neither type, path keeps its value from an earlier Execute and
            // is still used as the dialog's initial directory.
            if (parameter is EtherCATConfigToolModel)
            {
                path = ((EtherCATConfigToolModel)parameter).SettingsModel.LoadSavePath;
            }

            if (parameter is PathAndStatus)
            {
                path = ((PathAndStatus)parameter).Path;
            }

            statusICommand = false;
            string path1 = this.OpenDialog();
            // File.Exists is false for an empty or null path, so a cancelled dialog skips the
            // import and the status written below stays false.
            if (File.Exists(path1))
            {
                string fileName = System.IO.Path.GetFileName(path1);
                var userSettings = SyreLio.Core.Model.EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings;
                string folder = userSettings.EtherCATSlaveUserLibrary;
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                try
                {
                    if (fileName != null)
                    {
                        string destFileName = System.IO.Path.Combine(folder, fileName);

                        // An existing file with the same name is replaced only after the user
                        // confirms. Its attributes are cleared first so that File.Delete is not
                        // refused because the file is read-only.
                        if (File.Exists(destFileName))
                        {
                            if (!MessageModelHelper.ShowQuestionMessage(
                                string.Format(
                                    Properties.Resources.ImportEtherCATConfigFileCommand_Execute_,
                                    destFileName),
                                    "Import ESI File"))
                            {
                                // Declining the overwrite reports false to the parameter before
                                // returning here.
                                if (parameter is EtherCATConfigToolModel)
                                {
                                    ((EtherCATConfigToolModel)parameter).StatusICommand = statusICommand;
                                }

                                if (parameter is PathAndStatus)
                                {
                                    ((PathAndStatus)parameter).StatusICommand = statusICommand;
                                }

                                return;
                            }

                            RemoveReadOnlyAttribute(destFileName);
                            File.Delete(destFileName);
                        }

                        File.Copy(path1, destFileName);
                        statusICommand = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failed delete or copy is only logged, and statusICommand stays false, so
                    // the caller sees the import as failed.
                    Log.Error("Exception during ImportEtherCATConfigFileCommand", ex);
                }
            }
            if (parameter is EtherCATConfigToolModel)
            {
                ((EtherCATConfigToolModel)parameter).StatusICommand = statusICommand;
            }

            if (parameter is PathAndStatus)
            {
                ((PathAndStatus)parameter).StatusICommand = statusICommand;
            }
        }

        /// <summary>
        /// Returns false when the file does not exist or when any step throws. It clears ReadOnly,
        /// System and Hidden and keeps every other attribute, so ReadOnly | Archive becomes
        /// Archive. Returns true after SetAttributes succeeds.
        /// </summary>
        public static bool RemoveReadOnlyAttribute(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }

                Func<FileAttributes, FileAttributes, FileAttributes> removeAttribute = delegate(FileAttributes attributesCurrent, FileAttributes attributesToRemove)
                {
                    return attributesCurrent & ~attributesToRemove;
                };

                FileAttributes fileAttributes = File.GetAttributes(path);
                if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    fileAttributes = removeAttribute(fileAttributes, FileAttributes.ReadOnly);
                }

                if ((fileAttributes & FileAttributes.System) == FileAttributes.System)
                {
                    fileAttributes = removeAttribute(fileAttributes, FileAttributes.System);
                }

                if ((fileAttributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    fileAttributes = removeAttribute(fileAttributes, FileAttributes.Hidden);
                }

                // Update the file attributes
                System.IO.File.SetAttributes(path, fileAttributes);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private string OpenDialog()
        {
            string path = this.path;
            bool done = false;
            // The dialog is built inside the delegate passed to DispatchService.Invoke. Its result
            // comes back through the captured local path and the done flag.
            SyreLio.Core.Base.Threading.DispatchService.Invoke(() =>
               {
                   var open = new OpenFileDialog { Title = Properties.Resources.Import_ESI_File, InitialDirectory = path, Filter = Properties.Resources.ESI_file____xml____xml };
                   if (open.ShowDialog() != DialogResult.OK)
                   {
                       path = null;
                   }

                   path = open.FileName;
                   done = true;
               });

            // Polls once a second until the delegate has set done, so if Invoke returns before the
            // delegate has run, the caller blocks until the dialog closes.
            while (!done)
            {
                System.Threading.Thread.Sleep(1000);
            }

            return path;
        }
    }
}
