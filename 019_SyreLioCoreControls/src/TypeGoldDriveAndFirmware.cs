/*
 * Identifies a drive's family from its replies to text commands, works out which family a firmware
 * image targets from its version string and file name, and reads PAL version text from a
 * single-axis target. The three methods are static and share no state. Each returns an empty
 * string or TypeGoldDrive.Undefined when it cannot decide.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;

namespace SyreLio.Core.Controls
{
    public class TypeGoldDriveAndFirmware
    {
        /// <summary>
        /// Gets the type ng drive.
        /// </summary>
        /// <param name="typeNG">The type ng.</param>
        public static string GetTypeNgDrive(ICommunication communication, out TypeGoldDrive typeNG)
        {
            // typeNG starts as Undefined, so an early return still leaves it in a known state.
            typeNG = TypeGoldDrive.Undefined;
            string numtype;
            string err;
            string cut = string.Empty;

            if (communication == null)
            {
                return cut;
            }

            communication.SendCommandCheckErr("AA[1]", out numtype, out err);
            // The AA[1] reply chooses the query path: any value other than 10 goes to AA[5], and
            // 10 goes to WS[8].
            var type = StringHelper.HexToDecimal(numtype);

            if (type != 10u)
            {
                communication.SendCommandCheckErrNoHEXConversion("AA[5]", out numtype, out err);

                // Only an empty error string counts as success. On any error the method returns an
                // empty string and typeNG stays Undefined.
                if (err.Equals(string.Empty))
                {
                    // A reply containing "G" anywhere marks GoldOld, and any other reply marks
                    // SilverOld.
                    var isG = numtype.Contains("G");
                    typeNG = isG ? TypeGoldDrive.GoldOld : TypeGoldDrive.SilverOld;
                }
                else
                {
                    return cut;
                }
            }
            else
            {
                communication.SendCommandCheckErr("WS[8]", out numtype, out err);

                if (err.Equals(string.Empty))
                {
                    // Any reply other than "0" to "3" leaves typeNG as Undefined.
                    switch (numtype)
                    {
                        case "0":
                            typeNG = TypeGoldDrive.Score;
                            break;
                        case "1":
                            typeNG = TypeGoldDrive.GconA;
                            break;
                        case "2":
                            typeNG = TypeGoldDrive.GconC;
                            break;
                        case "3":
                            typeNG = TypeGoldDrive.GconE;
                            break;
                    }
                }
                else
                {
                    // When WS[8] fails, AA[5] is asked instead, and here a "G" reply maps to GCon
                    // rather than GoldOld.
                    communication.SendCommandCheckErrNoHEXConversion("AA[5]", out numtype, out err);

                    if (err.Equals(string.Empty))
                    {
                        var isG = numtype.Contains("G");
                        typeNG = isG ? TypeGoldDrive.GCon : TypeGoldDrive.SilverOld;
                    }
                    else
                    {
                        return cut;
                    }
                }
            }
            // Only these six kinds get a display name. GoldOld, SilverOld, GCon and Undefined fall
            // through, so the method returns an empty string even though typeNG is set.
            switch (typeNG)
            {
                case TypeGoldDrive.Score:
                    cut = "Score";
                    break;
                case TypeGoldDrive.GconC:
                    cut = "Gcon C";
                    break;
                case TypeGoldDrive.GconAOld:
                    cut = "Gcon A old";
                    break;
                case TypeGoldDrive.GconA:
                    cut = "Gcon A";
                    break;
                case TypeGoldDrive.GconAorC:
                    cut = "Gcon A or C";
                    break;
                case TypeGoldDrive.GconE:
                    cut = "Gcon E";
                    break;
            }
            return cut;
        }
        /// <summary>
        /// Gets the type of the firmware.
        /// </summary>
        /// <param name="absReaderDrive">The abs reader drive.</param>
        /// <param name="fileName">Name of the file.</param>
        public static TypeGoldDrive GetFirmwareType(AbsReader absReaderDrive, string fileName)
        {
            // An empty version returns Undefined.
            TypeGoldDrive typPal = TypeGoldDrive.Undefined;

            var version = absReaderDrive.Version;
            if (version.Equals(string.Empty))
            {
                return typPal;
            }

            // Any version that does not end in 'G' is treated as Score.
            if (version[version.Length - 1] != 'G')
            {
                typPal = TypeGoldDrive.Score;
            }
            else
            {
                // For a version ending in 'G', a version ending "CG" gives GconC, and so does a
                // file name ending "CG". Otherwise, PAL entries in both sections give GconAandC,
                // and anything else gives GconAOld. For example, version "x.AG" with file
                // "fw.abs", where section C has NumberPal 2 and section A has 0, gives GconAOld.
                var lastTwoVersionCharacters = version.Substring(version.Length - 2);
                if (lastTwoVersionCharacters == "CG")
                {
                    typPal = TypeGoldDrive.GconC;
                }
                else
                {
                    var lastTwoFileNameCharacters = fileName.Substring(fileName.Length - 2);
                    if (lastTwoFileNameCharacters == "CG")
                    {
                        typPal = TypeGoldDrive.GconC;
                    }
                    else if (absReaderDrive.SectionPalC.NumberPal > 0 && absReaderDrive.SectionPalA.NumberPal > 0)
                    {
                        typPal = TypeGoldDrive.GconAandC;
                    }
                    else
                    {
                        typPal = TypeGoldDrive.GconAOld;
                    }
                }
            }

            return typPal;
        }

        /// <summary>
        /// Gets the pal version.
        /// </summary>
        public static string GetPalVersion(TargetModel trg)
        {
            // SimplIQ drives, and targets that are not single-axis models, return an empty string
            // without any command being sent.
            if (trg.IsSimplIQDrive())
                return string.Empty;

            string response;
            string error;
            string versionPAL = string.Empty;
            SingleAxisTargetModel targetAxis = trg as SingleAxisTargetModel;
            if (targetAxis == null)
            {
                return string.Empty;
            }

            var drivefirm = targetAxis.FirmwareMainVersion;
            // Firmware older than AddAA29 uses the drive's own PAL command and adds the prefix
            // "PAL Version ". A null firmware version falls through to the else-if branch.
            if (drivefirm != null && drivefirm < NotationConventions.AddAA29)
            {
                if (targetAxis.SendCommandCheckErr(targetAxis.GetDrivePalVersionCommand(), out error, out response))
                {
                    // The appended text comes from the first out argument of SendCommandCheckErr.
                    versionPAL = versionPAL + "PAL Version "+ error;
                }
            }
			else if(!trg.IsPlatinumDrive())
			{
				// Newer firmware sends AA[29] and appends its text with no prefix. Platinum drives
				// on this path get an empty string.
				if (targetAxis.SendCommandCheckErr("AA[29]", out error, out response))
				{
					versionPAL = versionPAL + error;
				}
			}
            return versionPAL;
        }

    }
}
