/*
 * Caches device personalities keyed by device type and firmware version, and loads each one from
 * an XML file in the personalities folder the first time it is asked for. GetPersonality maps an
 * empty version to the default entry and checks the cache under a lock. On a miss it builds the
 * file path from settings or PersonalityUtils, falls back to a prefix search for Maestro, creates
 * the matching object with CreatePersonality and loads it. GetLastVersionPersonality separately
 * picks the newest entry from a list of version strings.
 */
using SyreLio.Settings.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System;
using System.Collections.Generic;
using System.IO;

namespace SyreLio.Target.Model
{
    public class PersonalitiesRepository
    {
        #region Fields

        /// <summary>
        /// Sentinel version value: GetPersonality maps it to the fixed default file rather than a
        /// versioned one, and it is also the cache key under which defaults are stored.
        /// </summary>
        public const string DefaultVersion = "Default";
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(PersonalitiesRepository));
        /// <summary>
        /// Created lazily on the first read of Instance.
        /// </summary>
        private static PersonalitiesRepository _instance = null;

        /// <summary>
        /// KeyValuePair equality compares both the device type and the version string, so each pair
        /// is cached once. A null value marks a file whose load threw, and lookups return that null
        /// without rereading the file.
        /// </summary>
        private Dictionary<KeyValuePair<DeviceType, string>, PersonalityBase> _personalitiesCollection = new Dictionary<KeyValuePair<DeviceType, string>, PersonalityBase>();

        /// <summary>
        /// Taken around every read and write of the cache dictionary.
        /// </summary>
        private object getPersonalityLock = new object();

        #endregion

        #region Constructor and Singleton

        /// <summary>
        /// Without an access modifier the constructor is private, so instances come only from
        /// Instance.
        /// </summary>
        PersonalitiesRepository()
        {
        }

