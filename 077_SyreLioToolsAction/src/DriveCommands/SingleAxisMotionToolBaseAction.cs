using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.Drive;

using SyreLio.Controller;

using SyreLio.Tools.Action.Properties;

using SyreLio.ErrorProcessing;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Base action of SingleAxisMotionToolModel
    /// </summary>
    public abstract class SingleAxisMotionToolBaseAction : IActionBaseExt<SingleAxisMotionToolModel>
    {
        /// <summary>
        /// driveCommands timeout
        /// </summary>
        protected readonly int TIMEOUT = 500;

        /// <summary>
        /// Main _toolModelel
        /// </summary>
        protected SingleAxisMotionToolModel _toolModel;

        /// <summary>
        /// Target module to be used
        /// </summary>
        protected SingleAxisTargetModel _targetModel;

        #region Implementation of IActionBaseExt<SingleAxisMotionToolModel>

        /// <summary>
        /// Error message off line
        /// </summary>
        private void ErrorMessageOffLine()
        {
            string errorMsg = "TargetOffline";
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.DriveError, true, errorMsg);
        }

        /// <summary>
        /// Execute the action with param
        /// </summary>
        /// <param name="param"></param>
        public void Execute(SingleAxisMotionToolModel param)
        {
            _toolModel = param;
            // A null tool model makes Execute() return quietly.
            Execute();
        }

        #endregion

        #region Implementation of IActionBase

        /// <summary>
        /// Execute the action 
        /// </summary>
        public virtual void Execute()
        {
            if (_toolModel == null) return;
            // The direct cast throws InvalidCastException for a target that is not single-axis. A
            // null or disconnected target shows "TargetOffline" instead.
            _targetModel = (SingleAxisTargetModel)_toolModel.SelectedTarget;
            //check the connection
            if (_targetModel == null || !_targetModel.Connected)
            {
                ErrorMessageOffLine();
                return;
            }
            // ExecuteInner may assume that _toolModel and a connected _targetModel are both set.
            ExecuteInner();
        }

        /// <summary>
        /// ExecuteInner
        /// </summary>
        protected abstract void ExecuteInner();

        #endregion
    }
}
