/*
 * After the base torque update, copies the tool's unit mode enum, cast to its integer value, into
 * the drive model, with ForceNotify raised around the write.
 */
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SaveAxisUnitModeToDriveModel : SaveBasicAxisParametersToDriveModel
    {
        #region Implementation of IActionBase

        public override void Execute()
        {
            base.Execute();
            _targetModel.ForceNotify = true;
            _targetModel.UnitMode = (int)_toolModel.UnitMode;
            _targetModel.ForceNotify = false;
        }

        #endregion
    }
}
