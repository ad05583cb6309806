/*
 * Deletes the single template file named by the model's SelectedItems from the init-command
 * template folder under local application data. When the file is deleted, its name is also removed
 * from NameList. Execute returns quietly when the model or either folder is missing. Exceptions
 * other than IOException from the delete reach Execute's catch, which logs them and shows an error
 * dialog.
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
    public class DeleteManageTemplateUserInitCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// Assigned in Execute before DeleteItem runs; DeleteItem needs it to update NameList.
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
                // A parameter of any other type becomes null, and the command ends without a
                // message.
                _model = parameter as ManageUserInitModel;
                if (_model == null)
                    return;

                var localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var tempPath = Path.Combine(localApplicationData, "SyreLio\\Application Studio\\", "EtherCATTemplates");

                // A missing folder means there are no stored templates, so there is nothing to
                // delete.
                if (!Directory.Exists(tempPath))
                    return;

                string templatePath = Path.Combine(tempPath, "InitCommandTemplates");
                if (!Directory.Exists(templatePath))
                    return;

                // The selection is deleted once; the view clears it when its name leaves NameList.
                if (_model.SelectedItems != null)
                {
                    DeleteItem(_model.SelectedItems, templatePath);
                }
            }
            catch (Exception ex)
            {
                // This catch is reached by any failure outside the inner IOException handler, for
                // example from the path or folder calls above.
                Log.Error("Exception " + ex.Message);
                var internalErrorMessage = new InternalErrorMessage { ErrorMessage = Resources.Delete_User_Init_File, DetailsMessage = ex.Message, ResolutionMessage = Resources.Please_check_user_permission_ };
                ErrorDispatchingService.Instance.ShowErrorMessage(internalErrorMessage);
            }
        }

        /// <summary>
        /// Example: SelectedItems "Axis1" with folder F gives F\Axis1.tmic. The name leaves
        /// NameList only after the delete has succeeded. If the file is absent, nothing happens.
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
