using Xunit;

namespace SyreLio.Tests.Uninstaller
{
    public class InvalidInputTests
    {
        [Fact]
        public void NoArgumentLogsInvalidInput()
        {
            using (var run = new UninstallerRun())
            {
                run.Run();
                Assert.Contains("Invalid input parameters", run.LogText);
                Assert.DoesNotContain("Input parameters:", run.LogText);
            }
        }
    }
}
