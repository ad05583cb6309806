/*
 * Builds file-system paths for device personality XML files, GMAS personality files and DSP
 * compiler folders, and maps a target model to the device type those paths depend on.
 * GetPersonalityFilePath may ask a connected single-axis device for its version and save it on the
 * target. It then joins a device-type prefix, a version and ".xml" under a "Personalities" folder
 * that sits beside the EAS personalities folder. Single-axis targets can hold a device type set by
 * SetTargetDeviceType, and GetTargetDeviceType prefers it over deriving one again. A PLC status
 * bitmask is also turned into a display string.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Core.Base;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Settings.Model;
using SyreLio.Target.Model.Properties;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Drive.EASComponents;

namespace SyreLio.Target.Model
{
    public class PersonalityUtils
    {
        public static string GetPersonalityFilePath(TargetModel target)
        {
            try
            {
                string version;
                // When no usable version is known, the device is queried with "VR" and the reply
                // is saved on target.Version, so later calls skip the query.
                if (String.IsNullOrEmpty(target.Version) || target.Version == Core.Base.Strings.NotationConventions.Unknown)
                {
                    var communication = target.Communication as ISingleAxisCommunication;
                    if (communication == null)
                    {
                        // Only single-axis communication can answer the query, so any other target
                        // without a version gets no path.
                        return string.Empty;
                    }

                    communication.SendCommand("VR", out version, 500);
                    if (String.IsNullOrEmpty(version))
                    {
                        return "";
                    }

                    target.Version = version;
                }

                //For drives, the version is taken from the firmware version
                SingleAxisTargetModel singleAxisTarget = target as SingleAxisTargetModel;
                // Single-axis targets name the file by FirmwareVersion, so for them the queried
                // Version only decides whether the query runs.
                if (singleAxisTarget == null)
                {
                    version = target.Version;
                }
                else
                {
                    version = singleAxisTarget.FirmwareVersion;
                }

                // For example, a Gold drive with firmware "1.2" gives
                // "<Personalities>\Gold_1.2.xml".
                return DrivePersonalityFilePath(GetTargetDeviceType(target), version);
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// A device type with no case leaves the prefix empty, so the name is just version +
        /// ".xml". The GMAS prefix comes from application settings and not from a literal.
        /// </summary>
        public static string DrivePersonalityFilePath(DeviceType deviceType, string version)
        {
            string filepath = String.Empty;
            switch (deviceType)
            {
                case DeviceType.SimpleIQ:
                    filepath = "SimplIQ_";
                    break;
                case DeviceType.Gold:
                    filepath = "Gold_";
                    break;
                case DeviceType.Platinum:
                    filepath = "PlatDrive_";
                    break;
                case DeviceType.GMAS:
                    filepath = Properties.Settings.Default.GMASPersonalityFileInitilized;
                    break;
            }
            return Path.Combine(GetPersonalityPath(), filepath + version + ".xml"); ;
        }
        
        /// <summary>
        /// Goes one level up from the EAS personalities folder and adds "Personalities". For
        /// example, "C:\A\B\Pers" becomes "C:\A\B\Personalities". The result is empty if the folder
        /// is null or has no parent.
        /// </summary>
        public static string GetPersonalityPath()
        {
            var workFolder = FileSystemUtility.Instance.GetEasPersonalitiesFolder();
            if (workFolder == null)
            {
                return string.Empty;
            }

            DirectoryInfo dirInfo = new DirectoryInfo(workFolder).Parent;
            if (dirInfo != null)
            {
                return Path.Combine(dirInfo.FullName, "Personalities");
            }

            return String.Empty;
        }

        public static string GetDefaultPersonalityFilePath(TargetModel target)
        {
            return DefaultDrivePersonalityFilePath(GetTargetDeviceType(target));
        }

        /// <summary>
        /// Default file names come from application settings for each device type. Any other type,
        /// including Undefined, yields an empty string.
        /// </summary>
        public static string DefaultDrivePersonalityFilePath(DeviceType deviceType)
        {            
            string filepath;
            switch (deviceType)
            {
                case DeviceType.Platinum:
                    filepath = string.Format("{0}\\{1}.xml", GetPersonalityPath(),
                                        Properties.Settings.Default.DriveTitanDefaultPersonalityFile);
                    break;
                case DeviceType.Gold:
                    filepath = string.Format("{0}\\{1}.xml", GetPersonalityPath(),
                                        Properties.Settings.Default.DriveGoldDefaultPersonalityFile);
                    break;
                case DeviceType.SimpleIQ:
                    filepath = string.Format("{0}\\{1}.xml", GetPersonalityPath(),
                                        Properties.Settings.Default.DriveSimplIQDefaultPersonalityFile);
                    break;
                case DeviceType.GMAS:
                    filepath = string.Format("{0}\\{1}.xml", GetPersonalityPath(),
                                        Properties.Settings.Default.GMASDefaultPersonalityFileName);
                    break;
                default:
                    filepath = string.Empty;
                    break;
            }
            return filepath;
        }

        /// <summary>
        /// A stored type wins only for single-axis targets whose stored value is not Undefined. All
        /// other targets are derived from TargetType on each call.
        /// </summary>
        public static DeviceType GetTargetDeviceType(TargetModel targetModel)
        {
            if (targetModel is SingleAxisTargetModel && targetModel.PersonalityDeviceType != DeviceType.Undefined)
            {
                return targetModel.PersonalityDeviceType;
            }

            return GetTargetDeviceTypeInternal(targetModel);
        }

        /// <summary>
        /// The stored value is derived from what the target reports at this moment. An NG drive
        /// whose ProductInfo is still null is therefore stored as Gold, and that value keeps
        /// winning later.
        /// </summary>
        public static void SetTargetDeviceType(TargetModel targetModel)
        {
            targetModel.PersonalityDeviceType = GetTargetDeviceTypeInternal(targetModel);
        }

        static DeviceType GetTargetDeviceTypeInternal(TargetModel targetModel)
        {
            if (targetModel == null)
            {
                // A null target is treated as Gold.
                return DeviceType.Gold;
            }

            switch (targetModel.TargetType)
            {
                case TargetType.DriveSimpleIQ:
                case TargetType.DriveSimpleIQGMASHost:
                case TargetType.DriveSimpleIQGMASNetwork:
                    return DeviceType.SimpleIQ;

                case TargetType.DrivePlatinum:
                    return DeviceType.Platinum;

                case TargetType.DriveNG:
                case TargetType.DriveNGGMASHost:
                case TargetType.DriveNGGMASNetwork:
                    // NG drives are split by the hardware type in ProductInfo. If the target is
                    // not single-axis or ProductInfo is missing, the result is Gold.
                    var driveTargetModel = targetModel as SingleAxisTargetModel;
                    if (driveTargetModel != null && driveTargetModel.ProductInfo != null &&
                        driveTargetModel.ProductInfo.HardwareType == DriveHardwareType.Platinum)
                    {
                        return DeviceType.Platinum;
                    }
                    return DeviceType.Gold;

                case TargetType.GMAS:
                case TargetType.GMASCAN:
                case TargetType.PMAS:
                case TargetType.PMASCAN:
                    return DeviceType.GMAS;
            }

            // Target types with no case give Undefined.
            return DeviceType.Undefined;
        }


        /// <summary>
        /// Bits are checked in a fixed priority order, not in numeric order, and the first set bit
        /// decides the result. For example, 1026 (1024|2) gives the error text. 130 (128|2) gives
        /// standstill, because 128 is checked before 2. A value of 0 gives no motion.
        /// </summary>
        public static string GetPLCStatusString(uint plcStatus)
        {
            if ((plcStatus & 1024u) != 0)
            {
                return Resources.PLCStatusError;
            }

            if ((plcStatus & 512u) != 0)
            {
                return Resources.PLCStatusDisabled;
            }

            if ((plcStatus & 64u) != 0)
            {
                return Resources.PLCStatusDiscreteMotion;
            }

            if ((plcStatus & 32u) != 0)
            {
                return Resources.PLCStatusContMotion;
            }

            if ((plcStatus & 16u) != 0)
            {
                return Resources.PLCStatusSyncMotion;
            }

            if ((plcStatus & 256u) != 0)
            {
                return Resources.PLCStatusStopping;
            }

            if ((plcStatus & 128u) != 0)
            {
                return Resources.PLCStatusStandStill;
            }

            if ((plcStatus & 8u) != 0)
            {
                return Resources.PLCStatusHoming;
            }

            if ((plcStatus & 4u) != 0)
            {
                return Resources.PLCStatusConstantVelocity;
            }

            if ((plcStatus & 2u) != 0)
            {
                return Resources.PLCStatusAccelerating;

            }

            if ((plcStatus & 1u) != 0)
            {
                return Resources.PLCStatusDecelerating;
            }

            return Resources.MotionStatus_NoMotion;
        }

        /// <summary>
        /// SimpleIQ always uses "dspcompiler". Other types use "&lt;type&gt;_&lt;firmware&gt;" once
        /// a firmware version is known. Otherwise they use a lowercased "dspcompiler_&lt;type&gt;"
        /// folder meant for the default motion file.
        /// </summary>
        public static string GetCompilerPath(TargetModel targetModel)
        {
            string pathString = GetLocation();
            string dspCompilerPath = String.Empty;

            DeviceType deviceType = GetTargetDeviceType(targetModel);
            string fwVersion = String.Empty;
            if (targetModel != null)
            {
                SingleAxisTargetModel drive = targetModel as SingleAxisTargetModel;
                if (drive != null)
                {
                    fwVersion = drive.FirmwareVersion;
                }
            }

            // Every type other than Platinum, including GMAS and Undefined, counts as "Gold" here.
            string driveType = deviceType == DeviceType.Platinum ? "PlatDrive" : "Gold";

            if (deviceType == DeviceType.SimpleIQ)
            {
                dspCompilerPath = Path.Combine(pathString, "dspcompiler");
            }
            else if (!String.IsNullOrEmpty(fwVersion))
            {
                // For example, a Platinum drive with firmware "1.5" gives
                // "<location>PlatDrive_1.5".
                dspCompilerPath = Path.Combine(pathString, driveType + "_" + fwVersion);
            }
            else
            {
                //compiler path for the default motion file before connecting to the drive
                dspCompilerPath = Path.Combine(pathString, "dspcompiler_" + driveType[0].ToString().ToLower() + driveType.Substring(1));
            }

            return dspCompilerPath;

        }

        private static string GetLocation()
        {
            string location = String.Empty;
            // The base is the local application data folder. If the lookup yields null, the
            // location stays empty and compiler paths become relative.
            string myDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (myDocumentsPath == null)
            {
                return location;
            }

            DirectoryInfo dirInfo = new DirectoryInfo(myDocumentsPath);
            if (dirInfo != null)
            {
                // The result ends in a separator, for example "<LocalAppData>\SyreLio\Application
                // Studio\".
                location = Path.Combine(dirInfo.FullName, "SyreLio", "Application Studio") + Path.DirectorySeparatorChar;
            }
            return location;
        }

        /// <summary>
        /// Removes the personality folder plus the "GmasPersonality_" prefix, then drops the last
        /// four characters as the extension. This reverses GetGmasPersonalityfileName, so
        /// "&lt;Personalities&gt;\GmasPersonality_2.1.xml" gives "2.1".
        /// </summary>
        public static string GetGmasPersonalityFullVersion(string personalityFilePath)
        {
            string version = String.Empty;
            version = personalityFilePath.Replace(Path.Combine(GetPersonalityPath(), "GmasPersonality_"), "");
            // A remainder of four characters or fewer is returned as it is. A path without the
            // prefix still loses its last four characters.
            if (version.Length > 4)
            {
                version = version.Substring(0, version.Length - 4);
            }

            return version;
        }

        /// <summary>
        /// Builds the full GMAS personality path for a version. The result is the input format that
        /// GetGmasPersonalityFullVersion expects.
        /// </summary>
        public static string GetGmasPersonalityfileName(string version)
        {
            return Path.Combine(GetPersonalityPath(), "GmasPersonality_" + version + ".xml");
        }
    }
}
