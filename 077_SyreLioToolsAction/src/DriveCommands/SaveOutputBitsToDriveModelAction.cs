/*
 * Stores the single-axis tool model and its target, then passes control to the parameterless
 * Execute. That method throws a general Exception. A target that is not a SingleAxisTargetModel
 * returns before the throw.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SaveOutputBitsToDriveModelAction : IActionBaseExt<SingleAxisMotionToolModel>
    {
        #region Implementation of IActionBaseExt<in SingleAxisMotionToolModel>

        protected SingleAxisMotionToolModel _toolModel;
        protected Target.Model.TargetDevices.SingleAxisTargetModel _targetModel;
        public void Execute(SingleAxisMotionToolModel param)
        {
            _toolModel = param;
            _targetModel = _toolModel.SelectedTarget as Target.Model.TargetDevices.SingleAxisTargetModel;
            if (_targetModel != null)
                Execute();
        }

        #endregion

        #region Implementation of IActionBase

        public void Execute()
        {
            throw new Exception("unImplement method");
        }

        #endregion
    }
}
