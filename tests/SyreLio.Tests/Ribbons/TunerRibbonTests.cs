using System.Linq;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.ViewModel;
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

        [Fact]
        public void ThePlantsAndClearButtonsDoNothingOnAPageWithoutThem()
        {
            Definitions.Load();
            var ribbon = (TunerRibbonViewModel)RibbonExRepository.Instance.GetRibbonsByToolID("ExpertTuningToolModel").Single();
            var tool = (TunerToolModel)ToolModelFactory.Instance.GetToolModel("ExpertTuningToolModel");
            var plants = ribbon.RibbonPanels.Values.OfType<VelocityPlantsPanel>().Single();
            var currentPlants = ribbon.RibbonPanels.Values.OfType<CurrentPlantsPanel>().Single();
            var velocity = ribbon.RibbonPanels.Values.OfType<VelocityPanel>().Single();
            plants.ToolModel = tool;
            currentPlants.ToolModel = tool;
            velocity.ToolModel = tool;

            plants.LoadPlantsCommand.Execute(null);
            plants.SaveAllPlantsCommand.Execute(null);
            currentPlants.SaveAllPlantsCommand.Execute(null);
            velocity.ClearControllerCommand.Execute(null);
        }

        [Fact]
        public void TheVerificationPageOfADualLoopAxisOutOfTorqueModeKeepsItsSpeedPlotSelected()
        {
            Definitions.Load();
            var ribbon = (TunerRibbonViewModel)RibbonExRepository.Instance.GetRibbonsByToolID("ExpertTuningToolModel").Single();
            var tool = StandInDrive.WithPages((TunerToolModel)ToolModelFactory.Instance.GetToolModel("ExpertTuningToolModel"));
            var velocity = ribbon.RibbonPanels.Values.OfType<VelocityPanel>().Single();
            velocity.ToolModel = tool;
            tool.AppConfigModel.AxisControlConfig = AxisControlEnum.DualLoop;
            tool.AppConfigModel.OperationModeConfig = OperationModeEnum.Position;
            var page = (VelocityPositionBodeVerificationVM)tool.PageDictionary["VelocityPositionBodeVerification"];
            page.PlotType = VelocityPositionPlotType.Velocity;

            tool.CurrentPage = page;

            Assert.Equal(VelocityPositionPlotType.Velocity, velocity.PlotTypeList[velocity.PlotTypeSelectedIndex].EnumValue);
        }
    }
}
