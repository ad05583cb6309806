using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using Xunit;

namespace SyreLio.Tests.Communication
{
    public class ControllerParameterTests
    {
        [Fact]
        public void WritesAnAxisParameterAndReadsItBack()
        {
            var info = CommunicationInfo.CreateGmasTCPCommunication(string.Empty, SenderTypes.IPMulti, "127.0.0.1", "127.0.0.1", 5001);
            var comm = (GMASCommunicationTCP)GMASCommunicationFactory.GetInstance().CreateCommunication(info);
            try
            {
                var error = new GMAS_ERROR();
                Assert.Equal(COMMAND_RESULT.COMMAND_OK, comm.WriteParameterToAxis("a01", MMC_PARAMETER_LIST_ENUM.MAX_VEL, 0, 12.5, ref error));
                Assert.Equal(COMMAND_RESULT.COMMAND_OK, comm.ReadParameterFromAxis("a01", MMC_PARAMETER_LIST_ENUM.MAX_VEL, 0, out double value, ref error));
                Assert.Equal(12.5, value);
            }
            finally { comm.Dispose(); }
        }
    }
}
