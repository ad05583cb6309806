using System;
using System.IO;
using System.Linq;
using SyreLio.Tools.Model;
using SyreLio.View.Model.ParameterComparison;
using Xunit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The drive activity's parameters comparison tool, shown and activated on the current toolset.
    /// Its view (ParametersComparison/ParameterComparison) is WPF: the test makes the view's model
    /// as the view does and hands it the tool; the file dialogs' picks are the view model's setters.
    /// </summary>
    public class ParametersComparisonTests
    {
        /// <summary>
        /// Two parameter files compared: "all" (the first filter) shows every entry, "only
        /// differences" the differing and one-sided ones, "only identical" the equal ones.
        /// </summary>
        [Fact]
        public void EachFilterShowsTheEntriesItNames()
        {
            StandInDrive.InWorkspace((toolset, drives) =>
            {
                var tool = (ParametersComparisonModel)ToolModelFactory.Instance.GetToolModel("ParametersComparisonModel");
                var view = new ParameterComparisonViewModel { ToolModel = tool };
                tool.Visible = true;
                toolset.ActivateTool(tool);
                string folder = Path.Combine(Path.GetTempPath(), "comparison-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                try
                {
                    string left = Path.Combine(folder, "left.gdrv"), right = Path.Combine(folder, "right.gdrv");
                    File.WriteAllLines(left, new[] { "AC=515000", "DC=414000", "XM[1]=-1000000", "SP=20000" });
                    File.WriteAllLines(right, new[] { "AC=515000", "DC=300000", "SP=20000", "UM=5" });
                    view.IsSimpliqFiles = true;
                    view.SetLeftFileName(left);
                    view.SetRightFileName(right);
                    view.CompareCommand.Execute(null);
                    Func<FilterType, string[]> shown = filter =>
                    {
                        view.SelectedFilter = filter;
                        return tool.ComparationDisplay.Select(c => c.Left ?? c.Right).ToArray();
                    };

                    Assert.Equal(new[] { "AC=515000", "DC=414000", "XM[1]=-1000000", "SP=20000", "UM=5" }, tool.ComparationDisplay.Select(c => c.Left ?? c.Right));
                    Assert.Equal(new[] { "DC=414000", "XM[1]=-1000000", "UM=5" }, shown(tool.FilterTypeList.Single(f => f.DisplayName == "Show only difference in parameters")));
                    Assert.Equal(new[] { "AC=515000", "SP=20000" }, shown(tool.FilterTypeList.Single(f => f.DisplayName == "Show only identical parameters")));
                    Assert.Equal(5, shown(tool.FilterTypeList[0]).Length);
                }
                finally
                {
                    tool.Deactivate();
                    Directory.Delete(folder, true);
                }
            });
        }
    }
}
