/*
 * Deletes the single input template currently selected in the model. Execute resolves the
 * IOTemplates folder under the local application data EtherCATTemplates directory and, when it
 * exists and a selection is present, DeleteItem removes `<selection>.tmi` and then the name from
 * NameList. A missing folder, a null selection or a missing file all end quietly. An IOException
 * from the delete is only logged; any other exception shows a message panel with the full
 * exception text and also an error report through the error dispatching service.
 */
using System;
using System.IO;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Workspace.Model;
using SyreLio.ErrorProcessing;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.Core.UI.DynamicDialog;

namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    public class DeleteFmmuInputCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DeleteFmmuInputCommand));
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



                // A null selection leaves both the folder and the list untouched.
                if (_model.SelectedItems != null)
                {
                    DeleteItem(_model.SelectedItems, fff);
                }

            }
            catch (Exception ex)
            {
                Log.Error("Exception " + ex.Message);
                // The panel shows ex.ToString(), which includes the stack trace, while the
                // dispatched message below carries only ex.Message.
                MessagePanel.ShowErrorMessagePanel(Resources.Delete_Fmmu_Input_File, ex.ToString(), System.Windows.Forms.MessageBoxButtons.OK);
                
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
            String filename = Path.Combine(folder, selectedItems + ".tmi");

            if (File.Exists(filename))
            {
                try
                {
                    FileSystemUtil.Delete(filename);
                    // Removing the name only after a successful delete keeps NameList matching the
                    // template files that remain.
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