        public static PersonalitiesRepository Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PersonalitiesRepository();
                }
                return _instance;
            }
        }

        #endregion

        #region Public Methods

        public PersonalityBase GetDefaultPersonality(DeviceType deviceType)
        {
            return GetPersonality(deviceType, DefaultVersion);
        }

        /// <summary>
        /// The device type is derived from the model through PersonalityUtils, and the model's
        /// firmware version is the cache key. A null model yields null.
        /// </summary>
        public PersonalityBase GetPersonality(SingleAxisTargetModel targetModel)
        {
            if (targetModel == null)
            {
                return null;
            }

            return GetPersonality(PersonalityUtils.GetTargetDeviceType(targetModel), targetModel.FirmwareVersion);
        }

        public PersonalityBase GetPersonality(DeviceType deviceType, string version)
        {
            // Null and empty versions share the "Default" cache entry through this redirect.
            if (string.IsNullOrEmpty(version))
            {
                return GetDefaultPersonality(deviceType);
            }

            lock (getPersonalityLock)
            {
                PersonalityBase personality = null;
                var key = new KeyValuePair<DeviceType, string>(deviceType, version);
                // A hit returns the stored value even when it is the null failure marker.
                if (_personalitiesCollection.TryGetValue(key, out personality))
                {
                    return personality;
                }

                // The "Default" version reads the file named in settings, and any other version
                // reads a versioned path. Both return null for device types with no case.
                var personalityFile = version == DefaultVersion ? getDefaultPersonalityPath(deviceType) : getPersonalityPath(deviceType, version);
                // Unsupported device types are not cached, so every call for them comes back
                // through here.
                if (personalityFile == null)
                {
                    return null;
                }

                if (!File.Exists(personalityFile))
                {
                    // Lists every file in the folder whose name starts with the Maestro prefix
                    // followed by the version, whatever comes after. Only Maestro uses the result,
                    // and other device types give up.
                    var defultPersonalityFiles = Directory.GetFiles(FileSystemUtility.Instance.GetEasPersonalitiesFolder(), Properties.Settings.Default.GMASPersonalityFileInitilized + version + "*");
                    if ((deviceType == DeviceType.Maestro) && (defultPersonalityFiles.Length > 0))
                    {
                        // The first match returned by the search is the one loaded.
                        personalityFile = defultPersonalityFiles[0];
                    }
                    else
                    {
                        // A missing file is not cached, so a file that appears later is found on
                        // the next call.
                        return null;
                    }
                }

                PersonalityBase newPersonality = CreatePersonality(deviceType);
                try
                {
                    // Only a load that returns true is cached. A false result falls through to the
                    // final return null and leaves no cache entry, so the next call retries the
                    // file.
                    if (newPersonality != null && newPersonality.LoadPersonality(personalityFile))
                    {
                        // Logs the non-fatal problems gathered during the load and clears them
                        // before the personality is shared.
                        WriteToLogErrorsWhileLoadingPersonality(newPersonality);
                        _personalitiesCollection.Add(key, newPersonality);
                        return newPersonality;
                    }
                }
                catch (Exception err)
                {
                    log.Error("Can't load Personality file - " + personalityFile, err);
                    // The null entry keeps a file that throws from being parsed again on every
                    // request. RemovePersonalityIfNull, RemovePersonality or SetPersonality clear
                    // it.
                    _personalitiesCollection.Add(key, null);
                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Adds or overwrites the entry without loading anything, and a null personality is
        /// accepted as a value.
        /// </summary>
        public void SetPersonality(DeviceType deviceType, string version, PersonalityBase personality)
        {
            var key = new KeyValuePair<DeviceType, string>(deviceType, version);
            lock (getPersonalityLock)
            {
                _personalitiesCollection[key] = personality;
            }
        }

        /// <summary>
        /// Removes the entry only when it is the failure marker, so a successfully loaded
        /// personality stays cached.
        /// </summary>
        public void RemovePersonalityIfNull(DeviceType deviceType, string version)
        {
            var key = new KeyValuePair<DeviceType, string>(deviceType, version);
            lock (getPersonalityLock)
            {
                if (_personalitiesCollection.ContainsKey(key) && _personalitiesCollection[key] == null)
                {
                    _personalitiesCollection.Remove(key);
                }
            }
        }

        public void RemovePersonality(DeviceType deviceType, string version)
        {
            KeyValuePair<DeviceType, string> key = new KeyValuePair<DeviceType, string>(deviceType, version);
            lock (getPersonalityLock)
            {
                if (_personalitiesCollection.ContainsKey(key))
                {
                    _personalitiesCollection.Remove(key);
                }
            }
        }

        /// <summary>
        /// Same as GetPersonality with DeviceType.Maestro, including the default fallback for an
        /// empty version.
        /// </summary>
        public PersonalityBase GetGmasPersonality(string version)
        {
            return GetPersonality(DeviceType.Maestro, version);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each default-path property recomputes the path from settings on every read.
        /// </summary>
        public string DefaultSimplIQPersonalityPath
        {
            get
            {
                return getDefaultPersonalityPath(DeviceType.SimplIQ);
            }
        }

        public string DefaultGoldPersonalityPath
        {
            get
            {
                return getDefaultPersonalityPath(DeviceType.Gold);
            }
        }
        public string DefaultPlatDrivePersonalityPath
        {
            get
            {
                return getDefaultPersonalityPath(DeviceType.Plat);
            }
        }
        public string DefaultGMASPersonalityPath
        {
            get
            {
                return getDefaultPersonalityPath(DeviceType.Maestro);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Every default path is the personalities folder, a backslash, the settings file name and
        /// ".xml". For example, folder "C:\P" and name "X" give "C:\P\X.xml".
        /// </summary>
        private string getDefaultPersonalityPath(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.Maestro:
                    return string.Format("{0}\\{1}.xml", FileSystemUtility.Instance.GetEasPersonalitiesFolder(), Properties.Settings.Default.GMASDefaultPersonalityFileName);
                case DeviceType.SimplIQ:
                    return string.Format("{0}\\{1}.xml", FileSystemUtility.Instance.GetEasPersonalitiesFolder(), Properties.Settings.Default.DriveSimplIQDefaultPersonalityFile);
                case DeviceType.Gold:
                    return string.Format("{0}\\{1}.xml", FileSystemUtility.Instance.GetEasPersonalitiesFolder(), Properties.Settings.Default.DriveGoldDefaultPersonalityFile);
                case DeviceType.Plat:
                    return string.Format("{0}\\{1}.xml", FileSystemUtility.Instance.GetEasPersonalitiesFolder(), Properties.Settings.Default.DriveTitanDefaultPersonalityFile);
            }
            return null;
        }

        /// <summary>
        /// A Maestro versioned file is the settings prefix followed directly by the version and
        /// ".xml". The three drive types delegate to PersonalityUtils.
        /// </summary>
        private string getPersonalityPath(DeviceType deviceType, string version)
        {
            switch (deviceType)
            {
                case DeviceType.Maestro:
                    return string.Format("{0}\\{1}{2}.xml", FileSystemUtility.Instance.GetEasPersonalitiesFolder(), Properties.Settings.Default.GMASPersonalityFileInitilized, version);
                case DeviceType.Gold:
                case DeviceType.SimplIQ:
                case DeviceType.Plat:
                    return PersonalityUtils.DrivePersonalityFilePath(deviceType, version);
            }
            return null;
        }
        #endregion

        #region Utils

        /// <summary>
        /// Static factory. The three drive types share DrivePersonalityModel, and any other type
        /// returns null, which GetPersonality treats as a failed load.
        /// </summary>
        public static PersonalityBase CreatePersonality(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.Maestro:
                    return new MaestroPersonality();
                case DeviceType.Gold:
                case DeviceType.SimplIQ:
                case DeviceType.Plat:
                    return new DrivePersonalityModel();
            }
            return null;
        }

        /// <summary>
        /// Parses the text before the first space as up to four dot-separated integers, and missing
        /// parts stay zero. For example, "1.2 B9" gives [1,2,0,0]. If any part is not an integer, a
        /// warning is logged and all zeros are returned.
        /// </summary>
        private int[] GetVersionNum(string versionBuild)
        {
            string version = versionBuild.Split(' ')[0];
            string[] str = version.Split('.');
            int[] result = new int[4];
            int i = 0;
            foreach (var item in str)
            {
                if (!int.TryParse(item, out result[i]))
                {
                    log.Warn(Properties.Resources.InvalidName);
                    return new int[4];
                }
                i++;
            }
            return result;
        }

        private int GetBuildNum(string versionBuild)
        {
            var versionBuildSplit = versionBuild.Split(' ');
            if (versionBuildSplit.Length > 1)
            {
                string buildVersionNum = versionBuildSplit[versionBuildSplit.Length - 1];
                string buildValue = string.Empty;
                for (int i = 1; i < buildVersionNum.Length; i++)
                {
                    if (!char.IsDigit(buildVersionNum[i]))
                        break;

                    buildValue += buildVersionNum[i];
                }
                if (buildValue.Length > 0)
                {
                    int result = 0;
                    // The result is ignored because only overflow can fail here, and in that case
                    // result stays 0.
                    int.TryParse(buildValue, out result);
                    return result;
                }
            }

            return 0;
        }

        /// <summary>
        /// Maestro entries are compared on version numbers only. Every other device type also uses
        /// the build number as a tie-breaker.
        /// </summary>
        public string GetLastVersionPersonality(List<string> personalities, DeviceType deviceType)
        {
            string lastVersionPersonality = string.Empty;

            if (deviceType == DeviceType.Maestro)
            {
                lastVersionPersonality = GetGmasLastVersion(personalities);
            }
            else
            {
                lastVersionPersonality = GetDriveLastVersion(personalities);
            }

            return lastVersionPersonality;
        }

        private string GetDriveLastVersion(List<string> personalities)
        {
            string lastVersionPersonality = string.Empty;
            if (personalities.Count == 0)
            {
                return lastVersionPersonality;
            }

            lastVersionPersonality = personalities[0];
            int[] lastVersion = GetVersionNum(lastVersionPersonality);
            int lastBuild = GetBuildNum(lastVersionPersonality);
            int[] versionNum = null;

            for (int i = 1; i < personalities.Count; i++)
            {
                // Set when the versions differ at some position, higher or lower. It stays false
                // only when all four parts are equal, which is the only case where the build
                // number is compared.
                bool newVersion = false;
                versionNum = GetVersionNum(personalities[i]);
                for (int j = 0; j < versionNum.Length; j++)
                {
                    if (versionNum[j] > lastVersion[j])
                    {
                        lastVersionPersonality = personalities[i];
                        lastVersion = versionNum;
                        // The build number is refreshed so later ties compare against the new
                        // leader.
                        lastBuild = GetBuildNum(personalities[i]);
                        newVersion = true;
                        break;
                    }
                    else if (versionNum[j] < lastVersion[j])
                    {
                        newVersion = true;
                        break;
                    }
                }
                if (!newVersion)
                {
                    var buildNum = GetBuildNum(personalities[i]);
                    if (buildNum > lastBuild)
                    {
                        lastVersionPersonality = personalities[i];
                        lastBuild = buildNum;
                    }
                }
            }
            return lastVersionPersonality;
        }

        /// <summary>
        /// Same scan as the drive version but without build numbers, so among equal versions the
        /// first entry in the list is kept.
        /// </summary>
        private string GetGmasLastVersion(List<string> personalities)
        {
            string lastVersionPersonality = string.Empty;
            if (personalities.Count == 0)
            {
                return lastVersionPersonality;
            }

            lastVersionPersonality = personalities[0];
            int[] lastVersion = GetVersionNum(lastVersionPersonality);
            int[] versionNum = null;
            for (int i = 1; i < personalities.Count; i++)
            {

                versionNum = GetVersionNum(personalities[i]);
                for (int j = 0; j < versionNum.Length; j++)
                {
                    if (versionNum[j] > lastVersion[j])
                    {
                        lastVersionPersonality = personalities[i];
                        lastVersion = versionNum;
                        break;
                    }
                    else if (versionNum[j] < lastVersion[j])
                    {
                        break;
                    }
                }
            }
            return lastVersionPersonality;
        }

        /// <summary>
        /// Static, so it can be used on personalities loaded outside the cache. An error that
        /// carries an exception is logged together with its stack trace.
        /// </summary>
        public static void WriteToLogErrorsWhileLoadingPersonality(PersonalityBase personality)
        {
            if (personality.ErrorsWhileLoadingPersonality.Count == 0)
            {
                return;
            }
            foreach (var errorDescription in personality.ErrorsWhileLoadingPersonality)
            {
                if (errorDescription.exception != null)
                {
                    log.Error(errorDescription.error, errorDescription.exception);
                }
                else
                {
                    log.Error(errorDescription.error);
                }
            }

            // Replacing the list means a repeated call does not log the same errors twice.
            personality.ErrorsWhileLoadingPersonality = new List<ErrorDescription>();
        }
        #endregion
    }
}
