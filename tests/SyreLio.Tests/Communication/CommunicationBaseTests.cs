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
    }
}
