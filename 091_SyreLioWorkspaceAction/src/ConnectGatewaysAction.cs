/*
 * Connects the drive (gateway) targets that sit behind one Maestro controller. The per-drive
 * connect is delegated to whatever action is injected through the Action property. For an EtherCAT
 * Maestro, it first waits for the master to become operational, but only when the Maestro is
 * connected. For a CAN Maestro, it connects the Maestro first when needed. After the connect
 * attempts, the names of drives still not connected are reported in one message. Exceptions are
 * logged and swallowed, and the wait cursor is always restored.
 */
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Windows.Forms;

namespace SyreLio.Workspace.Action
{
    using Common.Logging;

    /// <summary>
    /// Connects all Gateway targets
    /// </summary>
    public partial class ConnectGatewaysAction : IActionBaseExt<TargetModel>
    {
        private readonly int MAX_stCommstatisticsEx_CanRead = 76;
        private static readonly ILog log = LogManager.GetLogger(typeof(ConnectGatewaysAction));
        public void Execute(TargetModel maestro)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Nothing is done unless Action has been set to an action that takes a target.
                if (Action != null && Action is IActionBaseExt<TargetModel>)
                {
                    TargetModelsCollection targets = new TargetModelsCollection();
                    TargetModelsCollection wt = MainModel.Instance.Workspace.Targets;
                    if (maestro.IsEthercatMaestro())
                    {
                        // Drives are looked up in the workspace by the Maestro's name.
                        wt.GetMaestroGatewayEthercatTargets(maestro.Name, ref targets);
                        // A timeout in the master wait aborts without trying to connect any drive.
                        // When the Maestro is not connected, the wait is skipped.
                        if (maestro.Connected && !WaiteOperationalMode(maestro, targets.Count))
                            return;
                    }
                    else if (maestro.IsCanMaestro())
                    {
                        if (!maestro.Connected)
                        {
                            // The CAN Maestro is connected through the shared repository action.
                            // Drives are not connected here if the target is not a
                            // MaestroTargetModel, if the connection goes through a gateway, or if
                            // it is still not connected.
                            ConnectToMaestroAction connectToMaestroAction = (ConnectToMaestroAction)ActionsRepository.Instance.GetIAction(typeof(ConnectToMaestroAction));
                            connectToMaestroAction.Execute(maestro);
                            MaestroTargetModel mstr = maestro as MaestroTargetModel;
                            if ((mstr == null) || (mstr.ConnectWithGateway) || (!mstr.Connected))
                                return;
                        }
                        wt.GetMaestroGatewayCANTargets(maestro.Name, ref targets, false);
                    }
                    // A Maestro that is neither EtherCAT nor CAN leaves targets empty, so no drive
                    // is touched.
                    if (targets.Count > 0)
                    {
                        foreach (TargetModel trg in targets)
                        {
                            // Drives that are already connected are skipped.
                            if (!trg.Connected)
                                (Action as IActionBaseExt<TargetModel>).Execute(trg);
                        }

                        // The names of drives still not connected are joined with ", ", for
                        // example "X1, X2". The message is shown only when this list is not empty.
                        string failedToConnect = string.Empty;
                        foreach (TargetModel trg in targets)
                        {
                            if (!trg.Connected)
                            {
                                if (failedToConnect != string.Empty)
                                    failedToConnect += ", ";
                                failedToConnect += trg.Name;
                            }
                        }
                        if (failedToConnect != string.Empty)
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.General, true, "CantConnectToDrives", failedToConnect);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exeption = " + ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Seconds to wait for the controller's master to become operational.
        /// </summary>
        private readonly int OperationalModeTimeout = 30;

        /// <summary>
        /// Waits, checking once a second, until the controller's master is operational; false when
        /// it is not within OperationalModeTimeout. With no drives to connect there is nothing to
        /// wait for.
        /// </summary>
        private bool WaiteOperationalMode(TargetModel maestro, int drivesCount)
        {
            // With no drives, this returns true at once without sleeping. Otherwise it polls at
            // most OperationalModeTimeout times.
            if (drivesCount == 0)
                return true;
            for (int i = 0; i < OperationalModeTimeout; i++)
            {
                if (MaestroActionUtils.IsMasterOperational(maestro))
                    return true;
                System.Threading.Thread.Sleep(1000);
            }
            log.Error("The master of " + maestro.Name + " is not operational");
            return false;
        }

        public IActionBase Action { get; set; }

        public void Execute()
        {
            // This action needs a Maestro target, so the parameterless form throws.
            throw new NotImplementedException();
        }
    }
}
