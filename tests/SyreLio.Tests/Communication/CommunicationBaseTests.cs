using SyreLio.Communication.Base;
using Xunit;

namespace SyreLio.Tests.Communication
{
    public class CommunicationBaseTests
    {
        [Fact]
        public void IPPeerInfosWithAnotherAddressOrPortDiffer()
        {
            var info = CommunicationInfo.CreateIPCommunicationInfo("10.0.0.5", "10.0.0.1", "5001");
            Assert.Equal(0, info.CompareTo(CommunicationInfo.CreateIPCommunicationInfo("10.0.0.5", "10.0.0.1", "5001")));
            Assert.NotEqual(0, info.CompareTo(CommunicationInfo.CreateIPCommunicationInfo("10.0.0.6", "10.0.0.1", "5001")));
            Assert.NotEqual(0, info.CompareTo(CommunicationInfo.CreateIPCommunicationInfo("10.0.0.5", "10.0.0.1", "5002")));
        }

        [Fact]
        public void AnIPGatewayEntryReadBackKeepsItsDeviceName()
        {
            var info = CommunicationInfo.CreateDriveUDPCommunication("Axis1", SenderTypes.IPSingleGw, "10.0.0.5", "10.0.0.1", 5001);
            var read = CommunicationInfo.CreateCommunicationInfo("<COMM>" + info.ToXMLString() + "</COMM>");
            Assert.Equal("Axis1", read.DeviceName);
        }

        [Fact]
        public void AMaskedBHLeavesThePlainBHAtItsSubindex()
        {
            var dictionary = new ObjectDictionary();
            Assert.Equal(4, dictionary.GetObjectByCommand("BH=8").SubIndex);
            Assert.Equal(0, dictionary.GetObjectByCommand("BH").SubIndex);
        }
    }
}
