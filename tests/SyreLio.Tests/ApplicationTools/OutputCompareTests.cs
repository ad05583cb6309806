using System.Linq;
using DriveStandIn;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.Model.OutputCompare;
using SyreLio.ApplicationTools.ViewModel.OutputCompare;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.ApplicationTools
{
    /// <summary>
    /// The output compare page of the application tools, on a drive of the stand-in. Its view is
    /// WPF: the test sets output compare 1 as the view's controls do (the mode through SetMode, the
    /// table's settings, the positions in its rows), then applies all as the ribbon's Apply All does.
    /// </summary>
    public class OutputCompareTests
    {
        [Fact]
        public void AnOutputCompareTableIsAppliedToTheTableItSelects()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Compare", listener);
                try
                {
                    var tool = (ApplicationToolsToolModel)ToolModelFactory.Instance.GetToolModel("ApplicationToolsToolModel");
                    tool.SelectedTarget = drive;
                    var compare = tool.Pages.OfType<OutputCompareVM>().Single().Model.Model1;
                    compare.SetMode(OutputCompareMode.TablePosOnPosOff);
                    compare.TableSelect = OutputCompareTableSelect.ZX;
                    compare.TableFirstIndex = 1;
                    compare.NumberOfPoints = 6;
                    // A row holds a position on and a position off: rows 1, 3 and 5.
                    Assert.Equal(new[] { 1, 3, 5 }, compare.TableItems.Select(row => row.Index));
                    foreach (var row in compare.TableItems)
                    {
                        row.Pos1 = 100 * row.Index;
                        row.Pos2 = 100 * (row.Index + 1);
                    }

                    tool.ApplyAll();

                    Assert.Equal("1", StandInDrive.Read(drive, "OC[7]"));
                    Assert.Equal("3", StandInDrive.Read(drive, "ZI[8]"));
                    for (int n = 1; n <= 6; n++)
                        Assert.Equal((100 * n).ToString(), StandInDrive.Read(drive, "ZX[" + n + "]"));

                    // A value of the virtual array for the index just below the table's first
                    // index belongs to no row: it is refused, and the first row keeps its position
                    // off.
                    Assert.False(OutputCompareUtils.SetVirtualArrayValue(compare, "GV", 0, 999));
                    Assert.Equal(200, compare.TableItems[0].Pos2);

                    // The tool handed to its ribbon tab with the output compare page current: the
                    // tab shows the output compare group.
                    tool.CurrentPage = tool.Pages.OfType<OutputCompareVM>().Single();
                    var tab = RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID).OfType<ApplicationToolsRibbonViewModel>().Single();
                    Record.Exception(() => tab.ToolModel = tool);
                    Assert.True(tab.OutputCompareGroupIsVisible);
                    tab.ToolModel = null;
                }
                finally { drive.Disconnect(); }
            }
        }
    }
}
