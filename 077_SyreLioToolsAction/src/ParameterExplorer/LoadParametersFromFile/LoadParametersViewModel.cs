/*
 * Drives a WPF dialog that loads a parameters file for a chosen device type and personality. The
 * device type sets three things that are kept in step: the personality list from the inherited
 * _personalities map, the file-extension filter and a default parameters path. The constructor
 * sets all three for Gmas, and DeviceTypeChangedExecute resets them when the type changes.
 * CheckPersonalityCommandExec reads a description from the chosen file and warns when no
 * personality matches it. The CheckParametersFile override checks the name and the selection
 * before the base check, then turns the selected personality value into a description.
 */
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.Common.EASComponents.Personality;
using GalaSoft.MvvmLight.Command;
using SyreLio.Tools.Model.ParameterExplorer;

namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile
{    
    /// <summary>
    /// load parameters ViewModel
    /// </summary>
    public class LoadParametersViewModel : LoadParametersBaseVM
    {        
        /// <summary>
        /// Key/value pairs for the current device type's personalities; PersonalityPath holds a
        /// value, and CheckParametersFile turns the matching key into a description.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, string>> _personalitiesByDeviceType;

        #region Commands
        /// <summary>
        /// DeviceType Changed Command
        /// </summary>
        public RelayCommand<DeviceType> DeviceTypeChangedCommand { get; set; }
        #endregion
        /// <summary>
        /// Gets or sets Personalities of the device
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> PersonalitiesByDeviceType
        {
            get { return _personalitiesByDeviceType; }
            set
            {
                _personalitiesByDeviceType = value;
                // Raised because the whole collection is replaced on each device-type change, so
                // the bound list must refresh.
                OnPropertyChanged("PersonalitiesByDeviceType");
            }
        }

        private LoadParametersModel _model;

        #region Properties

        /// <summary>
        /// Model object
        /// </summary>
        public LoadParametersModel Model
        {
            get { return _model; }
            set { _model = value; }
        }

        /// <summary>
        /// CheckPersonality Command
        /// </summary>
        public RelayCommand CheckPersonalityCommand { get; set; }

        /// <summary>
        /// Bound to the combobox selection; a value below zero means no personality is chosen and
        /// makes CheckParametersFile fail.
        /// </summary>
        private int _personalityIndex;

        /// <summary>
        /// index of the personality in the combobox
        /// </summary>
        public int PersonalityIndex
        {
            get { return _personalityIndex; }
            set { _personalityIndex = value; }
        }
        
        /// <summary>
        /// Parameters file name
        /// </summary>
        protected override string FileName
        {
            get { return Model.ParametersPath; }
        }

        /// <summary>
        /// Required personality type
        /// </summary>
        public override string RequeredPersonalityType
        {
            // The enum name as text, for example DeviceType.Gmas gives "Gmas".
            get { return Model.DeviceType.ToString(); }
        }
        #endregion Properties
        
        /// <summary>
        /// ctor
        /// </summary>
        public LoadParametersViewModel()
        {
            // The model must exist first, because SetLastVersion below reads Model.DeviceType.
            Model = new LoadParametersModel();
            DeviceTypeChangedCommand = new RelayCommand<DeviceType>(DeviceTypeChangedExecute);
            SetfilterParametersFile(DeviceType.Gmas);
            // The list must be assigned before SetLastVersion, which receives it as its argument.
            PersonalitiesByDeviceType = _personalities[DeviceType.Gmas];
            Model.PersonalityPath =SetLastVersion(PersonalitiesByDeviceType);
            CheckPersonalityCommand = new RelayCommand(CheckPersonalityCommandExec);
        }

        /// <summary>
        /// check the personality of the selected file
        /// </summary>
        public void CheckPersonalityCommandExec()
        {
            // A path that does not name an existing file is skipped with no message.
            if (System.IO.File.Exists(Model.ParametersPath)) //if valid file
            {
                try
                {
                    if (Model.DeviceType == DeviceType.Gmas)
                    {
                        XmlDocument xml = new XmlDocument();
                        // With no resolver, external resources that the XML refers to are not
                        // fetched while loading.
                        xml.XmlResolver = null;
                        xml.Load(Model.ParametersPath);

                        // A file without a "root" element leaves root1 null; the exception that
                        // follows is caught below and reported as FailedToLoadFile.
                        XmlNode root1 = xml.SelectSingleNode("root");

                        string description = CommonFunctions.GetFileDescription(root1.SelectSingleNode("FILE_DESCRIPTION"));

                        MaestroPersonality personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Gmas, description) as MaestroPersonality;
                        // An unknown description only warns, with the flag false, while any
                        // exception while reading the file is reported with the flag true.
                        if (personality == null)
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(
                                                                                MessageCategoryEnum.LoadParameters,
                                                                                false,
                                                                                "UsedDefaultPersonality");
                        }
                    }
                    else  //CME  SIMPLEIQ
                    {
                        string lineToRead;
                        // Only the first line is read; an empty file makes lineToRead null, so
                        // Split throws and the catch reports it.
                        StreamReader myStreamReader = new StreamReader(Model.ParametersPath);
                        lineToRead = myStreamReader.ReadLine();
                        myStreamReader.Close();
                        // Keeps the trimmed text between the first and second colon; a line with
                        // no colon has no index 1 and the catch reports it. Example: "Product: AB
                        // CD-1" gives "AB CD-1".
                        string productDescription = lineToRead.Split(':')[1].TrimStart().TrimEnd();
                        // Drops the first word: for "AB CD-1" the space is at 2, index is 3 and
                        // the result is "CD-1"; with no space IndexOf gives -1, index is 0 and the
                        // whole text stays.
                        int index = productDescription.IndexOf(" ") + 1;
                        productDescription = productDescription.Substring(index, productDescription.Length - index);

                        DrivePersonalityModel personality = PersonalitiesRepository.Instance.GetPersonality(Model.DeviceType, productDescription) as DrivePersonalityModel;
                        if (personality == null)
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(
                                                                                MessageCategoryEnum.LoadParameters,
                                                                                false,
                                                                                "UsedDefaultPersonality");
                        } 
                    }

                }
                catch
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(
                                                                        MessageCategoryEnum.LoadParameters,
                                                                        true,
                                                                        "FailedToLoadFile");
                }
            }
        }

        /// <summary>
        /// Device Type changed executed
        /// </summary>
        /// <param name="deviceType">new device Type</param>
        public void DeviceTypeChangedExecute(DeviceType deviceType)
        {
            // The list and its last version come from Model.DeviceType, while the filter and the
            // default path below come from the argument.
            if (_personalities.ContainsKey(Model.DeviceType))
            {
                PersonalitiesByDeviceType = _personalities[Model.DeviceType];
                Model.PersonalityPath = SetLastVersion(PersonalitiesByDeviceType);
                SetfilterParametersFile(deviceType);

                //reset parameterFile
                switch (deviceType)
                {
                    // Each type takes its default parameters path from the model; Emsk and Ecat
                    // share the drive default, and any other type keeps the current path.
                    case DeviceType.Gmas:
                        Model.ParametersPath = Model.DefaultGmasParametersPath;
                 
                        break;

                    case DeviceType.Emsk:
                    case DeviceType.Ecat:
                        Model.ParametersPath = Model.DefaultDriveParametersPath;
                        break;

                    case DeviceType.SimpliQ:
                        Model.ParametersPath = Model.DefaultDriveSimpliqParametersPath;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // A type missing from the map clears the list; the filter, the parameters path and
                // PersonalityPath stay as they were.
                PersonalitiesByDeviceType = null;
            }
        }

        /// <summary>
        /// Set Filter and browser parameters file
        /// </summary>
        /// <param name="deviceType">device Type</param>
        private void SetfilterParametersFile(DeviceType deviceType)
        {
            // Emsk and Ecat share .gprm, and any other type leaves the previous filter in place.
            switch (deviceType)
            {      
                case DeviceType.Gmas:
                    _filterParametersFile = ".mprm";
                   
                    break;

                case DeviceType.Emsk:
                case DeviceType.Ecat:
                    _filterParametersFile = ".gprm";
                    break;
              

                case DeviceType.SimpliQ:
                    _filterParametersFile = ".sprm";
                    break;

                default:
                    break;
            }
            // Raised in every case, including the default branch that changes nothing.
            OnPropertyChanged("FilterParametersFile");
        }

        /// <summary>
        /// Set the last vesion in the combobox
        /// </summary>
        /// <param name="PersonalitiesByDeviceType"></param>
        /// <returns></returns>
        private string SetLastVersion(ObservableCollection<KeyValuePair<string,string>> PersonalitiesByDeviceType)
        {
            // ToDictionary throws on duplicate keys; only the values go to the repository, which
            // picks the last version for Model.DeviceType.
            var dictionary = PersonalitiesByDeviceType.ToDictionary(x => x.Key, x => x.Value);
            List<string> values = dictionary.Values.ToList();
            string version = PersonalitiesRepository.Instance.GetLastVersionPersonality(values, Model.DeviceType);
            return version;
        }

        /// <summary>
        /// Adjust PersonalityPath for last personality Version  
        /// </summary>
        /// <param name="version">version</param>
        protected override void SetToDefaultPersonality(string version)
        {
            // Stores the given version as the selected personality value.
            Model.PersonalityPath = version;
        }

        /// <summary>
        /// check Parameters File
        /// </summary>
        protected override bool CheckParametersFile()
        {
            try
            {
                // Called only for its exception: a path the call rejects is reported as
                // InvalidFileName and ends the check.
                Path.GetExtension(Model.ParametersPath);
            }
            catch 
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(
                                                         MessageCategoryEnum.LoadParameters,
                                                         true,
                                                         "InvalidFileName",
                                                         null);
                return false;      
            }

            // Checked before the base check, so the base check runs only when a personality is
            // selected.
            if (PersonalityIndex < 0) //user pressed ok without selecting a personality
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(
                    MessageCategoryEnum.LoadParameters,
                    true,
                    "InvalidPersonality",
                    null);
                return false;
            }

            if (!base.CheckParametersFile())
                return false;

            // Finds the pair whose value matches and strips directory and extension from its key,
            // then GetFileNameWithoutPrefix trims it; with no match the default pair has a null
            // key and the description is null.
            if (!string.IsNullOrEmpty(Model.PersonalityPath))
            {
                string description = Path.GetFileNameWithoutExtension(PersonalitiesByDeviceType.FirstOrDefault(x => x.Value == Model.PersonalityPath).Key);
                Model.PersonalityPath = GetFileNameWithoutPrefix(description);
                PersonalitiesRepository.Instance.GetPersonality(Model.DeviceType, Model.PersonalityPath);              
            }
            // Every check passed; an empty PersonalityPath skips the conversion but still
            // succeeds.
            return true;
        }
    }
}
