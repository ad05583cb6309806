/*
 * Deletes every input template file named in the model's NameList from the IOTemplates folder
 * under the local application data EtherCATTemplates directory, and drops each name whose file is
 * removed. Execute locates the folder and hands each name to DeleteItem, which deletes
 * `<name>.tmi` and then updates the list; if either folder is missing nothing happens. An
 * IOException on one file is logged and leaves that name listed, while any other exception ends
 * the loop and is reported to the user.
 */
using System;
using System.IO;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Workspace.Model;
using SyreLio.ErrorProcessing;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.Command.Properties;



namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    public class DeleteAllFmmuInputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DeleteAllFmmuInputCommand));
        /// <summary>
        /// Set on each Execute call so DeleteItem can remove names from the same model.
        /// </summary>
        private ManageUserInitModel _model;

        #region ICommand Members

        /// <summary>
        /// Always allows execution
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            try
            {
                _model = parameter as ManageUserInitModel;

                if (_model == null)
                    return;
                string pp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "EtherCATTemplates");
                if (!Directory.Exists(pp))
                {
                    return;
                }

                string fff = Path.Combine(pp, "IOTemplates");
                if (!Directory.Exists(fff))
                {
                    return;
                }



                // Iterates a copy so that DeleteItem can remove entries from NameList without
                // altering the collection being enumerated.
                foreach (string name in new System.Collections.Generic.List<string>(_model.NameList))
                {
                    DeleteItem(name, fff);
                }

            }
            catch (Exception ex)
            {
                Log.Error("Exception " + ex.Message);
                InternalErrorMessage message =
                    new InternalErrorMessage
                    {
                        ErrorMessage = @Resources.DeleteAll_Fmmu_Input_File,
                        DetailsMessage = ex.Message,
                        ResolutionMessage = @Resources.Please_check_user_permission_
                    };
                ErrorDispatchingService.Instance.ShowErrorMessage(message);
            }
        }



        private void DeleteItem(string selectedItems, string folder)
        {
            // For the name "Drive1" this yields "<folder>\Drive1.tmi"; a name with no matching
            // file stays in the list untouched.
            String filename = Path.Combine(folder, selectedItems + ".tmi");

            if (File.Exists(filename))
            {
                try
                {
                    FileSystemUtil.Delete(filename);
                    // The name is removed only after the delete returns, so a failed delete keeps
                    // the list in step with the files on disk.
                    _model.NameList.Remove(selectedItems);
                }
                catch (IOException ex)
                {
                    Log.Error("Exception ", ex);
                }
            }
        }
        #endregion

    }
}
