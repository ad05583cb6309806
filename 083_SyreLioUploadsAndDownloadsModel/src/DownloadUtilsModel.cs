/*
 * Static helpers for PAL configuration files and for the drive target they are downloaded to. They
 * read the drive-type marker and PAL version from a file's text, check the checksum embedded in
 * the file, and load the parsed sections into per-drive-type lists. Other helpers compare those
 * results with a drive's version and hardware type, read a Maestro's GMAS operation mode, and
 * compare a version taken from a file path with the target's version. AnalyzeFile checks the
 * checksum before it calls PalReader, so a file that fails the check is never parsed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Drive.EASComponents;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Communication.Base;

namespace SyreLio.UploadsAndDownloads.Model
{
    public static class DownloadUtilsModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DownloadUtilsModel));

        /// <summary>
        /// Scans every line, and each line containing the marker overwrites both outputs. If there
        /// are fewer than 25 characters after the marker, Substring throws and the catch leaves the
        /// outputs at whatever they last held. Both start empty, so a missing marker or an
        /// unreadable file yields two empty strings.
        /// </summary>
        public static void GetPalFileType(string path, out string gconType, out string palVersion)
        {
            gconType = string.Empty;
            palVersion = string.Empty;
            try
            {
                StreamReader sr = new StreamReader(path);
                string line;
                
                string compareGcon = "FoEPalDownload__CommServer";
                string compareVer = "PAL Ver";

                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Contains(compareGcon))
                    {
                        string afterMarker = line.Substring(line.IndexOf(compareGcon) + compareGcon.Count(),25);
                        // The letter before the first "G" picks the type, so "CG151" gives "CG"
                        // and "DG100" gives "EG". A "G" at the very start gives "G", and no "G"
                        // gives an empty string.
                        var indexOfG = afterMarker.IndexOf("G");
                        if(indexOfG == -1) gconType = string.Empty;
                        else if(indexOfG == 0) gconType = "G";
                        else
                        {
                            var toCheck = afterMarker.Substring(indexOfG-1, 1);
                            if (toCheck == "C") gconType = "CG";
                            else if(toCheck == "E" || toCheck == "D") gconType = "EG";
                            else gconType = "G";
                        }
                        
                        // Takes the five characters after "PAL Ver" on the same line and trims
                        // them.
                        palVersion = line.Substring(line.IndexOf(compareVer) + compareVer.Count(),5).Trim();

                    }
                }
                sr.Close();
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// On success it replaces only the lists whose section key is present, ignores any other
        /// keys, and sets palFileVersion. On failure it logs, optionally shows a critical
        /// "corrupted" message, and leaves palFileVersion unchanged.
        /// </summary>
        public static bool AnalyzeFile(string filename, ref string palFileVersion, bool showErrorMessage, PalListByDriveTypeModel palLists)
        {
            if (!ValidateChecksum(filename))
            {
                log.Error("ValidateChecksum return false, path= "+filename);
                if (showErrorMessage)
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "corrupted", filename);
                
                return false;
            }
            Dictionary<string, List<KeyValuePair<int, string>>> palFiles;
            string fileVeriosn;
            if (PalReader.ReadPalFile(filename, out palFiles, out fileVeriosn))
            {
                palFileVersion = fileVeriosn;
                foreach (string key in palFiles.Keys)
                {
                    switch (key)
                    {
                        case "SCORE":
                            palLists.Score = new ObservableCollection<KeyValuePair<int, string>>(palFiles[key]);
                            break;

                        case "GCONA":
                            palLists.GconA = new ObservableCollection<KeyValuePair<int, string>>(palFiles[key]);
                            break;

                        case "GCONC":
                            palLists.GconC = new ObservableCollection<KeyValuePair<int, string>>(palFiles[key]);
                            break;

                        case "GCONE":
                            palLists.GconE = new ObservableCollection<KeyValuePair<int, string>>(palFiles[key]);
                            break;
                    }
                }
                return true;
            }
            else
            {   
                log.Error("ReadPalFile return false, path= "+filename);
                if (showErrorMessage)
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "corrupted", filename);

                return false;
            }
        }

        /// <summary>
        /// The stored value is the text between the first "&lt;Checksum&gt;" and the first
        /// "&lt;/Checksum&gt;". It is compared exactly with a value computed from all text before
        /// the start tag, so the comparison is case-sensitive and untrimmed, and the checksum
        /// element itself is not covered.
        /// </summary>
        private static bool ValidateChecksum(string path)
        {
            string palText = System.IO.File.ReadAllText(path);
            int indexOfChecksumStartTag = palText.IndexOf("<Checksum>", 0);
            int indexOfChecksumEndTag = palText.IndexOf("</Checksum>", 0);

            if (indexOfChecksumStartTag == -1 || indexOfChecksumEndTag == -1)
            {
                return false;
            }

            string fileChecksum = palText.Substring(indexOfChecksumStartTag + "<Checksum>".Length, 
                indexOfChecksumEndTag - (indexOfChecksumStartTag + "<Checksum>".Length));

            if (string.IsNullOrWhiteSpace(fileChecksum))
            {
                return false;
            }

            byte[] bytes = Encoding.ASCII.GetBytes(palText.ToCharArray(), 0, indexOfChecksumStartTag);
            Int16 calculatedChecksum = 0;
            int i = 0;
            byte byte1; byte byte2; byte[] arrayToConvert;byte[] arrayToConvert2;
            // Sums the ASCII bytes as 16-bit words in the machine's byte order, wrapping on
            // overflow. An odd final byte is paired with a zero byte.
            while (i < bytes.Length)
            {
                byte1 = bytes[i++];
                if (i < bytes.Length)
                {
                    byte2 = bytes[i++]; ;
                    arrayToConvert = new byte[] {byte1, byte2};
                    calculatedChecksum = (Int16)(calculatedChecksum + BitConverter.ToInt16(arrayToConvert, 0));
                }
                else
                {
                    arrayToConvert2 = new byte[] {byte1, 0};
                    calculatedChecksum = (Int16)(calculatedChecksum + BitConverter.ToInt16(arrayToConvert2, 0));
                }
            }
            

            // 65536 minus the sum, cast to Int16, is the two's-complement negation of the sum. For
            // example, the text "AB" gives 0x4241 on a little-endian machine, which becomes
            // 0xBDBF, formats as "BDBF" and after the swap below is "BFBD".
            Int16 shortChacksum = (Int16)(65536 - calculatedChecksum);

            //invert bytes order
            string hexAsString = shortChacksum.ToString("X4");
            hexAsString = hexAsString.Substring(2) + hexAsString.Substring(0,2);

            log.Info("file checksum is = " + fileChecksum+"  calc checksum is "+ hexAsString);
              return fileChecksum.Equals(hexAsString);

        }
       
        /// <summary>
        /// A blank value on either side counts as a match. Otherwise the check is a
        /// case-insensitive suffix test after trimming, so "3.0.30.g151" matches "G151".
        /// </summary>
        public static bool IsPALMatchDrive(string fileVersion, string driveVersion)
        {
            if (string.IsNullOrWhiteSpace(fileVersion) || string.IsNullOrWhiteSpace(driveVersion))
                return true;
            var trimedFileVersion = fileVersion.Trim().ToUpper();
            var trimedDriveVersion = driveVersion.Trim().ToUpper();
            return trimedFileVersion.EndsWith(trimedDriveVersion);
        }

        /// <summary>
        /// A blank file type matches any hardware. Platinum never matches, and any hardware type
        /// not listed here matches every file type.
        /// </summary>
        public static bool IsPALMatchFoe(string fileType, HardwareType driveVtype)
        {
            if (string.IsNullOrWhiteSpace(fileType))
                return true;
            switch (driveVtype)
            {
                case HardwareType.Gold:
                    if (fileType != "G") return false;
                    break;
                case HardwareType.CopperGold:
                    if (fileType != "CG") return false;
                    break;
                case HardwareType.EasyGold:
                    if (fileType != "EG") return false;
                    break;
                case HardwareType.Platinum:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A mode of 0 sets the target to operational and any other value clears it. Only mode 2
        /// returns true. A failed command, or any exception, including one from a communication
        /// object that is not IGMASCommunication, disconnects the target and returns false.
        /// </summary>
        public static bool IsMaestroInFoEDownloadMode(MaestroTargetModel maestro)
        {
            try
            {
                var gmasTarget = maestro.Communication as IGMASCommunication;
                GMAS_ERROR error = new GMAS_ERROR();
                int result;
                var com = gmasTarget.GetGMASOperationMode(out result, ref error);
                if (com == COMMAND_RESULT.COMMAND_OK)
                {
                    if (result == 0)
                    {
                        if (!maestro.IsOperationalMode)
                            maestro.IsOperationalMode = true;
                    }
                    else
                    {
                        if (maestro.IsOperationalMode)
                            maestro.IsOperationalMode = false;

                        if (result == 2)
                            return true;
                    }
                }
                else
                    maestro.Disconnect();
                return false;
            }
            catch (Exception e)
            {
                log.Error(e);
                maestro.Disconnect();
                return false;
            }
        }
       
        /// <summary>
        /// Returns true only when the version found in the path is at least
        /// GmasNewConfigFileFormatVersion and the target's version is below it.
        /// </summary>
        public static bool ShowMessageIfNewEthercatConfigMessgaeNeeded(string path, TargetModel target)
        {
            //find pal version in the path, for example ...\V3.0.30.SVN3061\GMAS\3.0.30.149\G151\MACHINE_CONFIG.pal
            try
            {
                Regex regex = new Regex(@"\w*(v|V)(?<version>\d+.\d+.\d+.\d+)\w*", RegexOptions.ECMAScript | RegexOptions.Multiline);
                if (regex.IsMatch(path))
                {
                    string palFilevVersion = regex.Match(path).Result("${version}").Trim();
                    Version palFileRealVersion = new Version(palFilevVersion);
                    // Only the first space-separated token of the target's version string is
                    // parsed as the version.
                    Version targetRealVersion = new Version(target.Version.Split(' ').First());
                    if (palFileRealVersion >= NotationConventions.GmasNewConfigFileFormatVersion)
                        if (targetRealVersion < NotationConventions.GmasNewConfigFileFormatVersion)
                        {
                            return true;
                        }
                }
            }
            catch (Exception)
            {
                // A path version or target version that Version cannot parse lands here and yields
                // false.
                return false;
            }
            return false;
        }
    }
}
