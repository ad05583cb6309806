/*
 * Holds the state of a Modbus configuration editor for one target: the collection of data
 * containers serialized as Data, a register table, refresh settings, and the browser and grid
 * selections. It keeps a host communication object in step with the target's connection in two
 * ways. Assigning Target creates or clears it from the current connection state. A communication
 * event, subscribed in the constructor and delivered on the UI thread, creates it on Connect and
 * clears it on Disconnect. Every change of HostComm raises HostCommChanged, and replacing
 * SelectedDataItems raises SelectedItemsChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Xml.Serialization;
using System.Collections;
using SyreLio.Core.Base.Prism;
using SyreLio.Target.Model;
using SyreLio.Communication.Base;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using Microsoft.Practices.Prism.Events;
using SyreLio.Communication.GMAS;

namespace SyreLio.Tools.Model.ModbusConfiguration
{
    public class ModbusConfigurationGmasModel
    {
        #region Fields

        private MMCHostComm hostComm;

        #endregion

        #region Ctors

        /// <summary>
        /// Chains to the parameterless constructor first, so the collections and the event
        /// subscription exist before the Target setter opens host communication.
        /// </summary>
        public ModbusConfigurationGmasModel(MaestroTargetModel target) : this()
        {
            this.Target = target;
        }

        public ModbusConfigurationGmasModel()
        {
            Data = new ObservableCollection<IChildrenContainer>();
			Registers = new Dictionary<int, RegisterWraper>();
            // Default of 200, replaced when a deserialized value is set through the public
            // property.
            RefreshRate = 200;

            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(target_CommunicationEvent, ThreadOption.UIThread);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Excluded from XML serialization and from the designer, so a loaded model starts with the
        /// empty table created in the constructor.
        /// </summary>
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<int, RegisterWraper> Registers { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Edited
		{
			get;
			set;
		}

        public int RefreshRate { get; set; }

        public bool RefreshAfterLoadedFromXml { get; set; }

        #region HostComm

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MMCHostComm HostComm
        {
            get { return hostComm; }
            // The setter is private, so only connection handling changes it; each assignment,
            // including null or the same value, raises HostCommChanged.
            private set
            {
                hostComm = value;
                OnHostcomChanged();	
            }
        }

        public event EventHandler HostCommChanged;

        protected void OnHostcomChanged()
        {
            if (HostCommChanged != null)
                HostCommChanged(this, new EventArgs());
        }

        #endregion

        #region SelectedItemsChanged

        public event EventHandler SelectedItemsChanged;

        protected void OnSelectedItemsChanged()
        {
            if (SelectedItemsChanged != null)
                SelectedItemsChanged(this, new EventArgs());
        }

        #endregion

        #region Data

        [XmlElement("Data")]
        public ObservableCollection<IChildrenContainer> Data { get; private set; }

        private IModbusDataUnit selectedItem;

        #endregion

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        public IModbusDataUnit EditedItem { get; set; }

        /// <summary>
        /// The selected item in the browser
        /// </summary>
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IModbusDataUnit SelectedItem 
        {
            get { return selectedItem; }
            // Unlike SelectedDataItems, setting this raises no event.
            set
            {
                selectedItem = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList SelectedItems {get;set;}

        private IEnumerable<IModbusDataUnit> selectedDataItems;

        /// <summary>
        /// The selected items in the gird
        /// </summary>
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<IModbusDataUnit> SelectedDataItems
        {
            get { return selectedDataItems; }
            set
            {
                // Every assignment notifies listeners through SelectedItemsChanged, whether or not
                // the sequence differs.
                selectedDataItems = value;
                OnSelectedItemsChanged();
            }
        }


        private MaestroTargetModel target;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MaestroTargetModel Target
        {

            get { return target; }
            // Each assignment re-evaluates the connection and refreshes HostComm; assigning null
            // leaves HostComm as it was.
            set
            {
                target = value;
                InitTargetData();
            }
        }

        #endregion

        #region Methods

        private void InitTargetData()
        {
            if (target != null)
                InitHostComm();
        }

        private void target_CommunicationEvent(CommunicationEventData data)
        {
            // Events without a target or for another target are ignored, and a Connect from a
            // communication that is not GMASCommunication leaves HostComm unchanged.
            if (data.TargetModel != null && data.TargetModel == target)
            {
                if (data.CommunicationEventType == CommunicationEventType.Connect)
                {
                    if (target.Communication is GMASCommunication)
                        HostComm = new MMCHostComm((target.Communication as GMASCommunication).ConnectionHandle);
                }
                else if (data.CommunicationEventType == CommunicationEventType.Disconnect)
                    HostComm = null;
            }
        }

        private void InitHostComm()
        {
            // Reads the connection state at the moment Target is set; later changes arrive through
            // target_CommunicationEvent.
            if (Target.Connected)
                HostComm = new MMCHostComm((Target.Communication as IGMASCommunication).ConnectionHandle);
            else
                HostComm = null;
        }

        #endregion
    }
}
