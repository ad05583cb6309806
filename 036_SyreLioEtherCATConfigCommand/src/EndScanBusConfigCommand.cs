/*
 * Runs after a bus scan. It takes the tool model from the parameter, copies the target's IP
 * address into it, traces the tree-update step and stops the master's cyclic operation.
 * Application.DoEvents calls between the steps let the Windows Forms message loop handle pending
 * events. A failure ends the command early: a missing tool model returns silently, missing
 * communication info writes an info log, and a non-zero stop result shows an error message.
 */
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.EtherCATConfig.Model;
using Common.Logging;

using SyreLio.Target.Model;
using SyreLio.EtherCATConfig.Command.Properties;


namespace SyreLio.EtherCATConfig.Command
{
    /// <summary>
    /// this command update the tree after scanning the network of all the Node and Slaves existing
    /// </summary>
    public class EndScanBusConfigCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EndScanBusConfigCommand));

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {

            Log.Info(string.Format("Execute on {0}", nameof(EndScanBusConfigCommand)));

            // The parameter is kept in the inherited EtherCATToolModel property rather than in a
            // local variable.
            EtherCATToolModel = parameter as EtherCATConfigToolModel;

            if (EtherCATToolModel == null)
                return;

            Application.DoEvents();

            var communicationInfo = EtherCATToolModel.GMASTarget.CommunicationInfo as CommunicationInfo;
            // Communication info that is not a CommunicationInfo counts as missing, the same as
            // null.
            if (communicationInfo == null)
            {
                Log.Info(string.Format("{0} Error: communicationInfo == null", nameof(ScanBusConfigCommand)));
                return;
            }

            EtherCATToolModel.IpAddress = communicationInfo.IpInfo.Address.ToString();
            Application.DoEvents();

            EtherCAT_Utils.TraceOperation(EtherCATToolModel, Resources.EtherCAT_network_tree_updated, Resources.Starting);
            int returnValue;
            // Stop the Master Cyclic operation to start setting the slaves
            returnValue = EtherCATClient.StopCyclicOperation(EtherCATToolModel.MasterHandle);
            if (returnValue != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("StopCyclicOperation", returnValue, "");
                return;
            }

            Application.DoEvents();

        }
    }
}
