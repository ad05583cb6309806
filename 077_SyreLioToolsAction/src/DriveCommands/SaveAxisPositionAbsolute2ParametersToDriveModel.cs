/*
 * Copies absolute position 2 into the drive model after the base motion updates. RepetitiveMode is
 * 2 when repetitive and 0 otherwise.
 */
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SaveAxisPositionAbsolute2ParametersToDriveModel : SaveAxisMotionParametersToDriveModel
    {
        #region Overrides of SaveAxisMotionParametersToDriveModel

        

        public override void Execute()
        {
            base.Execute();
            
            _targetModel.PositionAbsolute = _toolModel.AbsolutePosition2;
            _targetModel.RepetitiveMode = (_toolModel.AbsoluteIsRepetitive == true ? 2 : 0);
            // The endpoints are swapped relative to the position-1 action, so the repetition
            // starts from position 2 and returns to position 1.
            if (_toolModel.AbsoluteIsRepetitive)
            {
                _targetModel.MR_PositionAbsolute1 = _toolModel.AbsolutePosition2;
                _targetModel.MR_PositionAbsolute2 = _toolModel.AbsolutePosition1;
            }
        }
        
        #endregion
    }
}
