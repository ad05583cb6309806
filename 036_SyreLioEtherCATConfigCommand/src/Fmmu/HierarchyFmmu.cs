/*
 * Holds one node of a tree of process data entries, keeping most fields as strings and child nodes
 * in an untyped list. Only Value, Alias and NewValue raise PropertyChanged when set, so bound
 * views follow changes to those three alone.
 */
using System;
using System.Collections;
using System.ComponentModel;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Core;

namespace SyreLio.EtherCATConfig.Command.Fmmu
{
    public class HierarchyFmmu : INotifyPropertyChanged
    {
        private static readonly Common.Logging.ILog Log = Common.Logging.LogManager.GetLogger(typeof(HierarchyFmmu));

        public EtherCATConfigToolModel EtherCATToolModel { get; set; }

        public string Index { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string BitSize { get; set; }
        public string BitOfsset { get; set; }
        /// <summary>
        /// Children is an untyped IList, so this class does not fix the type of its items.
        /// </summary>
        public IList Children { get; set; }

        public string VarOffset { get; set; }
        public string InOutput { get; set; }
        /// <summary>
        /// PiOffset is the only numeric field, while the sizes and offsets above are kept as
        /// strings.
        /// </summary>
        public int PiOffset { get; set; }


        private string _svalue;
        public string Value
        {
            get
            {
                return _svalue;
            }
            set
            {
                // The event fires on every set, even when the new value equals the old one.
                _svalue = value;
                OnPropertyChanged("Value");
            }
        }

        private string _alias;
        public string Alias
        {
            get
            {
                return _alias;
            }
            set
            {
                _alias = value;
                OnPropertyChanged("Alias");
            }
        }

        private string _newValue;
        public string NewValue
        {
            get
            {
                return _newValue;
            }
            set
            {
                _newValue = value;
                OnPropertyChanged("NewValue");
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // A handler that throws is logged here instead of failing the property setter that
            // raised the event.
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }
        #endregion INotifyPropertyChanged

    }
}
