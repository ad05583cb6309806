/*
 * Checks the runtime model's selected target; when it is a single-axis target whose unit mode is
 * not 5, sends the drive the "UM=5" command, and the step fails only if that send fails.
 */
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.Target.Model.TargetDevices;



namespace SyreLio.AutomatedIdentification.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    class SetUnitModeCommandStep : CommandStep
    {
        private int _um;
        public SetUnitModeCommandStep(int um)
        {
            _um = um;
        }

        protected override bool ExecuteStep()
        {
            SingleAxisTargetModel singleAxisTarget = RuntimeModel.SelectedTarget as SingleAxisTargetModel;
            string result;

            // Targets of any other type, and single-axis targets already in unit mode 5, skip the
            // send, so the step succeeds.
            if (singleAxisTarget != null && singleAxisTarget.UnitMode != 5)
            {
                /// First, check that UM command can be arroved
                if (!ExperimentUtils.SendCommandToDrive(singleAxisTarget, RuntimeModel, "UM=5", out result, 1000))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
