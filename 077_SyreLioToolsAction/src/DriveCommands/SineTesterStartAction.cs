/*
 * Starts a sine test on a connected single-axis target by sending a fixed sequence of drive
 * commands, stopping at the first failure after its error is shown. Execute clears SineTestRunning
 * first and sets it only after the final TW[80]=1 succeeds, so every early return leaves it false.
 * RunCommand picks either a plain command send or a parameter write, both with the configured
 * drive timeout.
 */
using System.Windows;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.SineTester;
using SyreLio.Workspace.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Tools.Action.Properties;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using System.Windows.Forms;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SineTesterStartAction : IActionBaseExt<ISineTesterModel>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SineTesterStartAction));
        public void Execute(ISineTesterModel param)
        {
            log.Info("Sine Tester Start");

            param.SineTestRunning = false;
            var model = param as AxisMotionToolModel;
            // Only an AxisMotionToolModel with a selected target can go on, and other models
            // return at once.
            if (model?.SelectedTarget == null) return;
            var targetModel = model.SelectedTarget as SingleAxisTargetModel;
            if (targetModel == null || targetModel.Connected == false) return;

            // In unit mode 5 the socket number is looked up, whether or not one is already set.
            if (targetModel.UnitMode == 5)
            {
                targetModel.FindFreeSocketNumber();
            }
            // A socket number below 1 shows the warning and returns before any command is sent.
            if (targetModel.FreeSocketNumber < 1)
            {
                MessagePanel.ShowWarningMessagePanel(Resource.WarningHeader, Resource.DisableSineSweep, MessageBoxButtons.OK);
                return;
            }

            // The CA index is offset by the socket, so socket 3 sets CA[43] to 8.
            if (!RunCommand(targetModel, "CA[" + (40 + targetModel.FreeSocketNumber) + "]", 8))
            {
                return;
            }
            // For the two velocity sine commands the socket number is also written, to CA[70] on
            // firmware older than GantrySineSweepEnabled and to CA[26] otherwise.
            if (param.SineCommand == SineCommands.SteadyStateVelocity || param.SineCommand == SineCommands.LowFrequencyVelocity)
            {
                var assignedFuncCode = targetModel.FirmwareMainVersion < NotationConventions.GantrySineSweepEnabled
                                           ? "CA[70]"
                                           : "CA[26]";
                if (!RunCommand(targetModel, assignedFuncCode, targetModel.FreeSocketNumber)) { return; }
            }
            // On firmware at or above SteppingSineSweepVersion, SE[8] gets 1 for a step test and 0
            // otherwise.
            if (targetModel.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion)
            {
                if (!RunCommand(targetModel, "SE[8]", param.IsStep ? 1 : 0)) { return; }
            }
                
            // Only the two Bode test types and ripple analysis send BG before TW[80]=1.
            if (param.TestType == SineTestType.BodeCommutation || param.TestType == SineTestType.BodeMeasurement
                || param.TestType == SineTestType.RippleAnalysis)
            {
                if (!RunCommand(targetModel, "BG",null)) { return; }
            }

            if (RunCommand(targetModel, "TW[80]=1", null))
            {
                param.SineTestRunning = true;
            }

            // This runs whether or not TW[80]=1 succeeded.
            targetModel.NotifySineParameters();
        }

        /// <summary>
        /// A null value sends the command as it is and shows the device error type on failure. Any
        /// other value goes through SendParamCheckErr with the command as the parameter and shows
        /// the returned message on failure. Both paths use DriveTimeout from the general settings.
        /// </summary>
        private bool RunCommand(SingleAxisTargetModel targetModel, string command, object value = null)
        {
            string msg;
            if (value == null)
            {
                string s;
                DeviceErrorMessage errorType;
                if (!targetModel.SendCommandCheckErr(command, out s, out errorType, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(errorType);
                    return false;
                } 
            }
            else
            {
                if (!targetModel.SendParamCheckErr(command, value, out msg, false, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                {
                    ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(command, msg);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the typed overload can start a test, and this one always throws.
        /// </summary>
        public void Execute()
        {
            throw new System.NotSupportedException();
        }
    }
}
