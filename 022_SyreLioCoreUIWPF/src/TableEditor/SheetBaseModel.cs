/*
 * Observable model of a sheet file holding its path, name, dirty flag and last-write time, each
 * raising change notifications when set. Clearing the dirty flag refreshes the last-write time
 * from disk. Save requests are forwarded to whoever subscribed to the SaveEvent delegate.
 */
using System;
using System.IO;
using SyreLio.Core.Base;

namespace SyreLio.Core.UI.WPF.TableEditor
{
    public class SheetBaseModel : ObservableObject
    {
        #region Members

        private string _filePath;
        private string _name;
        private bool _isDirty;
        private DateTime _lastModifiedDateTime;

        /// <summary>
        /// A public delegate field, so outside code can replace the handlers as well as add to
        /// them.
        /// </summary>
        public EventHandler SaveEvent;
        #endregion

        #region Constructor
        public SheetBaseModel()
        {
            // This goes through the property, so a FilePath change notification is raised during
            // construction.
            FilePath = null;
        }
        #endregion

        #region Public Methods
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                // Every time the flag is set to false, even when it was already clean, the
                // timestamp is re-read from the file if it exists. A null or missing path skips
                // the read, because File.Exists returns false for it.
                if ((value == false) && File.Exists(FilePath))
                {
                    LastModifiedDateTime = File.GetLastWriteTime(FilePath);
                }

                if (_isDirty != value)
                {
                    _isDirty = value;
                    RaisePropertyChanged("IsDirty");
                }
            }
        }

        public DateTime LastModifiedDateTime
        {
            get { return _lastModifiedDateTime; }
            set
            {
                if (_lastModifiedDateTime != value)
                {
                    _lastModifiedDateTime = value;
                    RaisePropertyChanged("LastModifiedDateTime");
                }
            }
        }


        public string GetNameWithoutExtension()
        {
            // The name is cut at its first dot, so "report.v2.xlsx" gives "report". A name with no
            // dot is returned whole. A null Name throws.
            int index = Name.IndexOf('.');
            if (index < 0)
                return Name;
            return Name.Substring(0, index);
        }

        public void RasieSaveEvent()
        {
            // The null check stops the call from throwing when no handler is attached. The sender
            // passed is this model.
            if (SaveEvent != null)
            {
                SaveEvent(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
