/*
 * For every name in a ManageUserInitModel's NameList, deletes the matching .tmo file from the
 * IOTemplates folder under the local application data EtherCATTemplates folder, and removes each
 * name whose file was deleted. Execute resolves the folder and walks the list. DeleteItem handles
 * one file and relies on the _model field that Execute set. Names whose file is missing or could
 * not be deleted stay in NameList, and any other exception is logged and shown through
 * ErrorDispatchingService.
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

    public class DeleteAllFmmuOutputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DeleteAllFmmuOutputCommand));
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

                // A missing template folder or IOTemplates subfolder means there is nothing to
                // delete, so Execute returns without an error message.
                if (!Directory.Exists(folderTemplate))
                {
                    return;
                }

                string folderIOTemplates = System.IO.Path.Combine(folderTemplate, "IOTemplates");
                if (!Directory.Exists(folderIOTemplates))
                {
                    return;
                }

                // The index advances only when DeleteItem left the count unchanged, because a
                // removal shifts the next name into position i. For example, with [A, B, C] and
                // B's file missing: A is removed and i stays 0 on [B, C]; B stays, so i becomes 1;
                // C is removed, leaving [B] and ending the loop.
                for (int i = 0; i < _model.NameList.Count; )
                {
                    int count = _model.NameList.Count;
                    DeleteItem(_model.NameList[i], folderIOTemplates);
                    if (_model.NameList.Count == count)
                    {
                        i++;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Exception " + e.Message);

                InternalErrorMessage errorMessageException;
                errorMessageException = new InternalErrorMessage();
                errorMessageException.ErrorMessage = Properties.Resources.DeleteAll_Fmmu_Input_File;
                errorMessageException.DetailsMessage = e.Message;
                errorMessageException.ResolutionMessage = Properties.Resources.Please_check_user_permission_;

                ErrorDispatchingService.Instance.ShowErrorMessage(errorMessageException);
            }
        }

        private void DeleteItem(string selectedItems, string folder)
        {
            string file = System.IO.Path.Combine(folder, selectedItems + ".tmo");
            // The name is removed only after the delete succeeds. An IOException is logged and
            // leaves the name in NameList, which makes the loop in Execute step past it.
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
