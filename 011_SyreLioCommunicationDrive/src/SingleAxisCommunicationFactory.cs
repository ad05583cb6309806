/*
 * Hands out one shared factory and turns a communication info into a single-axis communication
 * that wraps a drive communication from the drive component library. The drive info is taken from
 * the supplied info when it is a CommunicationInfo that carries one. Otherwise it is built from
 * the serial or IP settings that match the sender type. Gateway types jump to their peer
 * counterparts, and unhandled types yield null.
 */
using System;
using SyreLio.Communication.Base;
using EasComp = DraleLix.Drive.EASComponents;

namespace SyreLio.Communication.Drive
{
    public class SingleAxisCommunicationFactory : SyreLio.Communication.Base.ICommunicationFactory
    {
        /// <summary>
        /// Created by the first GetInstance call and returned again on every later call.
        /// </summary>
        static SingleAxisCommunicationFactory theFactory;
        public static SingleAxisCommunicationFactory GetInstance()
        {
            if (theFactory == null)
                theFactory = new SingleAxisCommunicationFactory();
            return theFactory;
        }

        /// <summary>
        /// The factory holds no resources of its own, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
            
        }

        public SyreLio.Communication.Base.ICommunication CreateCommunication(SyreLio.Communication.Base.ICommunicationInfo cInfo)
        {
            EasComp::IDriveCommunicationInfo drvCommInfo = null;
            EasComp::IDriveCommunication drvComm = null;
            // The as-cast leaves cIn null for any info that is not a CommunicationInfo, so only
            // such infos can supply a prebuilt drive info. When present, that prebuilt info takes
            // precedence over the settings-based builders below.
            CommunicationInfo cIn = cInfo as CommunicationInfo;
            if (cIn != null && cIn.DriveCommunicationInfo != null)
                drvCommInfo = cIn.DriveCommunicationInfo;

            switch (cInfo.Type)
            {
                // USBSingleGw shares the USB path and is built from the serial settings.
                case SenderTypes.USBSingleGw:
                    goto case SenderTypes.USBSinglePeer;
                case SenderTypes.USBSinglePeer:
                    if (drvCommInfo == null)
                        drvCommInfo = EasComp::DriveCommunicationFactory.CreateUSBCommunicationInfo(cInfo.SerialInfo);
                    drvComm = EasComp::DriveCommunicationFactory.CreateCommunication(drvCommInfo);
                    return new SingleAxisCommunication(drvComm, cInfo);
                // IPSingleGw shares the UDP path and builds its drive info from the IP settings.
                case SenderTypes.IPSingleGw:
                    goto case SenderTypes.IPSinglePeer;
                case SenderTypes.IPSinglePeer:
                    if (drvCommInfo == null)
                        drvCommInfo = EasComp::DriveCommunicationFactory.CreateUDPCommunicationInfo(cInfo.IpInfo);
                    drvComm = EasComp::DriveCommunicationFactory.CreateCommunication(drvCommInfo);
                    return new SingleAxisCommunication(drvComm, cInfo);
                // SerialSingleGw shares the RS232 path and builds from the serial settings.
                case SenderTypes.SerialSingleGw:
                    goto case SenderTypes.SerialSinglePeer;
                case SenderTypes.SerialSinglePeer:
                    if (drvCommInfo == null)
                        drvCommInfo = EasComp::DriveCommunicationFactory.CreateRS232CommunicationInfo(cInfo.SerialInfo);
                    drvComm = EasComp::DriveCommunicationFactory.CreateCommunication(drvCommInfo);
                    return new SingleAxisCommunication(drvComm, cInfo);
                                                        
                // CAN has no settings to build a drive info from, so without a prebuilt one no
                // communication is created and null is returned.
                case SenderTypes.CAN:
                    if(drvCommInfo == null)
                        return null;
                    drvComm = EasComp::DriveCommunicationFactory.CreateCommunication(drvCommInfo);
                    return new SingleAxisCommunication(drvComm, cInfo);

                case SenderTypes.GMASTCPCAN:
                    goto case SenderTypes.GMASTCPCAN_NG;
                // Both GMAS TCP-to-CAN types pass the prebuilt drive info straight to the drive
                // library, with no settings-based fallback.
                case SenderTypes.GMASTCPCAN_NG:
                    drvComm = EasComp::DriveCommunicationFactory.CreateCommunication(drvCommInfo);
                    return new SingleAxisCommunication(drvComm, cInfo);
            }
            // Reached only for sender types that none of the cases above handle.
            return null;
        }
    }
}
