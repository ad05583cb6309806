/*
 * Copies absolute position 1 into the drive model after the base motion updates. RepetitiveMode
 * becomes 2 for repetitive moves and 0 otherwise. Repetitive moves also load the two repetition
 * endpoints, starting with position 1.
 */
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SaveAxisPositionAbsolute1ParametersToDriveModel : SaveAxisMotionParametersToDriveModel
    {
        #region Overrides of SaveAxisMotionParametersToDriveModel

        

        public override void Execute()
        {
            base.Execute();
            
            // These writes run after the base has set ForceNotify back to false.
            _targetModel.PositionAbsolute = _toolModel.AbsolutePosition1;
            _targetModel.RepetitiveMode = (_toolModel.AbsoluteIsRepetitive == true ? 2 : 0);
            if (_toolModel.AbsoluteIsRepetitive)
            {
                _targetModel.MR_PositionAbsolute1 = _toolModel.AbsolutePosition1;
                _targetModel.MR_PositionAbsolute2 = _toolModel.AbsolutePosition2;
            }
        }
        #endregion
    }
}
