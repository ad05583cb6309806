/*
 * After the base motion updates, writes the relative distance to the drive model. RepetitiveMode
 * is set to 1 for repetitive relative moves, separate from the value 2 used by the absolute
 * actions.
 */
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SaveAxisPositionRelativeToDriveModel : SaveAxisMotionParametersToDriveModel
    {
        #region Overrides of SaveAxisMotionParametersToDriveModel

        

        public override void Execute()
        {
            base.Execute();
            
            _targetModel.ForceNotify = true;
            _targetModel.PositionRelative = _toolModel.RelativePosition;
            _targetModel.RepetitiveMode = (_toolModel.RelativeIsRepetitive == true ? 1 : 0);
          
            _targetModel.ForceNotify = false; 
        }
        #endregion
    }
}
