/*
 * A script command that sends an EoE message string through the EtherCAT gateway target matching
 * its axis target, under the script's selected GMAS target. The `AxisTarget` setter refreshes the
 * display name at once if the command is already named. Otherwise it waits for the first
 * `NameChanged` and then unsubscribes. `Execute` finds and checks the gateway, reads the message
 * and timeout from the property list and sends. Every failure surfaces as a `ScriptException`.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;
using SyreLio.Core.Base.Elements;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class SendEoEMessageCommand : ScriptCommand, IDependentCommand
    {
        #region Fields

        private ScriptTargetModel _axisTarget;

        #endregion
        public ScriptTargetModel AxisTarget
        {
            get { return _axisTarget; }
            // Refreshing needs a name. An unnamed command defers the refresh to the first name
            // change.
            set
            {
                _axisTarget = value;

                if (!string.IsNullOrEmpty(Name))
                {
                    RefreshDisplayName();
                }
                else
                {
                    NameChanged += DependentCommand_NameChanged;
                }
            }
        }
        //**************************************************************
        //**************************************************************

        #region Function - DependentCommand_NameChanged

        // remove the event handler of the NameChanged event
        public void DependentCommand_NameChanged(object sender, NamedElementEventArgs e)
        {
            RefreshDisplayName();

            // Unsubscribing here keeps the refresh a one-time action, so later renames do not call
            // it again.
            NameChanged -= DependentCommand_NameChanged;
        }
        #endregion Function - DependentCommand_NameChanged

        //****************************************************************

        #region Function - Execute



        /// <summary>
        /// The command responsibility is to send an Eoe message
        /// The communication object method is called
        /// </summary>
        /// <param name="runtimeModel"></param>
        public override void Execute(GmasScriptRuntimeModel runtimeModel)
        {
            // The base execution runs before anything is looked up or sent.
            base.Execute(runtimeModel);
            try
            {
                var allGateways = new TargetModelsCollection();
                // The collection is filled through the `ref` argument with the EtherCAT gateway
                // targets under the selected GMAS target's name.
                MainModel.Instance.Workspace.Targets.GetMaestroGatewayEthercatTargets(runtimeModel.SelectedGmasTarget.Name, ref allGateways);
                
                // The match is by name suffix, and the first match wins. For example, an axis
                // target named "Axis01" matches a gateway named "GW_Axis01". A match that is not a
                // `SingleAxisTargetModel` becomes null through `as` and is reported as
                // NoMatchGateway.
                var gatewayTargetModel = allGateways.FirstOrDefault(x => x.Name.EndsWith(AxisTarget.Name)) as SingleAxisTargetModel;
                if (gatewayTargetModel == null)
                {
                    throw new ScriptException(MessageCategoryEnum.Error, "NoMatchGateway");
                }
                if (!gatewayTargetModel.Connected)
                {
                    throw new ScriptException(MessageCategoryEnum.Error, "GatewayNotConnected");
                }

                
                // Both values come from the property grid entries by name. If an entry is missing,
                // the resulting exception is wrapped by the catch below as SendEoEMessageFailed.
                var varMessage = (string)PropertyList.FirstOrDefault(x => x.Name == "EoEMessage").GetValue();
                var varTimeout = (int)PropertyList.FirstOrDefault(x => x.Name == "Timeout").GetValue();

                string varResponse;
                DeviceErrorMessage deviceErrorMessage;
                // The response text is returned through `varResponse`. Success is decided only by
                // the returned flag, and a failure is reported with the device's error message.
                var isSucceeded = gatewayTargetModel.SendCommandCheckErr(varMessage, out varResponse, out deviceErrorMessage, varTimeout);   
                if (!isSucceeded)
                {
                    throw new ScriptException(deviceErrorMessage);
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions that are already script exceptions pass through unchanged, so their
                // own message keys reach the caller.
                if (ex is ScriptException)
                {
                    throw ex;
                }
                
                // Any other exception is wrapped under the SendEoEMessageFailed key, with its
                // message attached.
                throw new ScriptException(MessageCategoryEnum.Error, "SendEoEMessageFailed", ex.Message);
            }
        }
        #endregion
    }
}
