using System;
using System.Globalization;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Stepper version of the begin-motion sequence. It also sends the torque command before BG and
    /// gates the repetitive setup only on drive family.
    /// </summary>
    public abstract class StepperBeginMotionBaseAction : BaseAction
    {
        #region Properties

        /// <summary>
        /// Gets the Command.
        /// </summary>
        protected abstract string Command { get; }

        protected abstract double Value { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the inner.
        /// </summary>
        protected override void ExecuteInner()
        {
            if (_targetModel.ProductFamily == DraleLix.Drive.EASComponents.DriveHardwareType.SimpleIQ && !SendCommandCheckErr("MO=0"))
            {
                return;
            }
            if (_targetModel.ProductFamily == DraleLix.Drive.EASComponents.DriveHardwareType.Copley && !SendCommandCheckErr("FS=0"))
            {
                return;
            }
            if (!SendCommandCheckErr("MO=1"))
            {
                return;
            }
            // Command and Value are joined with no separator, e.g. "PA=" and 1500 give "PA=1500".
            // Value is a double formatted with the invariant culture.
            if (!SendCommandCheckErr(string.Concat(Command, Value.ToString(CultureInfo.InvariantCulture))))
            {
                return;
            }
            if (!SendCommandCheckErr("TC=" + StringHelper.ToString(_targetModel.TorqueCommand)))
            {
                return;
            }
            if(_targetModel.IsGoldOrPlatDrive()) {
                if (!SendCommandCheckErr(string.Format("MR[1]={0}", _targetModel.RepetitiveMode)))
                {
                    return;
                }
                // Only mode 2 needs the end positions; the nonzero check adds nothing beyond it.
                if (_targetModel.RepetitiveMode != 0 && _targetModel.RepetitiveMode == 2) //Position Move
                {
                    if (!SendCommandCheckErr(string.Format(CultureInfo.InvariantCulture, "MR[3]={0}", _targetModel.MR_PositionAbsolute1)))
                    {
                        return;
                    }
                    if (!SendCommandCheckErr(string.Format(CultureInfo.InvariantCulture, "MR[4]={0}", _targetModel.MR_PositionAbsolute2)))
                    {
                        return;
                    }
                }
            }

            SendCommandCheckErr("BG");
        }

        /// <summary>
        /// Maps 360 electrical degrees onto 512 counts, e.g. 90 degrees gives 128. Math.Round
        /// rounds halves to even.
        /// </summary>
        private int ConvertElectricalDegreeToCnt(double value)
        {
            var dAngelCounts = ((512.0*value)/360.0);
            var iAngelCounts = (int) Math.Round(dAngelCounts);
            return iAngelCounts;
        }

        #endregion
    }
}
