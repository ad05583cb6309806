/*
 * Keeps one EtherCAT slave's identity as read-only property-grid items and its latest diagnostic
 * values, and raises events when those values change. The constructor puts the six items into
 * SlaveStateList once, so a grid bound to that list sees later SetValue calls without the list
 * being rebuilt. SetSlaveStateList copies identity data from a SlaveMain into the items and reads
 * TargetModel for the vendor name, so TargetModel should be assigned first or the vendor shows the
 * not-available text. Each of the three diagnostic setters stores a new value and raises its own
 * event only when the value differs from the stored one.
 */
using System;
using System.Collections.ObjectModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.EtherCATDiagnostics.Model.Properties;
using SyreLio.Target.Model.TargetDevices;
using System.Collections.Generic;
using SyreLio.EtherCAT.ConfigurationFile;
using Common.Logging;

namespace SyreLio.EtherCATDiagnostics.Model
{
    public class SlaveModel
    {
        #region IPropItem
        private static readonly ILog Log = LogManager.GetLogger(typeof(SlaveModel));
        /// <summary>
        /// Each item below is read-only in the grid, and its value is written only through SetValue
        /// in SetSlaveStateList.
        /// </summary>
        public IPropItem SlaveName = new PropItem<string>
        {
            Category = Resources.SlaveParameters,
            DisplayName = Resources.Name,
            IsReadOnly = true,
            Name = "SlaveName",
            Type = EPropertyType.String
        };

        public IPropItem VendorName = new PropItem<string>
        {
            Category = Resources.SlaveParameters,
            DisplayName = Resources.VendorName,
            IsReadOnly = true,
            Name = "VendorName",
            Type = EPropertyType.String
        };

        public IPropItem VendorID = new PropItem<long>
        {
            Category = Resources.SlaveParameters,
            DisplayName = Resources.VendorID,
            IsReadOnly = true,
            Name = "VendorID",
            Type = EPropertyType.Long
        };

        public IPropItem DeviceName = new PropItem<string>
        {
            Category = Resources.SlaveParameters,
            DisplayName = Resources.DeviceName,
            IsReadOnly = true,
            Name = "DeviceName",
            Type = EPropertyType.String
        };

        public IPropItem RevisionNumber = new PropItem<string>
        {
            Category = Resources.SlaveParameters,
            DisplayName = Resources.RevisionNumber,
            IsReadOnly = true,
            Name = "RevisionNumber",
            Type = EPropertyType.String
        };

        /// <summary>
        /// This item is labelled with the product-code resource and is filled from
        /// slaveMain.ProductCode, not from a revision value.
        /// </summary>
        public IPropItem ProductRevision = new PropItem<string>
        {
            Category = Resources.SlaveParameters,
            DisplayName = Resources.ProductCode,
            IsReadOnly = true,
            Name = "ProductRevision",
            Type = EPropertyType.String
        };

        #endregion


        #region constructor
        public SlaveModel()
        {
            BuildSlaveStateList();
        }
        #endregion

        private void BuildSlaveStateList()
        {
            // The order of the adds sets the display order, so ProductRevision comes before
            // RevisionNumber, unlike the order the fields are declared in.
            SlaveStateList = new ObservableCollection<IPropItem>();
            SlaveStateList.Add(SlaveName);
            SlaveStateList.Add(VendorName);
            SlaveStateList.Add(VendorID);
            SlaveStateList.Add(DeviceName);
            SlaveStateList.Add(ProductRevision);
            SlaveStateList.Add(RevisionNumber);
        }
        /// <summary>
        /// Any exception is logged and swallowed, so items set before the failing step keep their
        /// new values and the rest keep their old ones.
        /// </summary>
        public void SetSlaveStateList(SlaveMain slaveMain)
        {
            try
            {
                // A null or empty name is replaced on slaveMain itself, so the caller's object
                // also carries the not-available text afterwards.
                if (string.IsNullOrEmpty(slaveMain.SlaveName))
                    slaveMain.SlaveName = Resources.N_A;
                SlaveName.SetValue(slaveMain.SlaveName);
                // The vendor name comes from the target device's SubType, not from slaveMain; a
                // missing target or an empty SubType gives the not-available text.
                if ((TargetModel != null) && (!String.IsNullOrEmpty(TargetModel.SubType)))
                {
                    VendorName.SetValue(TargetModel.SubType);
                }
                else
                {
                    VendorName.SetValue(Resources.N_A);
                }

                VendorID.SetValue(slaveMain.VendorID);
                if (string.IsNullOrEmpty(slaveMain.ProductName))
                    slaveMain.ProductName = Resources.N_A;
                DeviceName.SetValue(slaveMain.ProductName);
                // Shows the value in both hex and decimal; for example, 18 becomes "0x12 (18)".
                string val = string.Format("0x{0:X} ({1})", slaveMain.RevisionNumber, slaveMain.RevisionNumber);
                RevisionNumber.SetValue(val);
                val = string.Format("0x{0:X} ({1})", slaveMain.ProductCode, slaveMain.ProductCode);
                ProductRevision.SetValue(val);
            }
            catch (Exception ex)
            {
                Log.Error("SetParameters Exception", ex);
            }
        }
        public GMASNetworkTargetModel TargetModel
        {
            get { return _TargetModel; }
            set { _TargetModel = value; }
        }
        public List<HierarchyProcessImage> List { get; set; }
        public MMC_ETHERCAT_DIAGNOSTICS_INFO MmcEtherCatDiagInfo
        {
            set
            {
                // The event fires after the field is updated, so handlers that read the getter see
                // the new value. Handlers run synchronously on the thread that assigns the
                // property, and assigning an equal value raises nothing.
                if (_mmcEtherCatDiagInfo != value)
                {
                    _mmcEtherCatDiagInfo = value;
                    if (PortDiagnosticChangedEvent != null)
                    {
                        PortDiagnosticChangedEvent(this, EventArgs.Empty);
                    }
                }
            }
            get { return _mmcEtherCatDiagInfo; }
        }

        public byte SlaveState
        {
            set
            {
                // The same change-only rule applies here: assigning an equal state byte raises no
                // SlaveStateChangedEvent.
                if (_slaveState != value)
                {
                    _slaveState = value;
                    if (SlaveStateChangedEvent != null)
                    {
                        SlaveStateChangedEvent(this, EventArgs.Empty);
                    }
                }
            }
            get { return _slaveState; }
        }
        public Byte[] DiagnosticBuff;
        public byte SlaveDiagnostic
        {
            set
            {
                // An unchanged diagnostic byte raises no SlaveDiagnosticChangedEvent.
                if (_slaveDiagnostic != value)
                {
                    _slaveDiagnostic = value;
                    if (SlaveDiagnosticChangedEvent != null)
                    {
                        SlaveDiagnosticChangedEvent(this, EventArgs.Empty);
                    }
                }
            }
            get { return _slaveDiagnostic; }
        }
        public event EventHandler SlaveDiagnosticChangedEvent;
        public event EventHandler PortDiagnosticChangedEvent;
        public event EventHandler SlaveStateChangedEvent;


        private GMASNetworkTargetModel _TargetModel;
        private MMC_ETHERCAT_DIAGNOSTICS_INFO _mmcEtherCatDiagInfo;
        private byte _slaveState;
        private byte _slaveDiagnostic;

        public ObservableCollection<IPropItem> SlaveStateList;
        public Int32 slaveNum;
    }
}
