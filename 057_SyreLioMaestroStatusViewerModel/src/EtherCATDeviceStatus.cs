/*
 * Holds the EtherCAT status of one network target: an input port, an output port and a slave
 * state, each raising a property-changed notification when it is assigned. The constructor seeds
 * fresh ports and the not-set state, and ResetDataToDefault returns to that state after the base
 * reset. Target property changes reach the base handler only from a GMASNetworkTargetModel sender.
 * GetEcatState turns an axis-state bit field into a slave state.
 */
using System;
using System.ComponentModel;
using SyreLio.Communication.Base;
using SyreLio.Communication.Base.Properties;
using SyreLio.Target.Model.TargetDevices;
using GMASLib;

namespace SyreLio.MaestroStatusViewer.Model
{
    public class EtherCATDeviceStatus : BaseDeviceStatus, IEtherCATDeviceStatus
    {
        #region Fields

        private IOPort _inputPort;
        private IOPort _outputPort;
        private EcatSlaveState _ecatState;

        #region Ctor
        public EtherCATDeviceStatus(GMASNetworkTargetModel target)
            : base(target)
        {
            // Creating both ports here lets ResetDataToDefault call Reset on them without a null
            // check.
            InputPort = new IOPort();
            OutputPort = new IOPort();
            EcatState = EcatSlaveState.EcatStateNotSet;
        }

        #endregion

        #endregion
        #region Properties

        public EcatSlaveState EcatState
        {
            get { return _ecatState; }
            set
            {
                _ecatState = value;
                OnPropertyChanged("EcatState");
            }
        }
        public IOPort InputPort
        {
            get { return _inputPort; }
            set
            {
                _inputPort = value;
                OnPropertyChanged("InputPort");
            }
        }

        public IOPort OutputPort
        {
            get { return _outputPort; }
            set
            {
                _outputPort = value;
                OnPropertyChanged("OutputPort");
            }
        }

        #endregion

        #region EventHandlers

        protected override void OnNetworkTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GMASNetworkTargetModel gMasNetworkTarget = sender as GMASNetworkTargetModel;
            // Senders of any other type are ignored, so the base handler only sees
            // GMASNetworkTargetModel senders.
            if (gMasNetworkTarget == null)
            {
                return;
            }
            base.OnNetworkTargetPropertyChanged(sender,e);

        }

        public override void ResetDataToDefault()
        {
            base.ResetDataToDefault();
            // The existing port objects are reset and kept, so InputPort and OutputPort are not
            // reassigned and their setters raise no notification here.
            InputPort.Reset();
            OutputPort.Reset();
            EcatState = EcatSlaveState.EcatStateNotSet;
        }

        #endregion
        /// <summary>
        /// Compares with AsixStates mask to get the EtherCAT State
        /// </summary>
        public static EcatSlaveState GetEcatState(UInt16 axisState)
        {
            // Stays EcatStateNotSet when none of the tested bits is set, including an axisState of zero.
            EcatSlaveState ecatState = EcatSlaveState.EcatStateNotSet;

            // The order of this chain sets the priority: when several bits are set, the first
            // match wins. For example, PreOP and Operational both set gives EcatStatePreop.
            if ((axisState & (UInt16)AxisStates.PreOP) != 0)
            {
                ecatState = EcatSlaveState.EcatStatePreop;
            }
            else if ((axisState & (UInt16)AxisStates.SafeOP) != 0)
            {
                ecatState = EcatSlaveState.EcatStateSafe;
            }
            else if ((axisState & (UInt16)AxisStates.Operational) != 0)
            {
                ecatState = EcatSlaveState.EcatStateOper;
            }
            else if ((axisState & (UInt16)AxisStates.Boot) != 0)
            {
                ecatState = EcatSlaveState.EcatStateBoot;
            }
            else if ((axisState & (UInt16)AxisStates.Init) != 0)
            {
                ecatState = EcatSlaveState.EcatStateInit;
            }
            else if ((axisState & (UInt16)AxisStates.Offline) != 0)
            {
                ecatState = EcatSlaveState.Offline;
            }
            return ecatState;
        }
    }
}
