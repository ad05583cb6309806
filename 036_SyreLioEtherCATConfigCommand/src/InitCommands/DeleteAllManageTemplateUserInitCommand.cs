/*
 * Deletes every user init-command template file whose name is listed in the model's NameList from
 * a fixed template folder under the user's local application data. Execute checks the model and
 * both folders, then calls DeleteItem for the first name again and again; DeleteItem removes a
 * name only after its file is gone, and the loop watches the list count to know whether to go on.
 * Failures other than IOException inside DeleteItem reach Execute's catch, which logs them and
 * shows an error dialog.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.Logging;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Workspace.Model;

namespace SyreLio.EtherCATConfig.Command.InitCommands
{
    public class DeleteAllManageTemplateUserInitCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// Set at the start of each Execute; DeleteItem reads NameList through this field, so it
        /// must be assigned before DeleteItem runs.
        /// </summary>
        private ManageUserInitModel _model;
        private static readonly ILog Log = LogManager.GetLogger(typeof(LoadManageTemplateUserInitCommand));

        #endregion

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                // Any parameter that is not a ManageUserInitModel yields null here, and the
                // command then does nothing.
                _model = parameter as ManageUserInitModel;
                if (_model == null)
                    return;

                var localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var tempPath = Path.Combine(localApplicationData, "SyreLio\\Application Studio\\", "EtherCATTemplates");

                // With no template folder there is nothing to delete, so the command returns
                // without any message.
                if (!Directory.Exists(tempPath))
                    return;

                string templatePath = Path.Combine(tempPath, "InitCommandTemplates");
                if (!Directory.Exists(templatePath))
                    return;

                // Example: NameList ["A","B"] with both files present removes "A" (count 2 to 1),
                // then "B" (1 to 0), and the loop ends; if A.tmic is missing, the list stays at 2
                // and the loop stops, leaving "B" untried.
                while (_model.NameList.Count > 0)
                {
                    int count = _model.NameList.Count;
                    DeleteItem(_model.NameList[0], templatePath);
                    // The count check stops the loop when DeleteItem could not remove the name;
                    // without it a missing file would repeat forever.
                    if (_model.NameList.Count == count)
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception " + ex.Message);
                // The resource texts become the error, details and resolution parts of the dialog;
                // the exception message goes into the details.
                var internalErrorMessage = new InternalErrorMessage { ErrorMessage = Resources.Delete_User_Init_File, DetailsMessage = ex.Message, ResolutionMessage = Resources.Please_check_user_permission_ };
                ErrorDispatchingService.Instance.ShowErrorMessage(internalErrorMessage);
            }
        }

        /// <summary>
        /// Builds folder\name.tmic, deletes it and only then removes the name, so NameList keeps a
        /// name whose file could not be deleted; a missing file changes nothing, and an IOException
        /// is logged and swallowed.
        /// </summary>
        private void DeleteItem(string selectedItems, string folder)
        {
            string localApplicationData = Path.Combine(folder, selectedItems + ".tmic");
            if (File.Exists(localApplicationData))
            {
                try
                {
                    FileSystemUtil.Delete(localApplicationData);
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
