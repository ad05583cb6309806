/*
 * Reads a parameters XML file into a list of name/version pairs, exposes them through a filterable
 * collection view, and signals a dialog to close. The constructor loads the file, keeps only
 * entries of the requested GMAS kind, and preselects the entry matching the given device name and
 * version. Setting MatchOnly refreshes the view, whose filter compares each entry's version with
 * DeviceVersion. Running CheckParametersFileCommand sets IsCloseDialog, which raises
 * PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using System.Windows.Data;

namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile
{
    public class SelectDeviceToCompareVM : INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Stays null until CheckParametersFileExecute sets it to true.
        /// </summary>
        private Nullable<bool> _isCloseDialog;

        #endregion

        #region Properties
        public List<KeyValuePair<string, string>> DeviceList
        {
            get;
            set;
        }

        public ICollectionView FilteredList
        {
            get;
            set;
        }

        bool matchOnly;
        public bool MatchOnly
        {
            get
            {
                return matchOnly;
            }
            set
            {
                matchOnly = value;
                // Refresh reruns IsMatchVersion over every entry in DeviceList.
                FilteredList.Refresh();
            }
        }
        

        public String SelectedDevice
        {
            get;
            set;
        }

        public String DeviceVersion
        {
            get;
            set;
        }

        public ICommand CheckParametersFileCommand
        {
            get;
            set;
        }
        
       
        public Nullable<bool> IsCloseDialog
        {
            get
            {
                return _isCloseDialog;
            }
            set
            {
                _isCloseDialog = value;
                OnPropertyChanged("IsCloseDialog");
            }
        }
        #endregion

        #region Private methods

        private void CheckParametersFileExecute()
        {
            IsCloseDialog = true;
        }
        #endregion

        #region Ctor

        public SelectDeviceToCompareVM(string fileName, bool isGmas, string deviceName, string deviceVersion)
        {
            DeviceVersion = deviceVersion;
            CheckParametersFileCommand = new RelayCommand(CheckParametersFileExecute);
            DeviceList = new List<KeyValuePair<string, string>>();
            XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the file refers
            // to.
            doc.XmlResolver = null;
            doc.Load(fileName);
            // Only the first Parameters-file element is read; a child lacking a Type, Name or
            // Version attribute makes the InnerText lookups throw.
            foreach (XmlNode item in doc.GetElementsByTagName("Parameters-file")[0].ChildNodes)
            {
                // Keeps an entry only when its GMAS status equals isGmas: with isGmas false, a
                // Type of "GMAS" is skipped and every other Type is added.
                if ((item.Attributes["Type"].InnerText == "GMAS") == isGmas)
                {
                    if (item.Attributes["Type"].InnerText == "GMAS")
                    {
                        AddToDeviceList(item, deviceName, deviceVersion);
                    }
                    else
                    {

                        AddToDeviceList(item, deviceName, deviceVersion);
                    }

                }
            }
            // Built after the loop so the view covers the complete list; the filter set next hides
            // entries only while MatchOnly is true.
            FilteredList = System.Windows.Data.CollectionViewSource.GetDefaultView(DeviceList);
            FilteredList.Filter = IsMatchVersion;
           


        }

        private bool IsMatchVersion(object item)
        {
            KeyValuePair<string, string> keyVal = (KeyValuePair<string, string>)item;
            // With MatchOnly true and DeviceVersion "2.1", ("A","2.1") stays visible and
            // ("B","2.0") is hidden; the version strings must match exactly.
            return (!MatchOnly || keyVal.Value == DeviceVersion);
        }

        private void AddToDeviceList(XmlNode item, string deviceName, string deviceVersion)
        {
            string name = item.Attributes["Name"].InnerText;
            string version = item.Attributes["Version"].InnerText;
            // Name and version must both match exactly; if several entries match, the last one
            // wins, and if none does, SelectedDevice stays null.
            if (deviceName == name)
            {
                if (version == deviceVersion)
                {
                    SelectedDevice = name;
                }
            }

            // Every entry passed in is listed, whether or not it was preselected.
            DeviceList.Add(new KeyValuePair<string, string>(name, version));
        }

        #endregion

        #region Implementation of INotifyPropertyChanged
        
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
