/*
 * Holds one node of a named, indexed, typed entry tree with string-valued data, exposing nested
 * entries through Children. Only the decimal and hex value setters raise PropertyChanged, so bound
 * views refresh on those two alone; handler exceptions are logged rather than thrown back to the
 * setter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Common.Logging;


namespace SyreLio.EtherCATConfig.Model
{
    public class HierarchyMailboxCoE : INotifyPropertyChanged
    {
        private string _flags;
        private string _valueInDec;
        private string _valueInHex;

        public string Name { get; set; }
        public string Index { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Setting Flags raises no change notification, so a bound view keeps showing the old
        /// flags.
        /// </summary>
        public string Flags
        {
            get { return _flags; }
            set
            {
                _flags = value;
            }
        }

        public string DefData { get; set; }

        /// <summary>
        /// Stored independently of ValueInHex; setting one does not update the other.
        /// </summary>
        public string ValueInDec
        {
            get { return _valueInDec; }
            set
            {
                _valueInDec = value;

                OnPropertyChanged("ValueInDec");
            }
        }

        public string ValueInHex
        {
            get { return _valueInHex; }
            set
            {
                _valueInHex = value;

                OnPropertyChanged("ValueInHex");
            }
        }

        /// <summary>
        /// Non-generic IList, so the type of child elements is not enforced.
        /// </summary>
        public IList Children { get; set; }
        public EtherCATConfigToolModel EtherCATToolModel { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private static readonly ILog Log = LogManager.GetLogger(typeof(HierarchyMailboxCoE));

        /// <summary>
        /// If one subscriber throws, the subscribers after it are not invoked.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }
    }
}
