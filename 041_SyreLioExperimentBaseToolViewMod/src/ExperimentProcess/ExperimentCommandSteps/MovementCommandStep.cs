using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.Properties;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Linq;
using System.Windows.Forms;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    /// <summary>
    /// Base for single-target moves: start a move, wait for it to settle while honoring pause and
    /// stop, then dwell.
    /// </summary>
    public abstract class MovementCommandStep : CommandStep
    {
        protected abstract TargetModel Target { get; }
        public abstract string TargetType { get; }

        /// <summary>
        /// Start a movement on the target.
        /// </summary>
        /// <returns>False has been failed.</returns>
        protected abstract bool Move();

        /// <summary>
        /// Stop the motor from moving.
        /// </summary>
        protected abstract void Stop();
        protected abstract void LogCurrentPosition(bool isMoveFinished);

        /// <summary>
        /// Start a movement on the target and wait until it is stab.
        /// </summary>
        /// <returns></returns>
        protected abstract bool MoveAndStand();

        private static readonly ILog log = LogManager.GetLogger(typeof(MovementCommandStep));

        public bool ReferWarningAsError { get; set; }
        /// <summary>
        /// Seconds, read once at construction from the general settings; zero or less turns the
        /// drive settling timeout off.
        /// </summary>
        protected int SettlingTimeout { get; private set; }
        public bool IsRelatiivePosition  {get;set;}

        public override string CommandDescription
        {
            get
            {
                return String.Format(Resources.Movement_CommandDescription, (IsRelatiivePosition ? Properties.Resources.Relative : Properties.Resources.Absolute));
            }
        }

        public MovementCommandStep()
        {
            SettlingTimeout = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings.SettlingTimeout;
        }

        /// <summary>
        /// Wait time as was defined by user.
        /// </summary>
        /// <param name="dwellTime"></param>
        /// <returns></returns>
        protected bool Dwell(double dwellTime)
        {
            log.Debug("Dwell " + dwellTime);

            // dwellTime is in milliseconds. Example: 1500 sets the end 1.5 s after the start; 0
            // ends the wait at once.
            DateTime startDate = DateTime.Now;
            DateTime endDate = startDate.AddMilliseconds(dwellTime);
            Func<bool> condition = () => DateTime.Now < endDate;
            // Polls every 10 ms and returns false if the thread is told to stop before the time
            // runs out, so the dwell can be cut short.
            bool res = ExperimentExecutor.WaitWhileConditionAndThreadNotStop(condition, RuntimeModel, 10);

            log.Debug("End Dwell " + dwellTime);

            return res;
        }

        /// <summary>
        /// Customize movement.
        ///1. Call a movement, stop before continue the movement if the user has been send ask to pause.
        ///2. Wait until the movement has been end.
        ///3. Dwell (wait time that defined by the user).
        /// </summary>
        /// <exception cref="MMCException"></exception>
        /// <returns></returns>
        protected bool MoveAndWait()
        {
            uint dwellTime = RuntimeModel.ExperimentModel.ExperimentSettings.DwellTime;

            // The position is logged before and after the move so the log shows both endpoints.
            LogCurrentPosition(false);
            if (!MoveAndStand())
            {
                return false;
            }

            LogCurrentPosition(true);

            // The dwell runs only after a successful settle; a failed move skips it.
            if (!Dwell(dwellTime))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handle request exception of movement.
        /// </summary>
        /// <returns> Return if need to continue in the movement on the same target.</returns>
        protected bool TryMove()
        {
            bool needToContinue = true;
            try
            {
                needToContinue = Move();
            }
            catch (MMCException ex)
            {
                // An MMC exception does not propagate; the error handler decides whether the
                // experiment continues, optionally treating warnings as errors.
                needToContinue = ExperimentUtils.HandleError(ex, RuntimeModel, this, string.Empty, ReferWarningAsError);
            }

            return needToContinue;
        }
    }
}
