/*
 * Connects a target by dispatching on its runtime model type to the matching connect action
 * fetched from ActionsRepository, then reports the model's own Connected flag.
 */
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;

namespace SyreLio.Workspace.Action
{
    public class ConnectAnyTargetAction : ConnectTargetAction
    {
        #region Overrides of ConnectTargetAction

        public override bool Connect(Target.Model.TargetModel targetModel)
        {
            if (targetModel != null)
            {
              
                // Single-axis is tested before Maestro, so a model matching both takes this
                // branch; a model matching neither gets no connect attempt but still returns its
                // current Connected value.
                if (targetModel is SingleAxisTargetModel)
                {
                    var action = (ConnectTargetAction)ActionsRepository.Instance.GetIAction(typeof(ConnectSingleAxisTargetAction));
                    action.Execute(targetModel);
                }
                else if (targetModel is MaestroTargetModel)
                {
                    var action = (ConnectToMaestroAction)ActionsRepository.Instance.GetIAction(typeof(ConnectToMaestroAction));
                    action.Execute(targetModel);
                }
                return targetModel.Connected;
            }
            return false;
        }
        #endregion
    }
}
