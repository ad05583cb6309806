/*
 * Adds pass-through properties for MasterMain's host, port and gateway settings. The host and
 * gateway setters accept only values passing IsValidIP and otherwise keep the old value. Only a
 * valid host change raises MasterMainEvent.
 */
namespace SyreLio.EtherCAT.ConfigurationFile
{
    public class MasterMainOffline : MasterMain
    {
        #region Public Properties

        public string HostName1
        {
            get { return HostName; }

            set
            {
                // The base default "localhost" fails this check, so it cannot be set back through
                // this property.
                if (GetValidIP(value))
                {
                    HostName = value;
                    InvokeMasterMainEvent(new MasterMainEventArgs());
                }
            }
        }

        public int PortNumber1
        {
            get { return PortNumber; }

            set { PortNumber = value; }
        }

        public string GatewayName1
        {
            get { return GatewayName; }

            set
            {
                if (GetValidIP(value))
                {
                    GatewayName = value;
                }
            }
        }

        #endregion
    }

}
