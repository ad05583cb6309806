/*
 * Configures a drive sine test and then reads back which sweep stage is active. Execute validates
 * the models and picks the current-reference register from the firmware version. It then maps the
 * sine command and the unit mode to a `SineTestType`, which `DefineSineTestType` turns into
 * register writes on a free socket. Finally, `GetSineSweepStage` reads SE[1], four socket
 * registers and three routing registers, and stores the resulting stage in
 * `SineTester.SineSweepStage`. `_currentRefCommandName` is shared state: Execute must set it
 * before the other two steps use it.
 */
using System;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.SineTester;
using SyreLio.Core.Base.Strings;
using DraleLix.Drive.EASComponents;

namespace SyreLio.Tools.Action.DriveCommands
{
    #region Sine Tester Configure Action

    /// <summary>
    /// Action without parameters. The caller must set both properties before calling Execute, which
    /// returns silently if either is null.
    /// </summary>
    public class SineTesterConfigureAction : IActionBase
    {
        #region Fields

        /// <summary>
        /// Holds "CA[70]" or "CA[26]", as chosen in Execute. Both the configuration writes and the
        /// stage read address this register.
        /// </summary>
        private string _currentRefCommandName;
        private static readonly ILog log = LogManager.GetLogger(typeof(SineTesterConfigureAction));

        #endregion

        #region Public Properties

        /// <summary>
        /// Supplies the requested SineCommand and receives the computed SineSweepStage.
        /// </summary>
        public ISineTesterModel SineTester { get; set; }

        public SingleAxisTargetModel TargetModel { get; set; }

        #endregion

        public void Execute()
        {
            log.Info("Sine Tester Configure");

            if (TargetModel == null)
            {
                return;
            }

            if (SineTester == null)
            {
                return;
            }

            // A known firmware version older than GantrySineSweepEnabled uses CA[70]. A null
            // version or any newer version uses CA[26].
            if ((TargetModel.FirmwareMainVersion != null) &&
                (TargetModel.FirmwareMainVersion < NotationConventions.GantrySineSweepEnabled))
            {
                _currentRefCommandName = "CA[70]";
            }
            else
            {
                _currentRefCommandName = "CA[26]";
            }

            // Only some pairs of command and unit mode configure anything. For example, Position
            // with VelocityLoop matches no inner case and writes nothing. QCurrent is configured
            // in every unit mode.
            switch (SineTester.SineCommand)
            {
                case SineCommands.Time:
                    // UnitMode.Reserved is the unit mode that gives the current-reference test
                    // under the Time command.
                    switch ((UnitMode) TargetModel.UnitMode)
                    {
                        case UnitMode.Reserved:
                            DefineSineTestType(SineTestType.CurrentRefSine);
                            break;
                        case UnitMode.VelocityLoop:
                            DefineSineTestType(SineTestType.VelocitySine);
                            break;
                        case UnitMode.PositionLoop:
                        case UnitMode.Profiled_Position:
                            DefineSineTestType(SineTestType.PositionFbkSine);
                            break;
                    }
                    break;

                case SineCommands.Velocity:
                    switch ((UnitMode)TargetModel.UnitMode)
                    {
                        case UnitMode.VelocityLoop:
                            DefineSineTestType(SineTestType.PositionRefSine);
                            break;

                        case UnitMode.Reserved:
                            DefineSineTestType(SineTestType.DualLoopVelocitySine);
                            break;
                    }
                    break;

                case SineCommands.Position:
                    switch ((UnitMode)TargetModel.UnitMode)
                    {
                        case UnitMode.Reserved:
                            DefineSineTestType(SineTestType.VelocityRefSine);
                            break;
                    }
                    break;

                case SineCommands.QCurrent:
                    DefineSineTestType(SineTestType.QCurrentSine);
                    break;
            }

            // Runs even when no test type was defined, so the stage always reflects what the drive
            // currently holds.
            GetSineSweepStage();
        }

        #region Public Methods

