/*
 * Deletes the .tmo file named by a ManageUserInitModel's SelectedItems from the IOTemplates folder
 * under the local application data EtherCATTemplates folder, and removes that name from NameList
 * once the file is gone. Execute resolves the folder and loops on the current selection.
 * DeleteItem handles one file using the _model field that Execute set. Missing folders end the
 * command quietly, while other exceptions are logged and shown through ErrorDispatchingService.
 */
namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    using System;
    using System.IO;
    using System.Windows.Input;
    using Common.Logging;
    using SyreLio.EtherCATConfig.Model;
    using SyreLio.Workspace.Model;

    using SyreLio.ErrorProcessing;
    
    using SyreLio.EtherCATConfig.Command.Properties;

    public class DeleteFmmuOutputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DeleteFmmuOutputCommand));
        private ManageUserInitModel _model;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                _model = parameter as ManageUserInitModel;

                if (_model == null)
                {
                    return;
                }

                string folderTemplate = System.IO.Path.Combine(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                    @"SyreLio\Application Studio\",
                    "EtherCATTemplates");

                if (!Directory.Exists(folderTemplate))
                {
                    return;
                }

                string folderIOTemplates = System.IO.Path.Combine(folderTemplate, "IOTemplates");
                if (!Directory.Exists(folderIOTemplates))
                {
                    return;
                }

                // The loop repeats only while SelectedItems turns into a different non-null string
                // after a deletion, since == compares string values. It stops when the selection
                // is null, or when it is unchanged because the file was missing, the delete raised
                // an IOException, or the model kept the same selection.
                while (_model.SelectedItems != null)
                {
                    string selected = _model.SelectedItems;
                    DeleteItem(selected, folderIOTemplates);
                    if (_model.SelectedItems == selected)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Exception " + e.Message);

                InternalErrorMessage errorMessageException;
                errorMessageException = new InternalErrorMessage();
                errorMessageException.ErrorMessage = Properties.Resources.Delete_Fmmu_Output_File;
                errorMessageException.DetailsMessage = e.Message;
                errorMessageException.ResolutionMessage = Properties.Resources.Please_check_user_permission_;

                ErrorDispatchingService.Instance.ShowErrorMessage(errorMessageException);
            }
        }

        private void DeleteItem(string selectedItems, string folder)
        {
            string file = System.IO.Path.Combine(folder, selectedItems + ".tmo");
            // A name with no matching file is left in NameList. The selection then stays the same,
            // so the loop in Execute breaks.
            if (File.Exists(file))
            {
                try
                {
                    FileSystemUtil.Delete(file);
                    _model.NameList.Remove(selectedItems);
                }
                catch (IOException e)
                {
                    Log.Error("Exception ", e);
                    return;
                }
            }
        }
    }
}
