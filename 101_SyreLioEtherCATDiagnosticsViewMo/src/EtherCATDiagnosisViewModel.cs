/*
 * Builds read-only property-grid items for EtherCAT diagnostics, and a bindable row type for a
 * grid of slaves. DiagnosticPort and GeneralDiagnostic each create a fixed set of PropItem entries
 * that share one category and are marked read-only. Each then gathers those items into its List
 * collection in a set order. The items are public fields, so code that fills in values reaches the
 * same instances the List exposes. SlaveGridRow holds one slave's name, position, state and
 * per-port counters as properties that raise PropertyChanged only when a value actually changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.EtherCATDiagnostics.ViewModel.Properties;

namespace SyreLio.EtherCATDiagnostics.ViewModel
{
    /// <summary>
    /// Groups the read-only counters for one port; each instance owns its own items and List, so
    /// two ports never share an item.
    /// </summary>
    public class DiagnosticPort
    {
        /// <summary>
        /// Set in the constructor rather than inline; it is null only until the constructor body
        /// runs.
        /// </summary>
        public ObservableCollection<IPropItem> List;

        /// <summary>
        /// Name is a fixed string, while Category and DisplayName come from Resources; the display
        /// text follows Resources, and Name does not.
        /// </summary>
        public IPropItem PortName = new PropItem<string>
        {
            Category = Resources.PortDiagnosticCategory,
            DisplayName = Resources.PortName,
            IsReadOnly = true,
            Name = "PortName",
            Type = EPropertyType.String
        };

        /// <summary>
        /// The generic argument and Type both say byte, so a value for this item must fit 0 to 255.
        /// </summary>
        public IPropItem RxErrors = new PropItem<byte>
        {
            Category = Resources.PortDiagnosticCategory,
            DisplayName = Resources.RxErrors,
            IsReadOnly = true,
            Name = "RxErrors",
            Type = EPropertyType.Byte
        };

        public IPropItem LostLinks = new PropItem<byte>
        {
            Category = Resources.PortDiagnosticCategory,
            DisplayName = Resources.LostLinks,
            IsReadOnly = true,
            Name = "LostLinks",
            Type = EPropertyType.Byte
        };

        public IPropItem InvalidFrames = new PropItem<byte>
        {
            Category = Resources.PortDiagnosticCategory,
            DisplayName = Resources.InvalidFrames,
            IsReadOnly = true,
            Name = "InvalidFrames",
            Type = EPropertyType.Byte
        };

        /// <summary>
        /// Same shape as the other counters: byte-typed, read-only, in the port category.
        /// </summary>
        public IPropItem ForwardedRXError = new PropItem<byte>
        {
            Category = Resources.PortDiagnosticCategory,
            DisplayName = Resources.ForwardedRXError,
            IsReadOnly = true,
            Name = "ForwardedRXError",
            Type = EPropertyType.Byte
        };

        /// <summary>
        /// Field initializers run before this body, so every item already exists when it is added
        /// below.
        /// </summary>
        public DiagnosticPort()
        {
            // A new collection per instance; the five items below are the only entries, and
            // ObservableCollection keeps them in this order.
            List = new ObservableCollection<IPropItem>();
            List.Add(PortName);
            List.Add(RxErrors);
            List.Add(LostLinks);
            List.Add(InvalidFrames);
            List.Add(ForwardedRXError);

        }
    }

    /// <summary>
    /// Holds the slave-wide status items; every item here uses GeneralDiagnosticsCategory, unlike
    /// DiagnosticPort's port category.
    /// </summary>
    public class GeneralDiagnostic
    {
        public ObservableCollection<IPropItem> List;

        /// <summary>
        /// The field name, the Name string and the DisplayName resource are three separate values;
        /// lookups by Name must use the string exactly as written here.
        /// </summary>
        public IPropItem onlinePosition = new PropItem<int>
        {
            Category = Resources.GeneralDiagnosticsCategory,
            DisplayName = Resources.OnlinePosition,
            IsReadOnly = true,
            Name = "OnlinePostion",
            Type = EPropertyType.Byte
        };

        public IPropItem offlineProp = new PropItem<string>
        {
            Category = Resources.GeneralDiagnosticsCategory,
            DisplayName = Resources.Offline,
            IsReadOnly = true,
            Name = "Offline",
            Type = EPropertyType.String
        };

        /// <summary>
        /// The state-related items from here on are string-typed, so their values are shown as text
        /// and not as numbers.
        /// </summary>
        public IPropItem WrongEtherCATState = new PropItem<string>
        {
            Category = Resources.GeneralDiagnosticsCategory,
            DisplayName = Resources.WrongEtherCATState,
            IsReadOnly = true,
            Name = "WrongEtherCATState",
            Type = EPropertyType.String
        };

        public IPropItem EtherCATStateNotConfigured = new PropItem<string>
        {
            Category = Resources.GeneralDiagnosticsCategory,
            DisplayName = Resources.EtherCATStateNotConfigured,
            IsReadOnly = true,
            Name = "EtherCATStateNotConfigured",
            Type = EPropertyType.String
        };

        public IPropItem WrongDeviceType = new PropItem<string>
        {
            Category = Resources.GeneralDiagnosticsCategory,
            DisplayName = Resources.WrongDeviceType,
            IsReadOnly = true,
            Name = "WrongDeviceType",
            Type = EPropertyType.String
        };

        public IPropItem InitializationFailed = new PropItem<string>
        {
            Category = Resources.GeneralDiagnosticsCategory,
            DisplayName = Resources.InitializationFailed,
            IsReadOnly = true,
            Name = "InitializationFailed",
            Type = EPropertyType.String
        };

        public IPropItem MailboxInitializationFailed = new PropItem<string>
        {
            Category = Resources.GeneralDiagnosticsCategory,
            DisplayName = Resources.MailboxInitializationFailed,
            IsReadOnly = true,
            Name = "MailboxInitializationFailed",
            Type = EPropertyType.String
        };

        public IPropItem ECATProcessingUnitError = new PropItem<string>
        {
            Category = Resources.GeneralDiagnosticsCategory,
            DisplayName = Resources.ECATProcessingUnitError,
            IsReadOnly = true,
            Name = "ECATProcessingUnitError",
            Type = EPropertyType.Byte
        };

        public IPropItem PDIErrorCounter = new PropItem<string>
        {
            Category = Resources.GeneralDiagnosticsCategory,
            DisplayName = Resources.PDIErrorCounter,
            IsReadOnly = true,
            Name = "PDIErrorCounter",
            Type = EPropertyType.Byte
        };

        /// <summary>
        /// Adds nine items; a field declared here but left out of the list below would exist
        /// without appearing in List.
        /// </summary>
        public GeneralDiagnostic()
        {
            // Only the items added below are shown.
            List = new ObservableCollection<IPropItem>();
            List.Add(onlinePosition);
            List.Add(offlineProp);
            List.Add(WrongEtherCATState);
            List.Add(EtherCATStateNotConfigured);
            List.Add(WrongDeviceType);
            List.Add(InitializationFailed);
            List.Add(MailboxInitializationFailed);
            List.Add(ECATProcessingUnitError);
            List.Add(PDIErrorCounter);
        }
    }

    /// <summary>
    /// One slave per row; each setter compares first, so assigning an equal value raises no event
    /// and a bound view does not redraw for it.
    /// </summary>
    public class SlaveGridRow : INotifyPropertyChanged
    {
        private string _name;
        /// <summary>
        /// Writing this field directly bypasses the Position setter, so no PropertyChanged is
        /// raised for such a change.
        /// </summary>
        public int _position;
        private EtherCATState _state;
        /// <summary>
        /// The port counters are kept as strings, so the row shows whatever text it is given and
        /// does no numeric formatting or range checks.
        /// </summary>
        private string _lostLinkErrorsPort0;
        private string _lostLinkErrorsPort1;
        private string _invalidFramesPort0;
        private string _invalidFramesPort1;
        private string _rxErrorsPort0;
        private string _rxErrorsPort1;

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // String != compares contents; for example, setting Name to "Drive1" twice raises
                // PropertyChanged once, on the first assignment only.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        public int Position
        {
            get
            {
                return _position;
            }

            set
            {
                if (_position != value)
                {
                    _position = value;
                    // The name passed must match the property name exactly, or listeners looking
                    // for "Position" will not react.
                    OnPropertyChanged("Position");
                }
            }
        }

        public EtherCATState State
        {
            get
            {
                return _state;
            }

            set
            {
                // Compared with the type's != operator; an unchanged state raises nothing.
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        public string LostLinkErrorsPort0
        {
            get
            {
                return _lostLinkErrorsPort0;
            }

            set
            {
                if (_lostLinkErrorsPort0 != value)
                {
                    _lostLinkErrorsPort0 = value;
                    OnPropertyChanged("LostLinkErrorsPort0");
                }
            }
        }

        public string LostLinkErrorsPort1
        {
            get
            {
                return _lostLinkErrorsPort1;
            }

            set
            {
                if (_lostLinkErrorsPort1 != value)
                {
                    _lostLinkErrorsPort1 = value;
                    OnPropertyChanged("LostLinkErrorsPort1");
                }
            }
        }

        public string InvalidFramesPort0
        {
            get
            {
                return _invalidFramesPort0;
            }

            set
            {
                if (_invalidFramesPort0 != value)
                {
                    _invalidFramesPort0 = value;
                    OnPropertyChanged("InvalidFramesPort0");
                }
            }
        }

        public string InvalidFramesPort1
        {
            get
            {
                return _invalidFramesPort1;
            }

            set
            {
                if (_invalidFramesPort1 != value)
                {
                    _invalidFramesPort1 = value;
                    OnPropertyChanged("InvalidFramesPort1");
                }
            }
        }

        public string RxErrorsPort0
        {
            get
            {
                return _rxErrorsPort0;
            }

            set
            {
                if (_rxErrorsPort0 != value)
                {
                    _rxErrorsPort0 = value;
                    OnPropertyChanged("RxErrorsPort0");
                }
            }
        }

        public string RxErrorsPort1
        {
            get
            {
                return _rxErrorsPort1;
            }

            set
            {
                if (_rxErrorsPort1 != value)
                {
                    _rxErrorsPort1 = value;
                    OnPropertyChanged("RxErrorsPort1");
                }
            }
        }

        /// <summary>
        /// Leaves all strings null, _position 0 and _state at its default until the setters are
        /// used.
        /// </summary>
        public SlaveGridRow()
        {}

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Null while nothing is subscribed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so code outside the row can also signal a change for any name; the null check
        /// avoids invoking the event when no listener is attached, which would throw a
        /// NullReferenceException.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

        }
        #endregion
    }
}
