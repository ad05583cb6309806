/*
 * Holds the diagnostic view of one EtherCAT master: a fixed set of read-only property-grid items
 * for connection and master parameters, the current master state and slave count, two
 * communication-statistics objects and a list of slave models. The constructor builds the ordered
 * property list and creates the statistics objects. Callers then push data in: SetMasterStateInfo
 * copies a MasterMain's values into the items and raises MasterStateListChangedEvent. InitSlaves
 * replaces the slave list between a pre-change and a post-change event. The NumberOfSlaves and
 * MasterState setters notify listeners only when the stored value actually differs.
 */
using System;
using Common.Logging;
using System.Collections.Generic;


using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATDiagnostics.Model.Properties;
using DraleLix.GMAS.MMCLibDotNET;
using System.Collections.ObjectModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.EtherCATDiagnostics.Model
{
    public class MasterModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MasterModel));

        #region Properites
        /// <summary>
        /// Every item below is marked IsReadOnly, so the grid only displays these values. The
        /// generic argument fixes what SetValue should receive, which is why SetMasterStateInfo
        /// converts some source values to strings first. Name is the fixed identifier of the item,
        /// and DisplayName and Category come from localized resources.
        /// </summary>
        public IPropItem hostNameProperty = new PropItem<string>()
        {
            Category = Resources.ConnectionSettingsCategory,
            DisplayName = Resources.HostName,
            IsReadOnly = true,
            Name = "HostName",
            Type = EPropertyType.Button
        };

        public IPropItem portNumberProperty = new PropItem<string>()
        {
            Category = Resources.ConnectionSettingsCategory,
            DisplayName = Resources.PortNumber,
            IsReadOnly = true,
            Name = "PortNumber",
            Type = EPropertyType.Button
        };

        public IPropItem masterNameProperty = new PropItem<string>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.MasterName,
            IsReadOnly = true,
            Name = "MasterName",
            Type = EPropertyType.Button
        };

        public IPropItem networkCardProperty = new PropItem<string>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.NetworkCard,
            IsReadOnly = true,
            Name = "NetworkCard",
            Type = EPropertyType.Button
        };

        public IPropItem enableRedundancyProperty = new PropItem<string>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.EnableRedundancy,
            IsReadOnly = true,
            Name = "EnableRedundancy",
            Type = EPropertyType.Button
        };

        public IPropItem redundancyCardProperty = new PropItem<string>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.RedundancyCard,
            IsReadOnly = true,
            Name = "RedundancyCard",
            Type = EPropertyType.Button
        };

        /// <summary>
        /// The only item typed as the EtherCATState enum, shown with a combobox editor rather than
        /// as text.
        /// </summary>
        public IPropItem initialMasterStateProperty = new PropItem<EtherCATState>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.InitialMasterState,
            IsReadOnly = true,
            Name = "InitialMasterState",
            Type = EPropertyType.Combobox
        };

        /// <summary>
        /// The remaining items hold ints and use a numeric text editor.
        /// </summary>
        public IPropItem cycleTimeProperty = new PropItem<int>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.CycleTime,
            IsReadOnly = true,
            Name = "CycleTime",
            Type = EPropertyType.NumericText
        };

        public IPropItem mailboxCycleTimeProperty = new PropItem<int>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.MailboxCycleTime,
            IsReadOnly = true,
            Name = "MailboxCycleTime",
            Type = EPropertyType.NumericText
        };

        public IPropItem autoRecoveryTimeoutProperty = new PropItem<int>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.AutoRecoveryTimeout,
            IsReadOnly = true,
            Name = "AutoRecoveryTimeout",
            Type = EPropertyType.NumericText
        };

        public IPropItem processImageDisplayPeriodProperty = new PropItem<int>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.ProcessImageDisplayPeriod,
            IsReadOnly = true,
            Name = "ProcessImageDisplayPeriod",
            Type = EPropertyType.NumericText
        };

        public IPropItem statisticsDisplayPeriodProperty = new PropItem<int>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.StatisticsDisplayPeriod,
            IsReadOnly = true,
            Name = "StatisticsDisplayPeriod",
            Type = EPropertyType.NumericText
        };

        public IPropItem ethernetFrameMaxSizeProperty = new PropItem<int>()
        {
            Category = Resources.MasterParametersCategory,
            DisplayName = Resources.EthernetFrameMaxSize,
            IsReadOnly = true,
            Name = "EthernetFrameMaxSize",
            Type = EPropertyType.NumericText
        };
        #endregion

        #region Ctors
        public MasterModel()
        {
            // Order matters: the list must exist before anything calls SetMasterStateInfo or reads
            // MasterStateList, and the statistics objects are created after it.
            BuildStateInfoList();
            InitDiagnosticInfo();
        }
        #endregion

        /// <summary>
        /// Creates a new collection and adds the thirteen property items in display order, so the
        /// first entry is the host name item. The items are the same instances held in the fields,
        /// so a later SetValue on a field shows up through the list without re-adding it.
        /// </summary>
        private void BuildStateInfoList()
        {
            try
            {
                MasterStateList = new ObservableCollection<IPropItem>();
                
                MasterStateList.Add(hostNameProperty);
                MasterStateList.Add(portNumberProperty);
                MasterStateList.Add(masterNameProperty);
                MasterStateList.Add(networkCardProperty);
                MasterStateList.Add(enableRedundancyProperty);
                MasterStateList.Add(redundancyCardProperty);
                MasterStateList.Add(initialMasterStateProperty);
                MasterStateList.Add(cycleTimeProperty);
                MasterStateList.Add(mailboxCycleTimeProperty);
                MasterStateList.Add(autoRecoveryTimeoutProperty);
                MasterStateList.Add(processImageDisplayPeriodProperty);
                MasterStateList.Add(statisticsDisplayPeriodProperty);
                MasterStateList.Add(ethernetFrameMaxSizeProperty);
                
                
            }
            catch (Exception)
            {
                // An exception here is only logged with fixed text and not rethrown, so
                // construction continues even if the list was left partly filled.
                Log.Error("BuildTreeDiagnostic");

            }
        }

        /// <summary>
        /// Expects a non-null TargetInfo, because its first member access throws
        /// NullReferenceException otherwise. Each value is written into its matching item. Port
        /// number and the redundancy flag are converted with ToString because those items are typed
        /// as string.
        /// </summary>
        public void SetMasterStateInfo(MasterMain TargetInfo)
        {
            hostNameProperty.SetValue(TargetInfo.HostName);
            var portnumber = Convert.ToString(MasterStateList[0].GetValue());

            cycleTimeProperty.SetValue(TargetInfo.CycleTime);
            mailboxCycleTimeProperty.SetValue(TargetInfo.MailboxCycleTime);

            portNumberProperty.SetValue(TargetInfo.PortNumber.ToString());
            masterNameProperty.SetValue(TargetInfo.MasterName);
            networkCardProperty.SetValue(TargetInfo.NetworkCard);
            
            enableRedundancyProperty.SetValue(TargetInfo.EnableRedundancy.ToString());
            
            // A null or empty redundancy card is replaced with the localized N/A text. This writes
            // back into the caller's TargetInfo object, not just into the displayed item.
            if (string.IsNullOrEmpty(TargetInfo.RedundancyCard))
            {
                TargetInfo.RedundancyCard = Resources.N_A;
            }
            
            redundancyCardProperty.SetValue(TargetInfo.RedundancyCard);
            
            initialMasterStateProperty.SetValue( TargetInfo.InitialMasterState);
            autoRecoveryTimeoutProperty.SetValue(TargetInfo.AutoRecoveryTimeout);
            processImageDisplayPeriodProperty.SetValue(TargetInfo.ProcessImageDisplayPeriod);
            statisticsDisplayPeriodProperty.SetValue(TargetInfo.StatisticsDisplayPeriod);
            ethernetFrameMaxSizeProperty.SetValue(TargetInfo.EthernetFrameMaxSize);
           
            // Raised only after every item has been set, so a subscriber refreshing the grid sees
            // a complete set of values.
            if (MasterStateListChangedEvent != null)
            {
                MasterStateListChangedEvent(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Public so a caller can reset the diagnostics by swapping in fresh statistics objects.
        /// The two properties always get separate instances, never a shared one.
        /// </summary>
        public void InitDiagnosticInfo()
        {
            StCommstatisticsEx = new MMCComStatisticsEx();
            StCommstatisticsEx2 = new MMCComStatisticsEx();
        }
        /// <summary>
        /// Builds a brand-new list of default SlaveModel objects, so earlier instances are dropped.
        /// Zero or a negative count gives an empty list because the loop body never runs. For
        /// example, passing 3 yields three new slaves. NumberOfSlaves is not updated here and must
        /// be set separately.
        /// </summary>
        public void InitSlaves(int NumberOfSlaves)
        {
            try
            {
                // The pre-change event fires while SlavesList still refers to the old list, so
                // handlers can detach from the old slaves. The post-change event fires once the
                // new list is filled.
                if (SlaveListPreChangedEvent != null)
                {
                    SlaveListPreChangedEvent(this, EventArgs.Empty);
                }
                SlavesList = new List<SlaveModel>();

                for (int indx = 0; indx < NumberOfSlaves; indx++)
                {
                    SlavesList.Add(new SlaveModel());
                }
                if (SlaveListPostChangedEvent != null)
                {
                    SlaveListPostChangedEvent(this, EventArgs.Empty);
                }
            }
            catch (Exception)
            {
                // If an exception is thrown, it is logged without rethrowing. When that happens
                // before the post-change event, listeners that got the pre-change event never
                // receive the matching post event.
                Log.Error("InitSlaves");

            }
        }

        public MaestroTargetModel Target;
        public List<SlaveModel> SlavesList;
        /// <summary>
        /// EtherCAT Master State list of peroperyies
        /// </summary>
        private ObservableCollection<IPropItem> _masterStateList;
        /// <summary>
        /// Gets or Sets the Master list of peroperyies that the master contains
        /// </summary>
        public ObservableCollection<IPropItem> MasterStateList
        {
            get { return _masterStateList; }
            set { _masterStateList = value; }
        }

        private uint _numberOfSlaves;
        /// <summary>
        /// Setting the same value again is silent. Only a real change stores the value and raises
        /// NumberOfSlavesChangedEvent, starting from the default of 0.
        /// </summary>
        public uint NumberOfSlaves
        {
            get { return _numberOfSlaves; }
            set
            {
                if (_numberOfSlaves != value)
                {
                    _numberOfSlaves = value;
                    if (NumberOfSlavesChangedEvent != null)
                    {
                        NumberOfSlavesChangedEvent(this, EventArgs.Empty);
                    }
                }
            }
        }

        private byte _masterState;
        /// <summary>
        /// Follows the same rule as NumberOfSlaves: MasterStateChangedEvent is raised only when the
        /// new byte differs from the stored one.
        /// </summary>
        public byte MasterState
        {
            get { return _masterState; }
            set
            {
                if (_masterState != value)
                {
                    _masterState = value;
                    if (MasterStateChangedEvent != null)
                    {
                        MasterStateChangedEvent(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Created by InitDiagnosticInfo. Until that runs, this and the second statistics property
        /// are null.
        /// </summary>
        public MMCComStatisticsEx StCommstatisticsEx { get; set; }

        public MMCComStatisticsEx StCommstatisticsEx2 { get; set; }

        public event EventHandler MasterStateChangedEvent;

        public event EventHandler MasterDiagnosticStateChangedEvent;

        /// <summary>
        /// Copies the delegate to a local first, so a subscriber removing itself between the null
        /// check and the call cannot cause a null invocation. It is virtual, so a derived model can
        /// change how the event is raised.
        /// </summary>
        public virtual void FireMasterDiagnosticStateChangedEvent()
        {
            EventHandler handler = MasterDiagnosticStateChangedEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler NumberOfSlavesChangedEvent;

        public event EventHandler SendErrorChangedEvent;

        public event EventHandler ParseErrorsCounterChanged;

        public event EventHandler WrongWorkingCounterChanged;

        public event EventHandler ReceiveErrorsChangedEvent;

        /// <summary>
        /// Paired with SlaveListPostChangedEvent. InitSlaves raises both around replacing
        /// SlavesList.
        /// </summary>
        public event EventHandler SlaveListPreChangedEvent;

        public event EventHandler SlaveListPostChangedEvent;

        /// <summary>
        /// Raised at the end of SetMasterStateInfo once all property items hold the new values.
        /// </summary>
        public event EventHandler MasterStateListChangedEvent;
    }
}
