/*
 * Applies a saved init command template to the selected slave by merging the template's mailbox
 * init commands into the slave's user init command list. Execute requires the InitCommandTemplates
 * folder under the local application data EtherCATTemplates directory and a selected template
 * name, and ApplyItem requires `<name>.tmic` in that folder. The commands come from
 * InitUserTemplateXml.GetInitUserTemplateList and are matched by template name, not read from that
 * file path. An IOException inside ApplyItem is only logged; other exceptions reach Execute, which
 * reports them with a permission hint.
 */
using System;
using System.IO;

using System.Windows.Forms;
using Common.Logging;
    
using System.Windows.Input;

using System.Collections.Generic;
using SyreLio.Workspace.Model;
using SyreLio.ErrorProcessing;

using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.ConfigurationFile;

using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.Command.Properties;

namespace SyreLio.EtherCATConfig.Command.InitCommands
{
    public class ApplyManageTemplateUserInitCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ApplyManageTemplateUserInitCommand));

        /// <summary>
        /// Set on each Execute call; ApplyItem reaches the selected slave through it.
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
    
                string appParam = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "EtherCATTemplates");
                if (!Directory.Exists(appParam))
                {
                    return;
                }

                string om = Path.Combine(appParam, "InitCommandTemplates");
                
                if (!Directory.Exists(om)) 
                {
                    return;
                }
                

                if (_model.SelectedItems != null) 
                {
                    ApplyItem(_model.SelectedItems, om);
                }

            }
            catch (Exception ex)
            {
                Log.Error("Exception " + ex.Message);
                InternalErrorMessage message =
                    new InternalErrorMessage
                    {
                        ErrorMessage = @Resources.Apply_User_Init_File,
                        DetailsMessage = ex.Message,
                        ResolutionMessage = @Resources.Please_check_user_permission_
                    };
                ErrorDispatchingService.Instance.ShowErrorMessage(message);
            }
        }


        /// <summary>
        /// Insert the commands of the selected template into the init command list of the current slave;
        /// commands whose names already exist are kept and the user is informed
        /// </summary>
        /// <param name="selectedItems">name of the selected template init command</param>
        /// <param name="folder">pathof the template</param>
        private void ApplyItem(string selectedItems, string folder)
        {
            String filename = Path.Combine(folder, selectedItems + ".tmic");
            // The file's presence only gates the apply; its contents are not read here.
            if (!File.Exists(filename))
                return;

            try
            {
                DeviceParameter deviceParameter = new DeviceParameter();
                SlaveConfig slaveConfig = _model.EtherCATConfigToolModel.SelectedSlaveConfig;

                DeviceEtherCAT device = slaveConfig.SlaveMain.Device;

                deviceParameter.VendorName = slaveConfig.SlaveMain.VendorName;
                deviceParameter.ProductCode = device.ProductCode;
                deviceParameter.RevisionNo = device.RevisionNo;

                // Every template in the list is checked by NameTemplate, so several templates with
                // the selected name would each be merged.
                List<InitUserTemplateXml> initUserList = InitUserTemplateXml.GetInitUserTemplateList();

                bool hasNameCollision = false;
                foreach (InitUserTemplateXml initUser in initUserList)
                {
                    if (initUser.NameTemplate.Equals(selectedItems))
                    {
                        // InitCmdList and InitCmdsMailboxList are parallel: index jj pairs a
                        // command name with its mailbox entry, so InitCmdList needs at least as
                        // many entries as the mailbox list.
                        for (int jj = 0; jj < initUser.InitCmdsMailboxList.Count; jj++)
                        {
                            string cmdName = initUser.InitCmdList[jj];
                            InitCmdsMailbox cmdMailbox = initUser.InitCmdsMailboxList[jj];
                            // Existing names win: template commands "A" and "B" applied to a slave
                            // that already holds "B" add only "A" and set the collision flag.
                            if (!slaveConfig.SlaveMailbox.InitCmdsListUser.ContainsKey(cmdName))
                            {
                                slaveConfig.SlaveMailbox.InitCmdsListUser.Add(cmdName, cmdMailbox);
                            }
                            else 
                            {
                                hasNameCollision = true;    
                            }
                        }
                    }

                }
                if (hasNameCollision) 
                {
                    // One info message is shown however many names collided.
                    ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.InfoMessage, false, "InitCommandAddedTemplate", null);
                }
                // Self-assignment runs the InitCmdsListUser setter so the in-place additions are
                // seen as a change before listeners are told through the apply event.
                slaveConfig.SlaveMailbox.InitCmdsListUser = slaveConfig.SlaveMailbox.InitCmdsListUser; 
                _model.EtherCATConfigToolModel.InvokeApplyInitUserCommandEvent();
            }
            catch (IOException ex)
            {
                Log.Error("Exception ", ex);
            }
        }

        #endregion
    }
}
