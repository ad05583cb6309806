using SyreLio.Core.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Tools.HelpService;
using Xunit;

namespace SyreLio.Tests.Help
{
    /// <summary>
    /// F1 on a tool (086's HandleF1WindowBehavior on the main window): HelpUtil takes the help key of
    /// the focused element's data context, the tool model, and ShowHelp opens HelpFolder + DefaultPath,
    /// with "#!" and the key's topic where the help settings map the key. ShowHelp sets the WPF mouse
    /// cursor first, which Mono lacks, so the test stops before it, at the key and its topic.
    /// </summary>
    public class HelpTests
    {
        [Fact]
        public void FindsTheHelpTopicOfAToolsKey()
        {
            Definitions.Load();

            var tuner = (IHelpService)ToolModelFactory.Instance.GetToolModel("ExpertTuningToolModel");
            Assert.Equal("ExpertTuningToolModel", tuner.HelpKey);
            Assert.True(HelpUtil.ContainsKey(tuner.HelpKey));
            Assert.Equal("Documents/ExpertTuningToolModel", EASApplicationContext.Instance.HelpSettingsModel.HelpTopic[tuner.HelpKey]);
            // Unknown and empty keys have no topic: ShowHelp opens the default page for them.
            Assert.False(HelpUtil.ContainsKey("NoSuchTool"));
            Assert.False(HelpUtil.ContainsKey(" "));
        }
    }
}
