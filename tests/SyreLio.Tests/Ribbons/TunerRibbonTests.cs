using System.Linq;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using Xunit;

namespace SyreLio.Tests.Ribbons
{
    /// <summary>
    /// The tuner's tab as the ribbon repository makes it for the tuning tool: its Init shows the
    /// panels that are bound to no page (the definitions give none a page list).
    /// </summary>
    public class TunerRibbonTests
    {
        [Fact]
        public void TheTunersTabShowsThePanelsBoundToNoPage()
        {
            Definitions.Load();

            var ribbon = (TunerRibbonViewModel)RibbonExRepository.Instance.GetRibbonsByToolID("ExpertTuningToolModel").Single();

            Assert.Equal(8, ribbon.RibbonPanels.Count);
            Assert.All(ribbon.RibbonPanels.Values, panel => Assert.True(panel.IsVisibility, panel.Name));
        }
    }
}
