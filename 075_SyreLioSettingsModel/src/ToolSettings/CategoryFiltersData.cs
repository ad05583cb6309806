/*
 * Holds one named on/off filter entry that XML serialization stores as two attributes. Every
 * property set raises PropertyChanged so bound views refresh. Clone builds a fresh instance from
 * the two values, and none of the original's subscribers are carried over.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Common.Logging;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class CategoryFiltersData : INotifyPropertyChanged
    {
        #region Logging

        private static readonly ILog Log = LogManager.GetLogger(typeof(EventFiltersData));

        #endregion

        #region PROPERTY
        [XmlAttribute]
        public string NameEvent
        {
            get { return _nameEvent; }
            set
            {
                // Notification is raised on every assignment, even when the value is unchanged.
                _nameEvent = value;
                OnPropertyChanged("NameEvent");
            }
        }
        [XmlAttribute]
        public bool SelectEvent
        {
            get { return _selectEvent; }
            set
            {
                _selectEvent = value;
                OnPropertyChanged("SelectEvent");
            }
        }
        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild instances from XML.
        /// </summary>
        public CategoryFiltersData()
        {

        }

        public CategoryFiltersData(string name, bool select)
        {
            NameEvent = name;
            SelectEvent = select;
        }
        #endregion

        #region PUBLIC EVENT HANDLERS
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region PUBLIC METHODS
        public CategoryFiltersData Clone()
        {
            // The setters run here, but the new object has no PropertyChanged handlers yet, so
            // nothing is raised.
            return new CategoryFiltersData(NameEvent, SelectEvent);


        }
        #endregion
        #region PRIVATE METHODS
        private void OnPropertyChanged(string name)
        {
            // A handler that throws is logged and swallowed, so the property assignment itself
            // still completes.
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }
        #endregion

        #region PRIVATE FIELDS
        private string _nameEvent;
        private bool _selectEvent;
        #endregion
    }
}
