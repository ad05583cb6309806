/*
 * Lazily creates one shared factory that opens TCP links for multi-axis IP connection info and
 * returns a link only when connecting yields a nonzero handle; any other sender type gives null.
 */
using System;
using SyreLio.Communication.Base;

namespace SyreLio.Communication.GMAS
{
    public class GMASCommunicationFactory : ICommunicationFactory, IDisposable
    {
        private static GMASCommunicationFactory theFactory;
        /// <summary>
        /// The first call creates the instance, and every later call returns that same object.
        /// </summary>
        public static GMASCommunicationFactory GetInstance()
        {
            if (theFactory == null)
            {
                theFactory = new GMASCommunicationFactory();
            }
            return theFactory;
        }

        public ICommunication CreateCommunication(ICommunicationInfo cInfo)
        {
            // A controller's TCP link is the multi-axis IP type (CommunicationInfo.CreateGmasTCPCommunication).
            if (cInfo.Type == SenderTypes.IPMulti)
            {
                var result = new GMASCommunicationTCP(cInfo);
                result.EstablishingConnectionError = result.EstablishConnection();
                // A zero handle means the connection failed, so the object is disposed and null is
                // returned, and its stored error goes with it.
                if (result.ConnectionHandle == 0)
                {
                    result.Dispose();
                    result = null;
                }
                return result;
            }
            return null;
        }

        public void Dispose()
        {
        }
    }
}
