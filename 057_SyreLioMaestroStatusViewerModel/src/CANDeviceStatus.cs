/*
 * Holds the status of a CAN slave on top of BaseDeviceStatus by adding a node ID and an on-network
 * flag. Both raise a property-change notification only when their value really changes. Target
 * property changes reach the base handler only when the sender is a GMASNetworkTargetModel. A
 * reset restores the base data and then clears both CAN fields.
 */
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System.ComponentModel;

namespace SyreLio.MaestroStatusViewer.Model
{
    /// <summary>
    /// CAN slave status
    /// </summary>
    public class CANDeviceStatus : BaseDeviceStatus, ICANDeviceStatus
    {
        #region Private fields

        private uint _nodeID;
        private bool _onNetwork;

        #endregion

        /// <summary>
        /// The early return on an equal value keeps bindings from getting redundant NodeID
        /// notifications.
        /// </summary>
        public uint NodeID { get { return _nodeID; } set { if (_nodeID == value) return; _nodeID = value; OnPropertyChanged("NodeID"); } }

        public bool OnNetwork { get { return _onNetwork; } set { if (_onNetwork == value) return; _onNetwork = value; OnPropertyChanged("OnNetwork"); } }

        public CANDeviceStatus(GMASNetworkTargetModel target) : base(target)
        {
        }

        protected override void OnNetworkTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GMASNetworkTargetModel target = sender as GMASNetworkTargetModel;

            // Senders of any other type are ignored, so the base handler never sees them.
            if (target == null)
            {
                return;
            }

            base.OnNetworkTargetPropertyChanged(sender, e);
        }


        public override void ResetDataToDefault()
        {
            // The base fields are reset first, and then the CAN fields are set to 0 and false.
            base.ResetDataToDefault();

            NodeID = 0;
            OnNetwork = false;

        }
    }
}
