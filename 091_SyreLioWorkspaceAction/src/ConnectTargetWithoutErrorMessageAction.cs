/*
 * Connects a target without producing error messages on failure. For single-axis targets, it runs
 * the repository's single-axis connect action in its no-message mode. Other targets are not
 * connected here; it just reports whether the target is already connected.
 */
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Workspace.Action
{
    public class ConnectTargetWithoutErrorMessageAction : ConnectTargetAction
    {
        public override bool Connect(TargetModel targetModel)
        {
            if (targetModel != null)
            {
                if (targetModel is SingleAxisTargetModel)
                {
                    // The shared single-axis connect action also reads the status register when
                    // the connection succeeds.
                    var connect = (ConnectTargetAction)ActionsRepository.Instance.GetIAction(typeof(ConnectSingleAxisTargetAction)); connect.ExecuteWithoutErrorMessage(targetModel);
                }
                // The result is read from the target itself, not from the delegated call.
                return targetModel.Connected;
            }
            return false;
        }
    }
}
