using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Controls.Model;
using SyreLio.Controls.ViewModel;
using SyreLio.Core.Controls.Workspace;
using SyreLio.Core.UI;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Workspace.Action
{
    using Common.Logging;

    /// <summary>
    /// Connects a multi-axis controller target: opens its communication, takes its personality,
    /// links its axes and groups, offers the resources conflict dialog when the controller holds
    /// other resources than the workspace, and connects its gateway drives when the target is set
    /// to connect with them.
    /// </summary>
    public class ConnectToMaestroAction : MaestroTargetAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConnectToMaestroAction));

        public override void Execute(TargetModel targetModel)
        {
            Connect(targetModel, true, true);
        }

        /// <summary>
        /// Connects the controller alone, for a drive that is reached through it.
        /// </summary>
        public void ConnectWithoutGatewaysExecute(TargetModel targetModel)
        {
            Connect(targetModel, false, true);
        }

        /// <summary>
        /// Connects the controller alone and shows nothing: no error message and no resources
        /// dialog (the download flows handle the resources themselves).
        /// </summary>
        public void ConnectWithoutGatewaysExecuteSilenceExecute(TargetModel targetModel)
        {
            Connect(targetModel, false, false);
        }

        private void Connect(TargetModel targetModel, bool withGateways, bool showMessages)
        {
            MaestroTargetModel maestro = targetModel as MaestroTargetModel;
            if (maestro == null)
            {
                log.Error("Target is null or is not a maestro target");
                return;
            }

            if (!maestro.Connected)
            {
                if (!maestro.Connect() || !maestro.Connected)
                {
                    if (showMessages)
                    {
                        ErrorDidnotConnect(maestro);
                    }
                    return;
                }

                // The personality upload disconnects the target when the transfer is blocked.
                var personalityAction = ActionsRepository.Instance.GetIAction(typeof(UploadMaestroPersonalityAction)) as IActionBaseExt<MaestroTargetModel>;
                if (personalityAction != null)
                {
                    personalityAction.Execute(maestro);
                }
                if (!maestro.Connected)
                {
                    return;
                }

                var fetchAction = ActionsRepository.Instance.GetIAction(typeof(FetchMaestroTargetsAction)) as IActionBaseExt<MaestroTargetModel>;
                if (fetchAction != null)
                {
                    fetchAction.Execute(maestro);
                }

                if (showMessages && IsResourcesConflict(maestro))
                {
                    ShowResourcesConflict(maestro);
                    if (!maestro.Connected)
                    {
                        return;
                    }
                }
            }

            if (withGateways && maestro.ConnectWithGateway)
            {
                var gatewaysAction = ActionsRepository.Instance.GetIAction(typeof(ConnectGatewaysAction)) as IActionBaseExt<TargetModel>;
                if (gatewaysAction != null)
                {
                    gatewaysAction.Execute(maestro);
                }
            }
        }

        /// <summary>
        /// True when the controller's resource ID reads well and differs from the one the
        /// workspace holds for it.
        /// </summary>
        private static bool IsResourcesConflict(MaestroTargetModel maestro)
        {
            uint resourceId;
            GMAS_ERROR err = new GMAS_ERROR();
            return maestro.ReadResourceID(out resourceId, ref err) && err.errorID == 0
                   && maestro.Parameters.ResID != resourceId.ToString();
        }

        /// <summary>
        /// The dialog uploads or downloads the resources file, or disconnects the target.
        /// </summary>
        private static void ShowResourcesConflict(MaestroTargetModel maestro)
        {
            var viewModel = new GMASResourcesConflictViewModel(maestro,
                ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction)),
                ActionsRepository.Instance.GetIAction(typeof(UploadMaestroResourceAction)) as IActionBaseExt<UpDownloadModel>,
                ActionsRepository.Instance.GetIAction(typeof(DownloadMaestroResourceAction)) as IActionBaseExt<UpDownloadModel>);
            var dialog = new GMASResourcesConflictDialog(viewModel);
            VisualHelper.CenterInMainWindow(dialog);
            dialog.ShowDialog();
        }
    }
}
