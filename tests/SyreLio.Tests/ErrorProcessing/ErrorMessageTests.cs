using SyreLio.ErrorProcessing;
using Xunit;

namespace SyreLio.Tests.ErrorProcessing
{
    public class ErrorMessageTests
    {
        [Fact]
        public void FillsTheMessageFromItsCategoryTableOrFallsBackToUnknown()
        {
            var factory = InternalErrorMessageFactory.Instance;

            var message = factory.BorrowErrorMessage(MessageCategoryEnum.Communication, true, "CantConnectToDrive", "10.0.0.7");
            Assert.Equal("Cannot Connect to Drive", message.ErrorMessage);
            Assert.StartsWith("Cannot connect to drive at 10.0.0.7.", message.DetailsMessage);
            Assert.Equal("Check that drive is powered on and connected to target network", message.ResolutionMessage);
            factory.ReturnErrorMessage(message);

            message = factory.BorrowErrorMessage(MessageCategoryEnum.Communication, true, "NoSuchCode");
            Assert.Equal("Error: Unknown error.", message.ErrorMessage);
            Assert.Equal("Resolution: none", message.ResolutionMessage);
        }
    }
}