        /// <summary>
        /// Derives the active sweep stage. Any failed command, or any reply that is not an integer,
        /// sets the stage to Disabled and stops further reads. Requires a non-null SineTester. It
        /// also reads `_currentRefCommandName`, so Execute should have set that first.
        /// </summary>
        public void GetSineSweepStage()
        {
            // Sends SE[1] to the drive. Returns Disabled when the target or its firmware version
            // is unknown.
            SineCommands sineSweepUnits = SineSweepUnitsValueByDriveVersion();

            if (sineSweepUnits == SineCommands.Disabled)
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            string response;
            string errorCodeString;
            if (!TargetModel.SendCommandCheckErr("CA[41]", out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            // A reply that is not an integer counts as a failed read.
            int seCurrent;
            if (!Int32.TryParse(response, out seCurrent))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            // CA[41] to CA[44] are read in order and become `sensors[0]` to `sensors[3]`.
            if (!TargetModel.SendCommandCheckErr("CA[42]", out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            int seVelocity;
            if (!Int32.TryParse(response, out seVelocity))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            if (!TargetModel.SendCommandCheckErr("CA[43]", out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            int sePosition;
            if (!Int32.TryParse(response, out sePosition))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            if (!TargetModel.SendCommandCheckErr("CA[44]", out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            int seTime;
            if (!Int32.TryParse(response, out seTime))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            // CA[68], CA[69] and the current-reference register are the three routing registers
            // that `DefineSineTestType` fills with a socket number or zero.
            if (!TargetModel.SendCommandCheckErr("CA[68]", out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            int ca68;
            if (!Int32.TryParse(response, out ca68))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            if (!TargetModel.SendCommandCheckErr("CA[69]", out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            int ca69;
            if (!Int32.TryParse(response, out ca69))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            // This read uses the register chosen in Execute, so it checks CA[70] or CA[26]
            // depending on firmware.
            if (!TargetModel.SendCommandCheckErr(_currentRefCommandName, out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            int ca70;
            if (!Int32.TryParse(response, out ca70))
            {
                SineTester.SineSweepStage = SineCommands.Disabled;
                return;
            }

            // Index order matters: a routing value n in 1..4 selects `sensors[n - 1]`.
            int[] sensors = { seCurrent, seVelocity, sePosition, seTime };

            // Position modes can only report the current stage. VelocityLoop adds the velocity
            // stage, and Reserved also allows the position stage. Any other unit mode gives
            // Disabled.
            switch ((UnitMode)TargetModel.UnitMode)
            {
                case UnitMode.PositionLoop:
                case UnitMode.Profiled_Position:
                    SineTester.SineSweepStage = IsCurrentStage(sineSweepUnits, ca68, ca69, ca70, sensors);
                    break;
                case UnitMode.VelocityLoop:

                    switch (sineSweepUnits)
                    {
                        case SineCommands.Time:
                            SineTester.SineSweepStage = IsCurrentStage(sineSweepUnits, ca68, ca69, ca70, sensors);
                            break;
                        case SineCommands.Velocity:
                            SineTester.SineSweepStage = IsVelocityStage(sineSweepUnits, ca68, ca69, ca70, sensors);
                            break;
                        default:
                            SineTester.SineSweepStage = SineCommands.Disabled;
                            break;
                    }
                    break;
                case UnitMode.Reserved:
                    switch (sineSweepUnits)
                    {
                        case SineCommands.Time:
                            SineTester.SineSweepStage = IsCurrentStage(sineSweepUnits, ca68, ca69, ca70, sensors);
                            break;
                        case SineCommands.Velocity:
                            SineTester.SineSweepStage = IsVelocityStage(sineSweepUnits, ca68, ca69, ca70, sensors);
                            break;
                        case SineCommands.Position:
                            SineTester.SineSweepStage = IsPositionStage(sineSweepUnits, ca68, ca69, ca70, sensors);
                            break;
                        default:
                            SineTester.SineSweepStage = SineCommands.Disabled;
                            break;
                    }
                    break;
                default:
                    SineTester.SineSweepStage = SineCommands.Disabled;
                    break;
            }
        }

        /// <summary>
        /// Returns Position only when CA[69] and the current-reference register are 0, CA[68] is
        /// between 1 and 4, the units are Position, and the socket CA[68] points to holds the
        /// integer value of Disabled. Example: with CA[68]=2, `sensors[1]` (the reply to CA[42]) is
        /// compared.
        /// </summary>
        private static SineCommands IsPositionStage(SineCommands se1, int ca68, int ca69, int ca70, int[] sensors)
        {
            if ((ca69 != 0) || (ca70 != 0))
            {
                return SineCommands.Disabled;
            }
            // The range check keeps `ca68 - 1` within the four-element array.
            if ((ca68 < 1) || (ca68 > 4))
            {
                return SineCommands.Disabled;
            }
            if (se1 != SineCommands.Position)
            {
                return SineCommands.Disabled;
            }
            return sensors[ca68 - 1] == (int)SineCommands.Disabled ? SineCommands.Position : SineCommands.Disabled;
        }

        /// <summary>
        /// Same pattern as the position check, but with CA[69] as the routing register. It requires
        /// CA[68] and the current-reference register to be 0 and the units to be Velocity.
        /// </summary>
        private static SineCommands IsVelocityStage(SineCommands se1, int ca68, int ca69, int ca70, int[] sensors)
        {
            if ((ca68 != 0) || (ca70 != 0))
            {
                return SineCommands.Disabled;
            }
            if ((ca69 < 1) || (ca69 > 4))
            {
                return SineCommands.Disabled;
            }
            if (se1 != SineCommands.Velocity)
            {
                return SineCommands.Disabled;
            }
            return sensors[ca69 - 1] == (int)SineCommands.Disabled ? SineCommands.Velocity : SineCommands.Disabled;
        }

        /// <summary>
        /// Same pattern, with the current-reference register as the routing register. It requires
        /// CA[68] and CA[69] to be 0 and the units to be Time.
        /// </summary>
        private static SineCommands IsCurrentStage(SineCommands se1, int ca68, int ca69, int ca70, int[] sensors)
        {
            if ((ca68 != 0) || (ca69 != 0))
            {
                return SineCommands.Disabled;
            }
            if ((ca70 < 1) || (ca70 > 4))
            {
                return SineCommands.Disabled;
            }
            if (se1 != SineCommands.Time)
            {
                return SineCommands.Disabled;
            }
            return sensors[ca70 - 1] == (int)SineCommands.Disabled ? SineCommands.Time : SineCommands.Disabled;
        }

        /// <summary>
        /// Reads SE[1] and turns it into a `SineCommands` value. The query is sent before the
        /// firmware check, so a null firmware version still costs one round trip.
        /// </summary>
        public SineCommands SineSweepUnitsValueByDriveVersion()
        {
            if (TargetModel == null)
            {
                return SineCommands.Disabled;
            }

            string response;
            string errorCodeString;
            if (!TargetModel.SendCommandCheckErr("SE[1]", out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                // A failed query, like a missing target or firmware version, gives Disabled
                // instead of throwing.
                return SineCommands.Disabled;
            }

            Version firmwareVer = TargetModel.FirmwareMainVersion;

            if (firmwareVer == null)
            {
                return SineCommands.Disabled;
            }

            if (firmwareVer >= NotationConventions.SineSweepUnitsFirmwareVersion)
            {
                // On newer firmware the reply is the enum value itself. A reply parsed as 2.0 is
                // truncated to 2 and cast to `SineCommands` without a range check.
                return (SineCommands)(int)response.ParseFloat();
            }

            // Old drive
            switch ((int) response.ParseFloat())
            {
                case 2:
                    return SineCommands.Time;
                case 1:
                    return SineCommands.Velocity;
                case 0:
                    return SineCommands.Position;
                default:
                    return SineCommands.Disabled;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Writes one test configuration. It first finds a free socket and gives up with no writes
        /// if that socket is below 1. The test type decides which routing register receives the
        /// socket number, while the others are set to 0. CA[68] is written only for VelocityRefSine
        /// and is otherwise left as it was. A failed write aborts the rest, and writes already made
        /// stay on the drive.
        /// </summary>
        private void DefineSineTestType(SineTestType sineTestType)
        {
            TargetModel.FindFreeSocketNumber();

            if (TargetModel.FreeSocketNumber < 1)
            {
                return;
            }

            int seValue = 0;
            string response;
            string errorCodeString;

            switch (sineTestType)
            {
                case SineTestType.PositionFbkSine:
                    // The SE value is computed here but sent last, after all routing writes have
                    // succeeded.
                    seValue = SineSweepUnitsValueByDriveVersion(SineCommands.Time);

                    // Uses the private wrapper, which sends the command with the same timeout as
                    // the direct calls in the other cases.
                    if(!SendCommandCheckErr(_currentRefCommandName + "=" + TargetModel.FreeSocketNumber, out response))
                    {
                        return;
                    }
                    
                    if (!TargetModel.SendCommandCheckErr("CA[69]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[97]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    break;

                // Routes the socket through CA[69] and clears the current-reference register and
                // CA[97].
                case SineTestType.PositionRefSine:
                    seValue = SineSweepUnitsValueByDriveVersion(SineCommands.Velocity);

                    if (!TargetModel.SendCommandCheckErr(_currentRefCommandName + "=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[69]=" + TargetModel.FreeSocketNumber, out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[97]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    break;

                case SineTestType.VelocitySine:
                    seValue = SineSweepUnitsValueByDriveVersion(SineCommands.Time);

                    if (!TargetModel.SendCommandCheckErr(_currentRefCommandName + "=" + TargetModel.FreeSocketNumber, out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[69]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[97]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }
                    break;

                // The only case that writes CA[68]. This matches IsPositionStage, which looks for
                // the socket number in CA[68].
                case SineTestType.VelocityRefSine:
                    seValue = SineSweepUnitsValueByDriveVersion(SineCommands.Position);

                    if (!TargetModel.SendCommandCheckErr(_currentRefCommandName + "=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[69]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[68]=" + TargetModel.FreeSocketNumber, out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[97]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }
                    break;

                case SineTestType.CurrentRefSine:
                    seValue = SineSweepUnitsValueByDriveVersion(SineCommands.Time);

                    if (!TargetModel.SendCommandCheckErr(_currentRefCommandName + "=" + TargetModel.FreeSocketNumber, out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[69]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[97]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }
                    break;

                case SineTestType.DualLoopVelocitySine:
                    seValue = SineSweepUnitsValueByDriveVersion(SineCommands.Velocity);

                    if (!TargetModel.SendCommandCheckErr(_currentRefCommandName + "=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[69]=" + TargetModel.FreeSocketNumber, out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[97]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }
                    break;

                // Routes the socket through CA[97], which the stage read does not examine. The SE
                // value 3 is used as is, without the firmware translation the other cases get.
                case SineTestType.QCurrentSine:
                    seValue = 3;

                    if (!TargetModel.SendCommandCheckErr(_currentRefCommandName + "=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[69]=0", out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }

                    if (!TargetModel.SendCommandCheckErr("CA[97]=" + TargetModel.FreeSocketNumber, out response, out errorCodeString,
                        EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
                    {
                        return;
                    }
                    break;
            }

            // Builds the register name from the socket number. Socket 3 gives "CA[43]=8", one of
            // the registers that GetSineSweepStage reads back as `sensors[2]`.
            if (!TargetModel.SendCommandCheckErr(string.Format("CA[4{0}]=8", TargetModel.FreeSocketNumber), out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                return;
            }

            if (!TargetModel.SendCommandCheckErr("CA[14]=1", out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                return;
            }

            if (!TargetModel.SendCommandCheckErr("CA[15]=0", out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout))
            {
                return;
            }

            // The last step, so its result is not checked.
            TargetModel.SendCommandCheckErr(string.Format("SE[1]={0}", seValue), out response, out errorCodeString,
                EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout);
        }

        /// <summary>
        /// Sends a command with the configured drive timeout and discards the error code text.
        /// </summary>
        private bool SendCommandCheckErr(string command, out string response)
        {
            string errorCodeString;
            bool result = TargetModel.SendCommandCheckErr(command, out response, out errorCodeString,
                  EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout);

            return result;
        }

        /// <summary>
        /// Converts a `SineCommands` value into the number written to SE[1]. On newer firmware, or
        /// when the target or firmware version is unknown, it is the enum's own integer. On older
        /// firmware, Time is 2, Velocity is 1 and Position is 0. Any other value throws
        /// ArgumentOutOfRangeException. All callers in this class pass only those three values.
        /// </summary>
        private int SineSweepUnitsValueByDriveVersion(SineCommands unitsType)
        {
            if (TargetModel == null)
            {
                return (int)unitsType;
            }

            Version firmwareVer = TargetModel.FirmwareMainVersion;

            if (firmwareVer == null)
            {
                return (int)unitsType;
            }

            if (firmwareVer >= NotationConventions.SineSweepUnitsFirmwareVersion)
            {
                return (int)unitsType;
            }

            // Old drive
            switch (unitsType)
            {
                case SineCommands.Time:
                    return 2;
                case SineCommands.Velocity:
                    return 1;
                case SineCommands.Position:
                    return 0;
                default:
                    throw new System.ArgumentOutOfRangeException("unitsType");
            }
        } 
        #endregion
    }
    #endregion
}
