/*
 * Lets the user toggle whether the drive connection port may be changed, and imports a device
 * personality XML file into the application's personalities folder. OpenDialog puts an existing
 * file into PersonalityPath. AddPersonalityFileExecute takes the device type from the name's text
 * up to the first underscore, then hands off to AddPersonalityFile. That method checks the
 * extension and reads a four-number version, requiring GMAS files to be at least 1.1.1. It
 * test-loads the personality and copies the file only if no file of that name exists. Each failure
 * shows an error through the error dispatching service and stops.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Personality;
using log4net;
using GalaSoft.MvvmLight.Command;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class CommunicationSettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Seeded from the shared communication settings in the constructor and written back only
        /// by SaveData; changing it raises no change notification.
        /// </summary>
        private bool _allowChangingDriveConnectionPort;

        private string personalityPath;

        private string name = EASApplicationContext.Instance.CurrentSettingsModel.CommunicationSettings.DisplayName;

        /// <summary>
        /// Each prefix ends with the underscore because it is compared with the file name cut just
        /// after its first underscore.
        /// </summary>
        protected string GmasPersonalityPrefix = "GmasPersonality_";

        protected string TitanPrefix = "Titan_";

        protected string GoldPrefix = "Gold_";

        protected string SimplIQPrefix = "SimplIQ_";

        public CommunicationSettingsViewModel()
        {
            this.AllowChangingDriveConnectionPort = EASApplicationContext.Instance.CurrentSettingsModel.CommunicationSettings.AllowChangingDriveConnectionPort;
            this.OpenDialogCommand = new RelayCommand(this.OpenDialog);
            this.AddPersonalityFileCommand = new RelayCommand(this.AddPersonalityFileExecute);
        }

        public bool AllowChangingDriveConnectionPort
        {
            get
            {
                return _allowChangingDriveConnectionPort;
            }
            set
            {
                _allowChangingDriveConnectionPort = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public void SaveData()
        {
            // The shared flag is written only when the value differs, so saving an unchanged page
            // leaves the shared settings untouched.
            if (EASApplicationContext.Instance.CurrentSettingsModel.CommunicationSettings.AllowChangingDriveConnectionPort != this.AllowChangingDriveConnectionPort)
            {
                EASApplicationContext.Instance.CurrentSettingsModel.CommunicationSettings.AllowChangingDriveConnectionPort = this.AllowChangingDriveConnectionPort;
            }
        }

        public ICommand AddPersonalityFileCommand { get; set; }
        public ICommand OpenDialogCommand { get; set; }

        public string PersonalityPath
        {
            get
            {
                return personalityPath;
            }

            set
            {
                personalityPath = value;
                OnPropertyChanged("PersonalityPath");
            }
        }

        /// <summary>

        /// Add the selected personality file to the Personality folder.

        /// </summary>

        public void AddPersonalityFileExecute()
        {
            // Check if empty.

            if (!string.IsNullOrWhiteSpace(this.personalityPath))
            {
                // Get the bare file name

                string targetFileName;
                // Any exception from Path.GetFileName is reported as an invalid personality file
                // and ends the import.
                try
                {
                    targetFileName = Path.GetFileName(this.personalityPath);
                }
                catch
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.OpenPersonalityFileError, true, "PersonalityFileInvalid");
                    return;
                }

                // Target the Personality folder

                string targetFilePath = Path.Combine(FileSystemUtility.Instance.GetEasPersonalitiesFolder(), targetFileName);

                DeviceType deviceType = DeviceType.Undefined;
                // Keeps the text up to and including the first underscore: "Titan_1.2.3.4.xml"
                // gives "Titan_". A name with no underscore makes IndexOf return -1, so the prefix
                // is empty, matches no branch and reports an invalid name.
                string prefix = targetFileName.Substring(0, targetFileName.IndexOf('_') + 1);

                if (prefix == this.GmasPersonalityPrefix)
                {
                    deviceType = DeviceType.Gmas;
                }
                else if (prefix == this.TitanPrefix)
                {
                    deviceType = DeviceType.Titan;
                }
                else if (prefix == this.GoldPrefix)
                {
                    deviceType = DeviceType.Gold;
                }
                else if (prefix == this.SimplIQPrefix)
                {
                    deviceType = DeviceType.SimplIQ;
                }
                else
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.OpenPersonalityFileError, true, "PersonalityFileInvalidName");
                    return;
                }

                // The bare file name and the full path inside the personalities folder are passed
                // on; AddPersonalityFile names them sourcefileName and targetFileName.
                AddPersonalityFile(targetFileName, targetFilePath, prefix, deviceType);
            }
            else
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.OpenPersonalityFileError, true, "PersonalityFileInvalid");
            }
        }

        /// <summary>

        /// Get the firmware version from the template name

        /// </summary>

        public string GetVersion(string fileName)
        {
            string version = string.Empty;
            string[] strings = fileName.Split('_');
            if (strings.Length > 1)
            {
                version = strings[1].Split(' ')[0];
            }
            return version;
        }

        /// <summary>

        /// Get GMAS firmware version.

        /// </summary>

        protected string GetGmasVersion(string fileName)
        {
            string version = string.Empty;
            // look for the _ which ends the First token - Prefix

            int endOfToken = fileName.IndexOf('_');
            if (endOfToken != -1)
            {
                version = fileName.Substring(endOfToken + 1);
            }

            return version;
        }

        protected string GetVersionBuild(string fileName, string version)
        {
            return string.Format("{0}  {1}", version, GetBuild(fileName));
        }

        /// <summary>

        /// Get the firmware build from the template name.

        /// </summary>

        public string GetBuild(string fileName)
        {
            // Only the second space-separated word after the first underscore is examined, and
            // only when it is longer than eight characters.
            string newBuild = string.Empty;

            string build = string.Empty;

            string[] strings = fileName.Split('_');
            if (strings.Length > 1)
            {
                string[] fileParts = strings[1].Split(' ');
                if (fileParts.Count() > 1)
                {
                    string part1 = fileParts[1];

                    // get new value
                    if (part1.Length > 8)
                    {
                        // The first eight characters are dropped; if the next one is not 'B', one
                        // more is dropped. A nine-character word whose last character is not 'B'
                        // leaves newBuild empty, so the build is empty.
                        newBuild = part1.Substring(8);
                        
                        if (newBuild[0] != 'B')
                        {
                            newBuild = newBuild.Substring(1);
                        }

                        // The character at index 0 is always skipped, and digits are collected
                        // until the first non-digit. For "abcdefghB0045x", newBuild is "B0045x",
                        // digits give "0045", and the result is "B0045". For "abcdefgh-B12", the
                        // '-' is dropped and the result is "B12".
                        for (int i = 1; i < newBuild.Length; i++)
                        {
                            if (!Char.IsDigit(newBuild[i]))
                                break;

                            build += newBuild[i];
                        }

                        // add "B" in if not there already
                        if (!string.IsNullOrWhiteSpace(build))
                        {
                            build = "B" + build;
                        }
                    }
                    
                }
            }

            return build;
        }

        protected string GetFileNameWithoutPrefix(string fileNameWithoutExtension)
        {
            // get target file name without prefix

            int endOfToken = fileNameWithoutExtension.IndexOf('_');
            string targetFilenameWithoutPrefix = fileNameWithoutExtension.Substring(endOfToken + 1, fileNameWithoutExtension.Count() - 1 - endOfToken);

            return targetFilenameWithoutPrefix;
        }
   
        protected bool CopyToPersonalityFolder(string targetFilePath)
        {
            // An existing file is never overwritten; false tells the caller to report that the
            // file already exists. The copy always comes from PersonalityPath, the user's chosen
            // source.
            if (!File.Exists(targetFilePath))
            {
                File.Copy(PersonalityPath, targetFilePath);
                return true;
            }

            return false;
        }

        private void AddPersonalityFile(string sourcefileName, string targetFileName, string prefix, DeviceType deviceType)
        {
            //check extension

            // Get file name without extension
            var targetFileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(targetFileName);

            // sourcefileName is the bare name and targetFileName is the full destination path. The
            // extension check is case-sensitive, so a ".XML" file is rejected.
            if (System.IO.Path.GetExtension(sourcefileName).Equals(".xml") && sourcefileName.StartsWith(prefix))
            {
                // Copy only if the source file exists.

                if (File.Exists(this.personalityPath))
                {
                    string version = this.GetVersion(targetFileNameWithoutExtension);

                    if (prefix == this.GmasPersonalityPrefix) // GMAS is special, it uses its own version string
                    {
                        version = this.GetGmasVersion(targetFileNameWithoutExtension);
                    }
                    else // Titan & Platinum (Gold)
                    {
                        // Get version build
                        version = this.GetVersionBuild(targetFileNameWithoutExtension, version);
                    }

                    // Checked before CheckNumVersion, so the Convert.ToInt32 calls there only see
                    // four numeric parts on this path.
                    if (string.IsNullOrWhiteSpace(version) || !this.HasFourNumbers(version))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.OpenPersonalityFileError, true, "PersonalityFileInvalidName");
                        return;
                    }
                    // Special case for GMAS.
                    // Version 1.1.1 and above.
                    if (deviceType == DeviceType.Gmas && !this.CheckNumVersion(version))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.OpenPersonalityFileError, true, "PersonalityVersionInvalid");
                        return;
                    }

                    // remove prefix and use to parse
                    string targetFilenameWithoutPrefix = this.GetFileNameWithoutPrefix(targetFileNameWithoutExtension);

                    // At any failure:
                    // 1. Show error.
                    // 2. Copy was not performed.

                    // Check the personality can be loaded.

                    // Load personality.

                    PersonalityBase personality = PersonalitiesRepository.CreatePersonality(deviceType);
                    // The personality is test-loaded from the source path before anything is
                    // copied, so a file rejected below never reaches the personalities folder.
                    personality.LoadPersonality(this.PersonalityPath);

                    // A load that yields no parameters counts as invalid content and stops the
                    // import.
                    if (personality.ParametersDictionary.Count == 0)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.OpenPersonalityFileError, true, "PersonamlityFileInvalidContent");
                        return;
                    }

                    // Copy file.
                    if (this.CopyToPersonalityFolder(targetFileName))
                    {

                        targetFileNameWithoutExtension = Path.GetFileName(targetFileName);
                    }
                    else
                    {
                        // Unlike the other errors here, this call passes false and the full target
                        // path as a message argument.
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.OpenPersonalityFileError, false, "PersonalityFileExists", new[] { targetFileName });
                    }
                }
                else
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.OpenPersonalityFileError, true, "PersonalityFileInvalid");
                }
            }
            else
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.OpenPersonalityFileError, true, "PersonalityFileInvalid");
            }
        }

        /// <summary>

        /// Checks that a GMAS personality is version 1.1.1 or up.

        /// </summary>

        private bool CheckNumVersion(string version)
        {
            string[] nums = version.Split('.', ' ');
            // X.X.YBZZZ,  X(1-9), Y (1-9), Z(0-999)

            int[] iNums = new int[4];
            for (int i = 0; i < 4; i++)
            {
                iNums[i] = System.Convert.ToInt32(nums[i]);
            }
            if (iNums[0] < 1)
            {
                return false;
            }

            if (iNums[0] == 1)
            {
                if (iNums[1] < 1)
                {
                    return false;
                }

                if (iNums[1] == 1 && iNums[2] < 1)
                {
                    return false;
                }
            }

            return true;
        }

        protected void OpenDialog()
        {
            string initialFolder = null;
            // The dialog opens at the chosen path if it is a folder, otherwise at its parent
            // folder. GetAttributes throws for a path that no longer exists, and the catch then
            // lets the dialog use its default folder.
            if (!string.IsNullOrEmpty(this.personalityPath))
            {
                try
                {
                    // Set the initial folder to the folder of the file that is being opened
                    if ((File.GetAttributes(this.personalityPath) & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        initialFolder = this.personalityPath;
                    }
                    else
                    {
                        initialFolder = Path.GetDirectoryName(this.personalityPath);
                    }
                }
                catch
                {
                    initialFolder = null;
                }
            }

            var openFileDialog = new OpenFileDialog
            {
                Title = SettingsDialogResources.OpenPersonalityTitle,
                Filter = SettingsDialogResources.PersonalityFilesXmlFilter,
                Multiselect = false,
                InitialDirectory = initialFolder
            };

            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no selection.
            if (openFileDialog.ShowDialog() == true)
            {
                string fileName = openFileDialog.FileName;
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (File.Exists(fileName))
                    {
                        // Only an existing file is stored; the setter raises the change
                        // notification for the bound path box.
                        PersonalityPath = fileName;
                    }
                }
            }
        }

        private bool HasFourNumbers(string version)
        {
            string[] nums = version.Split('.', ' ');
            if (nums.Length < 4)
                return false;

            for (int i = 0; i < 4; i++)
            {
                int val;
                if (!int.TryParse(nums[i], out val))
                {
                    version = string.Empty;
                    return false;
                }
            }

            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
