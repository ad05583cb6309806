/*
 * Plain holder for one located device: host and target addresses as strings, a display name, a MAC
 * string, and the target IPAddress that IPDeviceLocator uses as the dictionary key.
 * IPDeviceLocator fills every property except TargetMAC.
 */
namespace SyreLio.Communication.Base.Locator
{
    using System.Net;

    public class LocatedDevice
    {
        private string _hostIP;
        private string _targetIP;
        private string _targetName;
        private string _targetMAC;
        private IPAddress _ipAddress;

        public string HostIP
        {
            get { return this._hostIP; }
            set { this._hostIP = value; }
        }

        public string TargetIP
        {
            get { return this._targetIP; }
            set { this._targetIP = value; }
        }

        public string TargetName
        {
            get { return this._targetName; }
            set { this._targetName = value; }
        }

        public string TargetMAC
        {
            get { return this._targetMAC; }
            set { this._targetMAC = value; }
        }

        public IPAddress IPAddress
        {
            get { return this._ipAddress; }
            set { this._ipAddress = value; }
        }
    }
}
