/*
 * Turns drive fault readings into user-facing error, details and resolution texts, each with a
 * code id. DriveMFErrorAnalyze dispatches on one fault-mask value. For the feedback fault it reads
 * EE[1] and the four socket type codes CA[41..44], asks AnalyzeFeedbackError to describe each
 * socket, and keeps one result, preferring analog sockets. AnalyzeFeedbackError first tests error
 * bits shared by several protocols through CheckGallerexErrorBits, then hands EE[1] to a per-type
 * bit-mask class. CreateErrorFromDriveErrorId builds a DeviceErrorMessage from a drive error id,
 * and for one drive family reads more parameters in AnalyzeDetails and AnalyzeResolution to build
 * resource keys; the class itself holds only a static logger.
 */
namespace SyreLio.Target.Model.ErrorHandling
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using SyreLio.ErrorProcessing;
    using SyreLio.Core.Base.Parameters;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Target.Model.ErrorHandling.SensorsErrorBitMask;
    using SyreLio.Core.Base.Utils;
    using Common.Logging;

    /// <summary>
    /// Every method here that queries the drive works through the target object passed in, so the
    /// same processor can serve any number of targets.
    /// </summary>
    public class GoldSimpliqErrorProcessor : DriveErrorProcessorBase
    {
        /// <summary>
        /// Shared by all instances; in the code shown it is written to only when
        /// CreateErrorFromDriveErrorId meets a target type it does not handle.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(GoldSimpliqErrorProcessor));

        #region DriveMFErrorAnalyze

        /// <summary>
        /// Fills the four text outputs for one fault value res and returns true, or returns false
        /// when a feedback-fault register read cannot be parsed. The ref outputs are overwritten
        /// only by the matching case, so a caller's previous values survive the default branch and
        /// the early false returns. encoderSocket is set only for the feedback fault, to the
        /// 1-based socket whose message was chosen. The EE[5] case can call this method again with
        /// the value read from the drive.
        /// </summary>
        public override bool DriveMFErrorAnalyze(ref string error, ref string details, ref string resolution, ref string codeId, ref uint encoderSocket, TargetModel target,
            uint res, out bool dialogResetButtonRequired)
        {
            // Set before the switch, so every path, including the early false returns, leaves a
            // defined value; only the feedback fault and the recursive call can change it.
            dialogResetButtonRequired = false;
            string replay = null;

            // The match is exact equality on the whole value. A value carrying several bits
            // therefore hits a case only when a case lists that exact combined value, and anything
            // else goes to default.
            switch (res)
            {
                case (uint)DriverErrorMask.MaskDriveMF1:
                    {
                        // Read EE[1]
                        target.SendCommand("EE[1]", out replay, 4000);

                        // A failed parse writes 0 into res, but the switch value has already been
                        // taken, so reusing res as the parse target does not change which case
                        // runs.
                        if (!uint.TryParse(replay, out res))
                        {
                            // Leaves error, details, resolution, codeId and encoderSocket exactly
                            // as the caller passed them.
                            return false;
                        }

                        // Copied out because res is reused as the parse target in the loop below
                        // and would otherwise lose the EE[1] value.
                        uint ee1Mask = res;

                        // Read Encoder Error Bit Mask CA[41..44] - MF=0x00000001
                        uint[] encoderErrorCodeBitMask = new uint[4];

                        // Parameters CA[41] to CA[44] map to array slots 0 to 3. The loop sends
                        // four separate commands, and the first reply that does not parse as an
                        // unsigned number aborts the whole analysis.
                        int socketId = 41;
                        int index = 0;

                        while (socketId <= 44)
                        {
                            target.SendCommand("CA[" + socketId + "]", out replay, 4000);

                            if (!uint.TryParse(replay, out res))
                            {
                                return false;
                            }

                            encoderErrorCodeBitMask[index] = res;
                            socketId++;
                            index++;
                        }

                        // Tuple fields are, in order: socket number (1 to 4), error text, isError
                        // flag, resolution text, and whether the dialog should offer a reset.
                        var errors = new List<Tuple<uint, string, bool, string, bool>>();

                        for (int iarr = 0; iarr < encoderErrorCodeBitMask.Length; iarr++)
                        {
                            string res1 = string.Empty;
                            bool isError;
                            bool resetRequired;
                            // Socket numbers are 1-based, so array slot 0, read from CA[41], is
                            // reported as socket 1.
                            string error1 = AnalyzeFeedbackError(encoderErrorCodeBitMask[iarr], iarr + 1, ee1Mask, target, out isError, out res1, out resetRequired);

                            // A null or empty result means the encoder type is inactive, unknown or
                            // has no bit set, so that socket is left out of the list.
                            if (!string.IsNullOrEmpty(error1))
                            {
                                errors.Add(new Tuple<uint, string, bool, string, bool>((uint)(iarr + 1), error1, isError, res1, resetRequired));
                            }
                        }

                        // No socket produced a message, so the generic feedback text is used, with
                        // the raw EE[1] value placed into its placeholder. For example, EE[1] =
                        // 1024 gives the argument "(EE[1] = 1024)". encoderSocket and the reset
                        // flag are left unchanged.
                        if (errors.Count == 0)
                        {
                            // Default message
                            error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_1E;
                            details = string.Format(SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_1D, "(EE[1] = " + ee1Mask + ")");
                            resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_1R;
                            codeId = "GOLD_MF_1E";
                        }
                        else if (errors.Count == 1)
                        {
                            error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_1E;
                            details = errors.First().Item2;
                            resolution = errors.First().Item4;
                            codeId = "GOLD_MF_1E";
                            dialogResetButtonRequired = errors.First().Item5;
                            encoderSocket = errors.First().Item1;
                        }
                        else if (errors.Count > 1)
                        {
                            // Several sockets reported against the same EE[1] value. The first one
                            // whose type code is analog wins, checked in socket order; if none is
                            // analog, the lowest-numbered reporting socket is used.
                            bool analogEncoderFound = false;

                            foreach (Tuple<uint, string, bool, string, bool> err in errors)
                            {
                                // Item1 is 1-based, so subtracting 1 gives back the array slot.
                                // For example, if sockets 1 and 3 report and CA[43] holds 16,
                                // socket 3 is analog and is chosen even though socket 1 comes
                                // first.
                                if (IsAnalogEncoder(encoderErrorCodeBitMask[err.Item1 - 1]))
                                {
                                    error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_1E;
                                    details = err.Item2;
                                    resolution = err.Item4;
                                    codeId = "GOLD_MF_1E";
                                    dialogResetButtonRequired = err.Item5;
                                    encoderSocket = err.Item1;
                                    analogEncoderFound = true;
                                    break;
                                }
                            }

                            // Reached only when no reporting socket is analog; the first entry is
                            // the lowest socket number, because the list was filled in socket
                            // order.
                            if (!analogEncoderFound)
                            {
                                error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_1E;
                                details = errors.First().Item2;
                                resolution = errors.First().Item4;
                                codeId = "GOLD_MF_1E";
                                dialogResetButtonRequired = errors.First().Item5;
                                encoderSocket = errors.First().Item1;
                            }                            
                        }

                        break;
                    }
                // From here on, most cases are fixed lookups: each copies its own error, details
                // and resolution resource strings and uses the error resource's name as codeId.
                // They leave encoderSocket and the reset flag untouched.
                case (uint)DriverErrorMask.MaskDriveMF2:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_2E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_2D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_2R;
                        codeId = "GOLD_MF_2E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF4:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_4E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_4D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_4R;
                        codeId = "GOLD_MF_4E";

                        // Only drives for which IsGoldDrive is true get the text substitution; for
                        // others the error text stays as read from resources.
                        if (target.IsGoldDrive())
                        {
                            var singleAxis = target as SingleAxisTargetModel;

                            if (singleAxis != null)
                            {
                                // A single-axis target with firmware at or above the threshold
                                // gets the literal "XP[7]" in the message swapped for "CA[111]".
                                // Below the threshold the text is kept as is. If the resource text
                                // does not contain "XP[7]", Replace returns it unchanged.
                                if (singleAxis.FirmwareMainVersion >= NotationConventions.Mf4NewErrorMessage)
                                {
                                    error = error.Replace("XP[7]", "CA[111]");
                                }
                            }
                            else
                            {
                                // A target that is not single-axis cannot report one firmware
                                // version here, so "XP[7]" is replaced with a resource text
                                // covering both parameter names.
                                error = error.Replace("XP[7]", 
                                    SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_4E_XP7_OR_CA111);
                            }                         
                        }

                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF8:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_8E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_8D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_8R;
                        codeId = "GOLD_MF_8E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF16:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_16E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_16D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_16R;
                        codeId = "GOLD_MF_16E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF32:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_32E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_32D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_32R;
                        codeId = "GOLD_MF_32E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF64:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_64E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_64D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_64R;
                        codeId = "GOLD_MF_64E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF128:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_128E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_128D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_128R;
                        codeId = "GOLD_MF_128E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF256:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_256E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_256D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_256R;
                        codeId = "GOLD_MF_256E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF512:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_512E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_512D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_512R;
                        codeId = "GOLD_MF_512E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF1024:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_1024E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_1024D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_1024R;
                        codeId = "GOLD_MF_1024E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF2048:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_2048E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_2048D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_2048R;
                        codeId = "GOLD_MF_2048E";
                        break;
                    }
                case ((uint)DriverErrorMask.MaskDriveMF12288):
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_12288E;
                        // The details text has a placeholder that is filled with the value
                        // returned for WI[38]; the MF20480 case does the same with WI[36].
                        details = string.Format(SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_12288D, getParameterValue(target, "WI[38]"));
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_12288R;
                        codeId = "GOLD_MF_12288E";
                        break;
                    }
                case ((uint)DriverErrorMask.MaskDriveMF20480):
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_20480E;
                        details = string.Format(SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_20480D, getParameterValue(target, "WI[36]"));
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_20480R;
                        codeId = "GOLD_MF_20480E";
                        break;
                    }
                case ((uint)DriverErrorMask.MaskDriveMF28672):
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_28672E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_28672D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_28672R;
                        codeId = "GOLD_MF_28672E";
                        break;
                    }
                case ((uint)DriverErrorMask.MaskDriveMF45056):
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_45056E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_45056D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_45056R;
                        codeId = "GOLD_MF_45056E";
                        break;
                    }
                case ((uint)DriverErrorMask.MaskDriveMF53248):
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_53248E;
                        // Two placeholders, filled in order with the values returned for TI[1] and
                        // TI[2].
                        details = string.Format(SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_53248D,
                            getParameterValue(target, "TI[1]"), getParameterValue(target, "TI[2]"));
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_53248R;
                        codeId = "GOLD_MF_53248E";
                        break;
                    }
                case ((uint)DriverErrorMask.MaskDriveMF61440):
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_61440E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_61440D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_61440R;
                        codeId = "GOLD_MF_61440E";
                        break;
                    }
                // Matched against the numeric literal itself rather than a DriverErrorMask member,
                // so changing the enum does not affect this case.
                case 131072:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_131072E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_131072D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_131072R;
                        codeId = "GOLD_MF_131072E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF2097152:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_2097152E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_2097152D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_2097152R;
                        codeId = "GOLD_MF_2097152E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF4194304:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_4194304E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_4194304D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_4194304R;
                        codeId = "GOLD_MF_4194304E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF8388608:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_8388608E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_8388608D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_8388608R;
                        codeId = "GOLD_MF_8388608E";
                        break;
                    }
                case (uint)DriverErrorMask.MaskDriveMF16777216:
                    {
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_16777216E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_16777216D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_16777216R;
                        codeId = "GOLD_MF_16777216E";
                        break;
                    }
                // EE[5] carries a second fault value. 0 means the drive's EC error code is
                // consulted instead. A nonzero value other than this case's own mask is analysed
                // as if it had been the original fault.
                case (uint)DriverErrorMask.MaskDriveMF536870912:
                    {
                        // Read EE[5] to get EC value
                        target.SendCommand("EE[5]", out replay, 1000);

                        // If EE[5] does not parse, no sub-analysis runs and the fixed texts at the
                        // end of this case are used.
                        if (uint.TryParse(replay, out res))
                        {
                            if (res == 0)
                            {
                                // Read EC
                                target.SendCommand("EC", out replay, 1000);

                                // If EC is not 0,  then uint.TryParse works
                                if ((replay != "0") && uint.TryParse(replay, out res))
                                {
                                    // A reply that GetErrorText returns unchanged is treated as
                                    // having no text of its own, and the fixed texts below are
                                    // used. When the text differs, it becomes the details and the
                                    // numeric EC code becomes codeId.
                                    string replay1 = target.GetErrorText(replay);

                                    if (!replay.Equals(replay1))
                                    {
                                        error = SyreLio.Target.Model.Properties.Resources.CannotStartMotor;
                                        details = replay1;
                                        // The resolution template gets the literal "EC" as its
                                        // argument.
                                        resolution = string.Format(SyreLio.Target.Model.Properties.Resources.CannotStartMotorResolution, "EC");
                                        codeId = res.ToString();
                                        // This break leaves the whole switch, so the fixed texts
                                        // below do not overwrite the EC-based ones.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // replay is not 0
                                if (res != (uint)DriverErrorMask.MaskDriveMF536870912)
                                {
                                    // call recursively the function for other bits of EE[5]
                                    return this.DriveMFErrorAnalyze(ref error, ref details, ref resolution, ref codeId, ref encoderSocket, target, res, out dialogResetButtonRequired);
                                }

                                // else continue with the default cases
                            }
                        }

                        // Reached when EE[5] fails to parse, when EC is "0" or not numeric, when
                        // EC has no distinct text, or when EE[5] equals this mask.
                        error = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_536870912E;
                        details = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_536870912D;
                        resolution = SyreLio.Target.Model.Properties.DriveMotion.GOLD_MF_536870912R;
                        codeId = "GOLD_MF_536870912E";
                        break;
                    }
                // An unrecognised value changes no output, yet the method still returns true.
                default:
                    break;
            }

            return true;
        }

        #region Private

        /// <summary>
        /// Describes one socket. encoderId is the type code read from CA[41..44], and ee1 is the
        /// shared EE[1] bit field. It returns null when the type is inactive or unknown; a caller
        /// then drops the socket. Otherwise it returns the error text and sets resolution and the
        /// reset flag.
        /// </summary>
        private string AnalyzeFeedbackError(uint encoderId, int encoderSocketNum, uint ee1, TargetModel target, out bool isError, 
            out string resolution, out bool dialogResetButtonRequired)
        {
            resolution = string.Empty;
            // isError starts true, so the early returns from the shared-bit check report a real
            // error. Only the bit-mask classes' GetError can set it otherwise.
            isError = true;
            dialogResetButtonRequired = false;

            switch (encoderId)
            {
                // Codes with no analysis here return null straight away, so a socket of such a
                // type never reaches the result list, whatever EE[1] holds.
                case 0:
                    // None
                    return null;
                case 1:
                    //  ENC1 - Not Active
                    return null;
                case 2:
                    // ENC2 - Not Active
                    return null;
                case 3:
                    {
                        // MF0x00000008 - Analog Encoder
                        var errorDescription = new AnalogErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 4:
                    {
                        // MF0x00000010 - sine encoder - not active in Gallerex
                        return null;
                    }
                case 5:
                    {
                        // MF0x00000020 - BISS Encoder
                        string error = CheckGallerexErrorBits(ee1, true, false, true, false, out resolution);
                        if (error != null)
                        {
                            return error;
                        }

                        var errorDescription = new BissErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 6:
                    {
                        // MF0x00000040 - Lorvolin Absolute
                        string error = CheckGallerexErrorBits(ee1, true, true, true, false, out resolution);
                        if (error != null)
                        {
                            return error;
                        }

                        // Lorvolin absolute always offers a reset, even if only a shared bit was
                        // set. That check has already returned, though, so the reset applies only
                        // to protocol-specific faults.
                        dialogResetButtonRequired = true;
                        var isSingleTurn = this.IsSingleTurn(target);
                        // If CA[62] cannot be read as a number, IsSingleTurn gives null and the
                        // mask is built as single-turn.
                        var lorvolinAbsoluteErrorBitMask = new LorvolinErrorBitMask(ee1, encoderSocketNum, isSingleTurn ?? true);
                        resolution = lorvolinAbsoluteErrorBitMask.GetResolution();
                        return lorvolinAbsoluteErrorBitMask.GetError(out isError);
                    }
                case 7:
                    {
                        // MF0x00000080 - Mitutoyo
                        string error = CheckGallerexErrorBits(ee1, true, false, true, false, out resolution);
                        if (error != null)
                        {
                            return error;
                        }

                        var errorDescription = new MitutoyoErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 8:
                    // MF0x00000100 - CAN Absolute - not active in Gallerex
                    return null;
                case 9:
                    {
                        // MF0x00000200 - EnDat Absolute
                        string error = CheckGallerexErrorBits(ee1, true, false, true, false, out resolution);
                        if (error != null)
                        {
                            return error;
                        }

                        var errorDescription = new EnDatErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 10:
                    {
                        // MF0x00000400 - Tamagawa
                        string error = CheckGallerexErrorBits(ee1, true, true, true, false, out resolution);
                        if (error != null)
                        {
                            return error;
                        }

                        // The reset is offered when any bit other than 0x20 is set. For example,
                        // ee1 = 0x20 gives no reset, while 0x21 does.
                        if ((ee1 & ~0x20u) != 0)
                        {
                            dialogResetButtonRequired = true;
                        }

                        var isSingleTurn = this.IsSingleTurn(target);

                        // As for the absolute type above, an unreadable CA[62] falls back to
                        // single-turn.
                        var tamagawaErrorBitMask = new TamagawaErrorBitMask(ee1, encoderSocketNum, isSingleTurn ?? true);
                        resolution = tamagawaErrorBitMask.GetResolution();
                        return tamagawaErrorBitMask.GetError(out isError);
                    }
                case 11:
                    {
                        // MF0x00000800 - Resolver  - not active in Gallerex
                        return null;
                    }
                case 12:
                    // MF0x00001000 - Linear Feedback (Waveform Square) - not active in Gallerex
                    return null;
                case 13:
                    {
                        // MF0x00002000 - Incremental Encoder - not active in Gallerex 
                        return null;
                    }
                case 14:
                    // MF0x00004000 - CUSTOM (Unknown Protocol) - not active in Gallerex 
                    return null;
                case 15:
                    // MF0x00008000 - GPIO - not active in Gallerex 
                    return null;
                case 16:
                    {
                        // MF0x00010000 - Gurley - Analog
                        var errorDescription = new AnalogErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 17:
                    {
                        var errorDescription = new GurleyErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                // Code 33 is routed to the same analysis as code 18, per the inline note.
                case 18:
                case 33: // SSI2 in old firmware
                    {
                        // MF0x00040000 - SSI - not care about CRC bit
                        string error = CheckGallerexErrorBits(ee1, false, false, true, false, out resolution);
                        if (error != null)
                        {
                            return error;
                        }

                        var errorDescription = new SSIErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 19:
                    {
                        // MF0x00080000 - Yaskawa
                        string error = CheckGallerexErrorBits(ee1, true, false, true, false, out resolution);
                        if (error != null)
                        {
                            return error;
                        }

                        // 192 is 0xC0, that is bits 6 and 7. For example, ee1 = 0x40 sets the
                        // reset flag, while ee1 = 0x30 does not.
                        if ((ee1 & 192) != 0)
                        {
                            dialogResetButtonRequired = true;
                        }

                        var errorDescription = new YaskawaErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 20:
                    {
                        // MF0x00100000 - Half Duplex SD - not active in Gallerex
                        return null;
                    }
                case 21:
                    {
                        // MF0x00200000 - Analog Reference
                        string error = CheckGallerexErrorBits(ee1, false, false, false, true, out resolution);
                        return error;
                    }
                case 22:
                    {
                        // MF0x00400000 - Analog Halls
                        var errorDescription = new AnalogErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 23:
                    {
                        // MF0x00800000 - Solnera
                        string error = CheckGallerexErrorBits(ee1, true, false, true, false, out resolution);
                        if (error != null)
                        {
                            return error;
                        }

                        var errorDescription = new SolneraErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 24:
                    {
                        // MF0x01000000 - General BISS
                        string error = CheckGallerexErrorBits(ee1, true, false, true, false, out resolution);

                        if (error != null)
                        {
                            return error;
                        }

                        var errorDescription = new GeneralBissErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 25:
                    {
                        // MF0x02000000 - Sanyo
                        string error = CheckGallerexErrorBits(ee1, true, false, true, false, out resolution);
                        if (error != null)
                        {
                            return error;
                        }

                        // Bits 0 and 1. For example, ee1 = 2 sets the reset flag, while ee1 = 4
                        // does not.
                        if ((ee1 & 3) != 0)
                        {
                            dialogResetButtonRequired = true;
                        }

                        var errorDescription = new SanyoErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }

                case 26:
                    {
                        // MF0x04000000 - AC Motion Control - not active in Gallerex
                        return null;
                    }
                case 27:
                    {
                        // MF0x08000000 - CiA402 - not active in Gallerex
                        return null;
                    }

                case 28:
                    {
                        // MF0x20000000 - Internal Analog
                        var errorDescription = new AnalogErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 29:
                    {
                        // MF0x10000000 - Vmax - not active in Gallerex
                        return null;
                    }
                case 30:
                    {
                        // MF0x40000000 - EnDat 2.2
                        string error = CheckGallerexErrorBits(ee1, true, false, true, false, out resolution);
                        if (error != null)
                        {
                            return error;
                        }

                        // The reset is offered for every fault that gets past the shared-bit
                        // check, whichever protocol bits are set.
                        dialogResetButtonRequired = true;

                        var errorDescription = new EnDat22ErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }
                case 31:
                    {
                        // MF0x80000000 - Lorvolin Incremental
                        string error = CheckGallerexErrorBits(ee1, true, true, true, false, out resolution);

                        if (error != null)
                        {
                            return error;
                        }

                        // As with the type above, any fault that gets past the shared-bit check
                        // offers a reset.
                        dialogResetButtonRequired = true;

                        var isSingleTurn = this.IsSingleTurn(target);
                        
                        var errorDescription = new LorvolinIncrementalErrorBitMask(ee1, encoderSocketNum);
                        resolution = errorDescription.GetResolution();
                        return errorDescription.GetError(out isError);
                    }

                // Type codes beyond those listed are treated like inactive ones and produce no
                // entry.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Picks out the type codes that AnalyzeFeedbackError handles with AnalogErrorBitMask.
        /// DriveMFErrorAnalyze uses it to prefer an analog socket when several report. A new analog
        /// code added there needs adding here too, or it will lose that preference.
        /// </summary>
        private bool IsAnalogEncoder(uint encoderId)
        {
            switch (encoderId)
            {
                case 3:
                    // MF0x00000008 - Analog Encoder
                    return true;
                case 16:
                    // MF0x00010000 - Gurley - Analog
                    return true;
                case 22:
                    // MF0x00400000 - Analog Halls
                    return true;                
                case 28:
                    // MF0x20000000 - Internal Analog
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reads CA[62]: 0 means single-turn (true), any other number means false, and a reply that
        /// does not parse gives null. Each call sends a fresh command, so every socket analysed
        /// sees the current value.
        /// </summary>
        private bool? IsSingleTurn(TargetModel target)
        {
            string replay;
            // Check if singleTurn or multiTurn - ignore result
            target.SendCommand("CA[62]", out replay, 4000);

            uint res;
            if (!uint.TryParse(replay, out res))
            {
                return null;
            }

            return res == 0;
        }

        /// <summary>
        /// Tests up to four shared EE[1] bits in the fixed order 8, 9, 10, 11, and only those
        /// enabled by the flags. It returns the first match's text and sets its resolution. For
        /// example, ee1 = 0x500 with bits 8 and 10 enabled gives the bit-8 message. With no match
        /// it returns null and resolution stays empty.
        /// </summary>
        private string CheckGallerexErrorBits(uint ee1, bool checkBit8, bool checkBit9, bool checkBit10, bool checkBit11, out string resolution)
        {
            resolution = string.Empty;
            BitHelper32 bitHelper = new BitHelper32(ee1);
            
            if (checkBit8 && bitHelper.IsBitSet(8)) // 0x100
            {
                resolution = Properties.GoldFeedbackErrors.GoldFeedbackCRC_Resolution;
                return Properties.GoldFeedbackErrors.GoldFeedbackCRC;
            }

            if (checkBit9 && bitHelper.IsBitSet(9))  // 0x200
            {
                resolution = Properties.GoldFeedbackErrors.GoldFeedbackIDNotFit_Resolution;
                return Properties.GoldFeedbackErrors.GoldFeedbackIDNotFit;
            }
            
            if (checkBit10 && bitHelper.IsBitSet(10)) // 0x400
            {
                resolution = Properties.GoldFeedbackErrors.GoldFeedbackNoDataArrived_Resolution;
                return Properties.GoldFeedbackErrors.GoldFeedbackNoDataArrived;
            }

            if (checkBit11 && bitHelper.IsBitSet(11)) // 0x800
            {
                resolution = Properties.GoldFeedbackErrors.GoldFeedbackCRCGantry_Resolution;
                return Properties.GoldFeedbackErrors.GoldFeedbackCRCGantry;
            }

            return null;
        }

        #endregion

        #endregion

        #region CreateErrorFromDriveErrorId

        /// <summary>
        /// Always produces a message with IsError true. Host variants are folded into their base
        /// drive type first. A reply that cannot be parsed, or an unsupported target type, yields a
        /// generic message whose CodeID is "Default". deviceErrorMessage is first set to null, so
        /// it has a value even if an exception escapes before the end.
        /// </summary>
        public override void CreateErrorFromDriveErrorId(string errorId, string cmd, out DeviceErrorMessage deviceErrorMessage, SingleAxisTargetModel trg)
        {
            var parsingSkipped = false;
            deviceErrorMessage = null;
            TargetType driveType;

            // Host variants share their base type's handling, so only the two base types need
            // checking below.
            if (trg.TargetType == TargetType.DriveNG || trg.TargetType == TargetType.DriveNGGMASHost)
            {
                driveType = TargetType.DriveNG;
            }
            else if (trg.TargetType == TargetType.DriveSimpleIQ || trg.TargetType == TargetType.DriveSimpleIQGMASHost)
            {
                driveType = TargetType.DriveSimpleIQ;
            }
            else
            {
                // driveType is still given a value so the variable is definitely assigned;
                // parsingSkipped ensures it is never used to look up texts.
                log.Warn("CreateErrorFromDriveErrorString failed, wrong type");
                driveType = TargetType.DriveNG;
                parsingSkipped = true;
            }

            int error = 0;
            if (!parsingSkipped)
            {
                // Parsing is tried only for supported types. A false result sends the message down
                // the generic path, and error keeps whatever value ParseDriveReply left in it.
                parsingSkipped = !ParseDriveReply(errorId, cmd, out error);
            }

            DeviceErrorMessage driveError = new DeviceErrorMessage() { IsError = true };

            if (parsingSkipped)
            {
                driveError.CodeID = "Default";
                driveError.ErrorMessage = Properties.DriveErrorsList.DriveError;
                // The command text goes into the details placeholder, since no error code is
                // available to describe.
                driveError.Details = string.Format(Properties.DriveErrorsList.DriveNoErrorCodeDetails, cmd);
                driveError.Resolution = Properties.DriveErrorsList.DriveResolution;
            }
            else
            {
                var rm = Properties.DriveErrorsList.ResourceManager;

                // The raw error id string is kept as CodeID, while the parsed number chooses the
                // detail and resolution texts.
                driveError.CodeID = errorId;
                driveError.ErrorMessage = Properties.DriveErrorsList.DriveError;
                if (driveType == TargetType.DriveNG)
                {
                    // Only this family uses the parameter-based analysis. AnalyzeDetails runs
                    // before AnalyzeResolution, so the drive receives the detail queries first;
                    // for error 27 EE[6] is read once by each.
                    driveError.Details = AnalyzeDetails(error, rm, trg, driveType, cmd, errorId);
                    driveError.Resolution = AnalyzeResolution(error, rm, trg, driveType);
                    driveError.DeviceFamilyType = DeviceFamilyType.Gold;
                }
                else
                {
                    // The other family gets the generic template filled with SetLastError's return
                    // value, and the generic resolution.
                    driveError.Details = string.Format(Properties.DriveErrorsList.DriveDetails, trg.SetLastError(cmd, errorId));
                    driveError.Resolution = Properties.DriveErrorsList.DriveResolution;
                    driveError.DeviceFamilyType = DeviceFamilyType.SimplIQ3;
                }
            }

            deviceErrorMessage = driveError;
        }

        /// <summary>
        /// Builds the details text. Errors 27 and 107 read a further EE parameter and build a
        /// resource key from the family prefix, the error number, "D" and that parameter's value;
        /// all other errors use the generic template. Any exception, such as a reply that int.Parse
        /// rejects, falls back to the generic template.
        /// </summary>
        private string AnalyzeDetails(int error, System.Resources.ResourceManager rm, SingleAxisTargetModel target, TargetType targetType, string command, string errorId)
        {
            string detailsSuffix = "D";
            string driveTypeStr;

            // The one call here passes DriveNG, so the first prefix is the one used in practice.
            if (targetType == TargetType.DriveNG)
            {
                driveTypeStr = "Gold";
            }
            else
            {
                driveTypeStr = "SimplIQ";
            }

            try
            {
                switch (error)
                {
                    case 27: // EE[6]
                        {
                            string getEE6;
                            target.SendCommand("EE[6]", out getEE6, 500);
                            int errorModePart1 = int.Parse(getEE6);
                            // For example, error 27 with EE[6] replying "4" looks up the key
                            // prefix + "27D_EE6_4". ResourceManager.GetString returns null for a
                            // key that does not exist, and that is caught just below.
                            string message1 = rm.GetString(driveTypeStr + error + detailsSuffix + "_EE6_" + errorModePart1);

                            if (message1 == null)
                            {
                                // When no specific text exists for that EE[6] value, the general
                                // template is used with the value as its argument.
                                return string.Format(rm.GetString("Gold27D_General"), errorModePart1);
                            }
                            else
                            {
                                return message1;
                            }
                        }
                    case 107:
                        {
                            // Firmware older than the EE[7] threshold is not queried and gets the
                            // generic details instead.
                            if (target.FirmwareMainVersion < NotationConventions.DriveFirstVersionSupportEE7)
                            {
                                return string.Format(SyreLio.Target.Model.Properties.DriveErrorsList.DriveDetails, target.SetLastError(command, errorId));
                            }

                            string getEE7;
                            target.SendCommand("EE[7]", out getEE7, 500);
                            int errorModePart2 = int.Parse(getEE7);
                            // The key is built the same way as for error 27, but from EE[7]; the
                            // text found under it is returned directly.
                            return rm.GetString(driveTypeStr + error + detailsSuffix + "_EE7_" + errorModePart2);
                        }
                    default:
                        {
                            return string.Format(SyreLio.Target.Model.Properties.DriveErrorsList.DriveDetails, target.SetLastError(command, errorId));
                        }
                }
            }
            catch (Exception)
            {
                // Any failure in the queries, parsing or formatting above ends up here, so the
                // caller always receives a details string.
                return string.Format(SyreLio.Target.Model.Properties.DriveErrorsList.DriveDetails, target.SetLastError(command, errorId));
            }
        }

        /// <summary>
        /// Builds the resolution text. Several errors read configuration parameters to choose a
        /// more specific resource key, all beginning with the family prefix, the error number and
        /// "R". Unlisted errors get the generic resolution. Any exception returns DriveMotion.None
        /// rather than the generic text.
        /// </summary>
        private string AnalyzeResolution(int error, System.Resources.ResourceManager rm, SingleAxisTargetModel target, TargetType targetType)
        {
            string readResolutionSuffix = "R";
            string driveTypeStr;

            if (targetType == TargetType.DriveNG)
            {
                driveTypeStr = "Gold";
            }
            else
            {
                driveTypeStr = "SimplIQ";
            }

            try
            {
                switch (error)
                {
                    // Mirrors the error-27 branch of AnalyzeDetails. When no key exists for the
                    // EE[6] value, the generic resolution is used instead of a general template.
                    case 27: // EE[6]
                        {
                            string getEE6;
                            target.SendCommand("EE[6]", out getEE6, 500);
                            int errorModePart1 = int.Parse(getEE6);
                            string message1 = rm.GetString(driveTypeStr + error + readResolutionSuffix + "_EE6_" + errorModePart1);

                            if (message1 == null)
                            {
                                return SyreLio.Target.Model.Properties.DriveErrorsList.DriveResolution;
                            }
                            else
                            {
                                return message1;
                            }
                        }
                    // Checks run in order, and the first that applies wins: CA[18] equal to "0"
                    // picks the "_CA18" text, then CA[19] equal to "0" picks "_CA19". Otherwise
                    // the "_Comm" template is filled with the CA[47] reply. The comparisons are on
                    // exact reply strings.
                    case 33:
                        {
                            string getCA;

                            // Parameterize AB commutation - number of encoders equal to zero
                            target.SendCommand("CA[18]", out getCA, 500);
                            if (getCA == "0")
                            {
                                return rm.GetString(driveTypeStr + error + readResolutionSuffix + "_CA18");
                            }
                            
                            // Parameterize Sinusoidal commutation - PhaseSens = 0
                            target.SendCommand("CA[19]", out getCA, 500);
                            if (getCA == "0")
                            {
                                return rm.GetString(driveTypeStr + error + readResolutionSuffix + "_CA19");
                            }
                            
                            target.SendCommand("CA[47]", out getCA, 500);
                            return string.Format(rm.GetString(driveTypeStr + error + readResolutionSuffix + "_Comm"), getCA);
                        }
                    case 36:
                        {
                            string getCA;
                            target.SendCommand("CA[47]", out getCA, 500);
                            // The key has no extra suffix, and its template gets the CA[47] reply.
                            return string.Format(rm.GetString(driveTypeStr + error + readResolutionSuffix), getCA);
                        }
                    // Compares the replies for CA[4], CA[5] and CA[6] to find the one that
                    // differs. For example, "2","2","5" picks "_CA45", "2","5","2" picks "_CA46",
                    // "5","2","2" picks "_CA56", and three equal values pick "_CA456". When all
                    // three differ, "_CA56" is used.
                    case 37:
                        {
                            string getCA;
                            string motionFeedback1;
                            string motionFeedback2;
                            string motionFeedback3;

                            target.SendCommand("CA[4]", out getCA, 500);
                            motionFeedback1 = getCA;
                            target.SendCommand("CA[5]", out getCA, 500);
                            motionFeedback2 = getCA;
                            target.SendCommand("CA[6]", out getCA, 500);
                            motionFeedback3 = getCA;
                            
                            // All the same
                            if (motionFeedback1 == motionFeedback2)
                            {
                                if (motionFeedback1 == motionFeedback3)
                                {
                                    return rm.GetString(driveTypeStr + error + readResolutionSuffix + "_CA456");
                                }

                                // Mistake in CA[6]
                                return rm.GetString(driveTypeStr + error + readResolutionSuffix + "_CA45");
                            }

                            // mistake in CA[5]
                            if (motionFeedback1 == motionFeedback3)
                            {
                                return rm.GetString(driveTypeStr + error + readResolutionSuffix + "_CA46");
                            }

                            // Mistake in CA[4]
                            return rm.GetString(driveTypeStr + error + readResolutionSuffix + "_CA56");
                        }
                    case 51:
                        {
                            string getIL;
                            
                            // Scans IL[0] through IL[16], 17 reads in all, and stops at the first
                            // input set to inhibit or abort. For example, IL[3] replying "22"
                            // formats the text with 3 and "abort". If none match, the unformatted
                            // text is returned.
                            for (int i = 0; i <= 16; i++)
                            {
                                target.SendCommand("IL[" + i + "]", out getIL, 500);

                                // IL[i] = 0 or 1 is inhibit
                                if (getIL == "0" || getIL == "1")
                                {
                                    return string.Format(rm.GetString(driveTypeStr + error + readResolutionSuffix), i, "inhibit");
                                }

                                // IL[i] = 22 or 23 is abort
                                if (getIL == "22" || getIL == "23")
                                {
                                    return string.Format(rm.GetString(driveTypeStr + error + readResolutionSuffix), i, "abort");
                                }
                            }

                            return rm.GetString(driveTypeStr + error + readResolutionSuffix);
                        }
                    // These errors have one fixed resolution key each and need no drive reads.
                    case 87:
                    case 168:
                    case 182:
                    case 188:
                        {
                            return rm.GetString(driveTypeStr + error + readResolutionSuffix);
                        }
                    default:
                        return SyreLio.Target.Model.Properties.DriveErrorsList.DriveResolution;
                }
            }
            catch (Exception)
            {
                // Catches failures such as a missing resource key passed to string.Format, and
                // returns DriveMotion.None rather than the generic resolution used in the default
                // branch.
                return SyreLio.Target.Model.Properties.DriveMotion.None;
            }
        }

        #endregion
    }
}
