/*
 * An abstract view model for loading parameter files together with the device "personality" XML
 * files they depend on. The constructor scans the EAS personalities folder and sorts each XML file
 * by its name prefix into one list per device type, stored as (key, version label) pairs.
 * AddPersonalityFileCommand takes the file in PersonalityPath, finds its device from the prefix
 * and validates its name and contents. It then copies the file into that folder, adds it to the
 * matching list and calls the SetToDefaultPersonality hook. CheckParametersFileCommand checks the
 * subclass's FileName and stores the outcome in IsCloseDialog, which raises PropertyChanged for
 * the view. Failures are reported through ErrorDispatchingService with a message key, not thrown.
 */
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Personality;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile
{
    public abstract class LoadParametersBaseVM : INotifyPropertyChanged
    {
        /// <summary>
        /// One list per device type; the constructor creates all four before scanning, so indexing
        /// by GMAS, Titan, Gold or SimplIQ never misses.
        /// </summary>
        protected readonly Dictionary<DeviceType, ObservableCollection<KeyValuePair<string, string>>> _personalities = new Dictionary<DeviceType, ObservableCollection<KeyValuePair<string, string>>>();

        /// <summary>
        /// Each prefix ends with its underscore, because AddPersonalityFileExecute compares it with
        /// the file name cut just after the first '_'.
        /// </summary>
        protected string GmasPersonalityPrefix = "GmasPersonality_";
        protected string TitanPrefix = "Titan_";
        protected string GoldPrefix = "Gold_";
        protected string SimplIQPrefix = "SimplIQ_";

        private string _personalityPath = null;        
        /// <summary>
        /// CheckParametersFile accepts a file only while this is true; the base class never clears
        /// it.
        /// </summary>
        protected bool parametersFileValid = true;
        /// <summary>
        /// It is compared with Path.GetExtension output, which includes the leading dot, so it must
        /// hold a value such as ".xml" to ever match.
        /// </summary>
        protected string _filterParametersFile;
        private List<DeviceTypeEx> _deviceTypes = new List<DeviceTypeEx>();
        /// <summary>
        /// Stays null until the first check, then holds whether that check passed.
        /// </summary>
        private bool? _isCloseDialog = null;

        public LoadParametersBaseVM()
        {
            AddPersonalityFileCommand = new RelayCommand(AddPersonalityFileExecute);
            CheckParametersFileCommand = new RelayCommand(CheckParametersFileExecute);

            string personalitiesFolder = FileSystemUtility.Instance.GetEasPersonalitiesFolder();

            DirectoryInfo info = new DirectoryInfo(personalitiesFolder);

            _personalities.Add(DeviceType.GMAS, new ObservableCollection<KeyValuePair<string, string>>());
            _personalities.Add(DeviceType.Titan, new ObservableCollection<KeyValuePair<string, string>>());
            _personalities.Add(DeviceType.Gold, new ObservableCollection<KeyValuePair<string, string>>());
            _personalities.Add(DeviceType.SimplIQ, new ObservableCollection<KeyValuePair<string, string>>());

            foreach (FileInfo fileInfo in info.GetFiles("*.xml"))
            {
                string key = Path.GetFileNameWithoutExtension(fileInfo.Name);
                string fileKey = GetKey(fileInfo.Name);
                string version = GetVersion(fileInfo.Name);
                // GMAS files must also pass CheckNumVersion; a failing GmasPersonality_ file
                // matches none of the later prefixes and is skipped, as are files with no known
                // prefix.
                if (key.StartsWith(GmasPersonalityPrefix) && CommonFunctions.CheckNumVersion(version))
                {
                    _personalities[DeviceType.GMAS].Add(new KeyValuePair<string, string>(fileKey, GetGmasVersion(key)));                    
                }
                else if (key.StartsWith(TitanPrefix))
                {              
                    _personalities[DeviceType.Titan].Add(new KeyValuePair<string, string>(fileKey, GetVersionBuild(key, version)));                
                }
                else if (key.StartsWith(GoldPrefix))
                {                
                    _personalities[DeviceType.Gold].Add(new KeyValuePair<string, string>(fileKey, GetVersionBuild(key, version)));
                }
                else if (key.StartsWith(SimplIQPrefix))
                {               
                    _personalities[DeviceType.SimplIQ].Add(new KeyValuePair<string, string>(fileKey, GetVersionBuild(key, version)));
                }
            }
        }        

        protected abstract string FileName { get; }
        
        public string PersonalityPath
        {
            get => _personalityPath;
            set
            {
                _personalityPath = value;
                OnPropertyChanged("PersonalityPath");
            }
        }

        public string FilterParametersFile
        {
            get
            {
                // The extension is inserted at both placeholders of the resource format string.
                return string.Format(Properties.Resource.ParametersFilterFormat, _filterParametersFile, _filterParametersFile);
            }
        }
        
        public ICommand CheckParametersFileCommand { get; set; }
        private void CheckParametersFileExecute()
        {
            // Setting IsCloseDialog raises PropertyChanged even when the value does not change, so
            // every check notifies the view.
            IsCloseDialog = CheckParametersFile();
        }

        protected virtual bool CheckParametersFile()
        {
            string extension;
            try
            {
                // Path.GetExtension can throw on a malformed path, which is reported as an invalid
                // file name.
                extension = System.IO.Path.GetExtension(FileName);
            }
            catch
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "InvalidFileName", null);
                return false;
            }

            // The extension comparison is exact and case-sensitive, so ".XML" does not match
            // ".xml".
            if (System.IO.File.Exists(FileName) && extension == _filterParametersFile && parametersFileValid)
            {
                return true;
            }

            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "InvalidParametersFile", null);
            return false;
        }

        public abstract string RequeredPersonalityType { get; }

        public ICommand AddPersonalityFileCommand { get; set; }
        public void AddPersonalityFileExecute()
        {
            if (!string.IsNullOrWhiteSpace(_personalityPath))
            {
                string fileName;
                try
                {
                    fileName = Path.GetFileName(_personalityPath);
                }
                catch
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "PersonalityFileInvalid", RequeredPersonalityType);
                    return;
                }
                string targetFilePath = Path.Combine(FileSystemUtility.Instance.GetEasPersonalitiesFolder(), fileName);
                DeviceType deviceType = DeviceType.Unknown;

                string prefix = fileName.Substring(0, fileName.IndexOf('_') + 1);
                if (prefix == GmasPersonalityPrefix)
                {
                    deviceType = DeviceType.GMAS;
                }
                else if (prefix == TitanPrefix)
                {
                    deviceType = DeviceType.Titan;
                }
                else if (prefix == GoldPrefix)
                {
                    deviceType = DeviceType.Gold;
                }
                else if (prefix == SimplIQPrefix)
                {
                    deviceType = DeviceType.SimplIQ;
                }
                else
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "PersonalityFileInvalidName");                    
                    return;
                }

                AddPersonalityFile(fileName, targetFilePath, prefix, deviceType);
            }
            else
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "PersonalityFileInvalid", RequeredPersonalityType);
            }
        }

        /// <summary>
        /// Filled once on first read, and Titan is not among the entries.
        /// </summary>
        public List<DeviceTypeEx> DeviceTypes
        {
            get
            {
                if (_deviceTypes.Count == 0)
                {
                    _deviceTypes.Add(new DeviceTypeEx() { DeviceType = DeviceType.GMAS, Desc = Properties.Resource.DeviceType_GMAS });
                    _deviceTypes.Add(new DeviceTypeEx() { DeviceType = DeviceType.Gold, Desc = Properties.Resource.DeviceType_DriveGold });
                    _deviceTypes.Add(new DeviceTypeEx() { DeviceType = DeviceType.SimplIQ, Desc = Properties.Resource.DeviceType_DriveSimplIQ });
                }
                return _deviceTypes;
            }
        }

        public bool? IsCloseDialog
        {
            get => _isCloseDialog;
            set
            {
                _isCloseDialog = value;
                OnPropertyChanged("IsCloseDialog");
            }
        }

        private void AddPersonalityFile(string sourcefileName, string targetFileName, string prefix, DeviceType deviceType)
        {
            string version;
            string targetFileNameWithoutExtension = Path.GetFileNameWithoutExtension(targetFileName);
            // Only a lower-case ".xml" extension is accepted, and the source file at
            // PersonalityPath must still exist.
            if (Path.GetExtension(sourcefileName).Equals(".xml") && sourcefileName.StartsWith(prefix) && System.IO.File.Exists(PersonalityPath))
            {
                version = GetVersion(targetFileNameWithoutExtension);
                if (prefix == GmasPersonalityPrefix)
                {
                    version = GetGmasVersion(targetFileNameWithoutExtension);
                }
                else
                {
                    version = GetVersionBuild(targetFileNameWithoutExtension, version);
                }

                if (string.IsNullOrWhiteSpace(version) || !HasFourNumbers(version))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "PersonalityFileInvalidName");
                    return;
                }
                
                if (deviceType != DeviceType.GMAS || CommonFunctions.CheckNumVersion(version))
                {
                    string fileNameWithoutPrefix = GetFileNameWithoutPrefix(targetFileNameWithoutExtension);

                    // The file is loaded through the device's personality type, and an empty
                    // parameter dictionary rejects it before anything is copied.
                    PersonalityBase personality = PersonalitiesRepository.CreatePersonality(deviceType);
                    personality.LoadPersonality(PersonalityPath);

                    if (personality.ParametersDictionary.Count == 0)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "PersonamlityFileInvalidContent");
                        return;
                    }

                    // An existing file of the same name is neither overwritten nor added to the
                    // list again. The message flag differs from the other errors, and
                    // SetToDefaultPersonality runs in both cases.
                    if (CopyToPersonalityFolder(targetFileName))
                    {
                        string key = Path.GetFileName(targetFileName);
                        // GetKey is applied to the file name with its extension, the same form the
                        // constructor uses, so scanned and added entries are keyed alike.
                        _personalities[deviceType].Add(new KeyValuePair<string, string>(GetKey(key), version));                       
                    }
                    else
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, false, "PersonalityFileExists", targetFileName);
                    }
                    SetToDefaultPersonality(version);
                }
                else
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "PersonalityVersionInvalid");
                }
                return;
            }            
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true, "PersonalityFileInvalid");
        }

        private bool HasFourNumbers(string version)
        {
            // Splitting on both '.' and ' ' lets a build suffix follow the four numbers. The two
            // spaces from GetVersionBuild produce an empty piece after the fourth number, which is
            // never parsed.
            string[] split = version.Split('.', ' ');
            if (split.Length < 4)
            {
                return false;
            }
            for (int i = 0; i < 4; i++)
            {
                int num;
                if (!int.TryParse(split[i], out num))
                {
                    version = string.Empty;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A hook that subclasses override to select the added version; the base does nothing.
        /// </summary>
        protected virtual void SetToDefaultPersonality(string version)
        {           
        }

        /// <summary>
        /// Checking existence first means File.Copy never fails because the target already exists.
        /// Any other copy error propagates to the caller.
        /// </summary>
        protected bool CopyToPersonalityFolder(string targetFilePath)
        {
            if (!System.IO.File.Exists(targetFilePath))
            {
                System.IO.File.Copy(PersonalityPath, targetFilePath);
                return true;
            }
            return false;
        }

        protected string GetFileNameWithoutPrefix(string fileNameWithoutExtension)
        {
            int index = fileNameWithoutExtension.IndexOf('_');
            // Takes everything after the first '_': "Gold_1.2" has index 4 and length 8, so this
            // is Substring(5, 3), giving "1.2". With no '_' the whole string comes back.
            string fileNameWithoutPrefix = fileNameWithoutExtension.Substring(index + 1, fileNameWithoutExtension.Count() - 1 - index);
            return fileNameWithoutPrefix;
        }

        public string GetVersion(string fileName)
        {
            string version = string.Empty;
            // Only the text between the first and second '_' is used, cut at its first space. A
            // name with no '_' yields an empty string.
            string[] spleted = fileName.Split('_');
            if (spleted.Length > 1)
            {
                version = spleted[1].Split(' ')[0];
            }
            return version;
        }
        
        protected string GetGmasVersion(string fileName)
        {
            string version = string.Empty;
            // Unlike GetVersion, this keeps everything after the first '_', including spaces and
            // later underscores.
            int index = fileName.IndexOf('_');
            if (index != -1)
            {
                version = fileName.Substring(index + 1);
            }            
            return version;
        }

        protected string GetVersionBuild(string fileName, string version)
        {
            // The two spaces between version and build are kept, and HasFourNumbers relies on ' '
            // as a separator to read past them.
            return string.Format("{0}  {1}", version, GetBuild(fileName));
        }

        public string GetBuild(string fileName)
        {
            string build = string.Empty;
            string buildName = string.Empty;
            string[] spleted = fileName.Split('_');
            if (spleted.Length > 1)
            {
                string[] buildSpleted = spleted[1].Split(' ');
                if (buildSpleted.Count() > 1)
                {
                    string versionPart = buildSpleted[1];
                    // The build is read from the second space-separated word of the part after the
                    // first '_', starting at its ninth character.
                    if (versionPart.Length > 8)
                    {
                        build = versionPart.Substring(8);
                        if (build[0] != 'B')
                        {
                            // When that character is not 'B', one more character is dropped.
                            // "abcdefghxB7" gives "xB7" and then "B7".
                            build = build.Substring(1);
                        }

                        // The loop starts at index 1, skipping the leading 'B', and collects
                        // digits until the first non-digit. "B12x" gives "12", which becomes
                        // "B12".
                        for (int i = 1; i < build.Length; i++)
                        {
                            if (!Char.IsDigit(build[i]))
                            {
                                break;
                            }
                            buildName += build[i];
                        }
                        if (!string.IsNullOrWhiteSpace(buildName))
                        {
                            buildName = "B" + buildName;
                        }
                    }
                }
            }
            return buildName;
        }

        /// <summary>
        /// The default key is the file name as given; subclasses may map it to another form.
        /// </summary>
        protected virtual string GetKey(string fileName)
        {
            return fileName;
        }       

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Property names are passed as literal strings, so they must match the property names
        /// exactly for bindings to update.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
