using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyreLio.Activity.Action;
using SyreLio.Activity.Action.Toolset;
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.GmasConfigurator.Commands;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.ParameterExplorer;
using SyreLio.Tools.Model;
using SyreLio.Workspace.ViewModel;
using Xunit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The controller configurator on an axis of the controller stand-in. The save to flash and
    /// load from flash are called as their commands call them after their message windows (WPF,
    /// which can't open under Mono): CommonFunctions.SaveParameters and GmasLoadParameters.
    /// </summary>
    public class ControllerConfiguratorTests
    {
        [Fact]
        public void AnAxisLimitIsAppliedReadBackSavedToFlashAndLoadedBack()
        {
            OnTheLimitsPage((controller, axis, tool, page, limits) =>
            {
                double saved = Read(page, limits) + 1234.5;

                limits.PositionLimitHigh = saved;
                var apply = CommandRepository.Instance.GetCommand("GmasConfiguratorApplyCommand");
                Assert.True(apply.CanExecute(tool));
                apply.Execute(tool);
                Assert.False(apply.CanExecute(tool));
                Assert.Equal(saved, Reread(tool, page, limits));

                // Saved to flash, changed again, then loaded back from flash.
                Assert.True(CommonFunctions.SaveParameters(controller));
                limits.PositionLimitHigh = saved + 1;
                apply.Execute(tool);
                Assert.Equal(saved + 1, Reread(tool, page, limits));
                ((GmasConfiguratorLoadGmasCommand)CommandRepository.Instance.GetCommand("GmasConfiguratorLoadGmasCommand")).GmasLoadParameters(tool, tool.GmasTarget);
                Assert.Equal(saved, Reread(tool, page, limits));
            });
        }

        [Fact]
        public void TheModuloRangeIsObtainedFromTheAxisDriveAndApplied()
        {
            OnTheLimitsPage((controller, axis, tool, page, limits) =>
            {
                // The drive's position range (object 0x607B, its low and high ends), as set on the drive.
                axis.Axis.DownloadSDO(0x607B, 1, -3600, 5000);
                axis.Axis.DownloadSDO(0x607B, 2, 3600, 5000);
                Read(page, limits);

                // The page's Obtain-from-drive button.
                Assert.True(page.CmdObtainFromDrive.CanExecute(null));
                page.CmdObtainFromDrive.Execute(null);
                Assert.Equal(-3600, limits.Lowmodulo);
                Assert.Equal(3600, limits.Himodulo);
                Assert.True(tool.ChangedParams.ContainsAtLeastOne(axis.Name, new List<string> { "MODULO_LOW", "MODULO_HIGH" }));

                // Applied, the range is the controller's.
                var apply = CommandRepository.Instance.GetCommand("GmasConfiguratorApplyCommand");
                Assert.True(apply.CanExecute(tool));
                apply.Execute(tool);
                Reread(tool, page, limits);
                Assert.Equal(-3600, limits.Lowmodulo);
                Assert.Equal(3600, limits.Himodulo);
            });
        }

        /// <summary>
        /// The modulo mode (an enum: written as a whole number) and, on the limits and protections
        /// page, the maximum velocity, acceleration and deceleration applied and read back; then the controller reset to its
        /// defaults as Reset controller does after its question (WPF): the axis reads its
        /// personality's defaults.
        /// </summary>
        [Fact]
        public void ModuloAndMotionLimitsAreAppliedReadBackAndResetToThePersonalitysDefaults()
        {
            OnTheLimitsPage((controller, axis, tool, page, limits) =>
            {
                Read(page, limits);
                limits.ModuloOptionsUnitsIndex = ModulooptionsEnum.ModuloGMASOnly;
                var apply = CommandRepository.Instance.GetCommand("GmasConfiguratorApplyCommand");
                apply.Execute(tool);
                Reread(tool, page, limits);
                Assert.Equal(ModulooptionsEnum.ModuloGMASOnly, limits.ModuloOptionsUnitsIndex);

                tool.CurrentPage = tool.PageDictionary["LimitsAndProtections"];
                var protections = (GmasConfiguratorPageVM)tool.CurrentPage;
                var velocity = (LimitsAndProtectionsPageModel)protections.Model;
                Reread(tool, protections);
                velocity.MaxVelocity = 25000;
                velocity.MaxAC = 20000;
                velocity.MAX_DC = 30000;
                apply.Execute(tool);
                Reread(tool, protections);
                Assert.Equal(25000, velocity.MaxVelocity);
                Assert.Equal(20000, velocity.MaxAC);
                Assert.Equal(30000, velocity.MAX_DC);

                controller.ClearAllParamers();
                Reread(tool, protections);
                Assert.Equal(10000, velocity.MaxVelocity);
                tool.CurrentPage = page;
                Assert.Equal(100000, Reread(tool, page, limits));
                Assert.Equal(-100000, limits.PositionLimitLow);
                Assert.Equal(ModulooptionsEnum.NoModulo, limits.ModuloOptionsUnitsIndex);
            });
        }

        /// <summary>
        /// The error policies page lists the quick-stop modes 0, 1, 2, 5 and 6: its fourth choice
        /// (position 3) is mode 5, and mode 5 is what the page sends for object 0x605A.
        /// </summary>
        [Fact]
        public void TheFourthQuickStopChoiceIsSentAsItsMode()
        {
            OnTheLimitsPage((controller, axis, tool, page, limits) =>
            {
                tool.CurrentPage = tool.PageDictionary["ErrorPolicies"];
                var policies = (ErrorPoliciesPageModel)((GmasConfiguratorPageVM)tool.CurrentPage).Model;
                object mode = null;
                policies.ParameterChanged += (name, value) => { if (name == "0x605A") mode = value; };
                policies.QuickStopBehaviourSourceIndex = 3;
                Assert.Equal(5, mode);
            });
        }

        /// <summary>
        /// The fast reference page shows its combined value as decimal text (axis times 65536 plus
        /// parameter), and text typed there is read the same way.
        /// </summary>
        [Fact]
        public void TheFastReferenceTypedIsReadAsTheDecimalItShows()
        {
            OnTheLimitsPage((controller, axis, tool, page, limits) =>
            {
                tool.CurrentPage = tool.PageDictionary["FastReferenceSetting"];
                var fastReference = (FastReferenceSettingPageModel)((GmasConfiguratorPageVM)tool.CurrentPage).Model;
                fastReference.FastReferenceValue = "65538";
                Assert.Equal(65538, fastReference.FastReferenceValueD);
                Assert.Equal("65538", fastReference.FastReferenceValue);
            });
        }

        /// <summary>
        /// The tool on an axis of the connected stand-in, showing its motion limits page as the
        /// configurator's tree does; then the job, then the workspace is cleared.
        /// </summary>
        static void OnTheLimitsPage(Action<MaestroTargetModel, GMASNetworkTargetModel, GmasConfiguratorToolModel, MotionLimitsModulusPageVM, MotionLimitsModulusPageModel> job)
        {
            Definitions.Load();
            string folder = StandInController.Folder("configurator");
            GmasConfiguratorToolModel tool = null;
            try
            {
                // The configurator of the controller activity's toolset, after the start (workspace
                // open, activity current), given the axis picked in its workspace tree.
                StandInController.Open(folder);
                GMASNetworkTargetModel axis;
                var controller = StandInController.Add(folder, out axis);
                StandInController.Connect(controller);
                // The start's settings step gives the activity its current toolset before it can be selected.
                var activity = ActivityModelRepository.Instance[typeof(GmasSetupAndMotionActivityModel)];
                if (activity.CurrentToolset == null)
                    activity.CurrentToolset = activity.GetToolsets()[0];
                var toolset = activity.GetToolsets().Single(t => t.Name == "GmasConfigurator");
                ActionsRepository.Instance.GetIAction(typeof(GmasSetupAndMotionActivitySelectionAction)).Execute();
                ((IActionBaseExt<IToolsetModel>)ActionsRepository.Instance.GetIAction(typeof(ChangeToolsetAction))).Execute(toolset);
                tool = (GmasConfiguratorToolModel)toolset.MainTool;
                ((WorkspaceTreeModel)toolset.TreeModels[0]).GetTreeNode(axis).Selected = true;
                tool.CurrentPage = tool.PageDictionary["MotionLimitsModulus"];
                tool.Visible = true;
                var page = (MotionLimitsModulusPageVM)tool.CurrentPage;
                job(controller, axis, tool, page, (MotionLimitsModulusPageModel)page.Model);
            }
            finally
            {
                if (tool != null) tool.Visible = false;
                StandInController.Clear(folder);
            }
        }

        /// <summary>The page read from the controller as the page does when it is shown.</summary>
        static double Read(GmasConfiguratorPageVM page, MotionLimitsModulusPageModel limits)
        {
            limits.ParamChangingByGmasConfigurator = true;
            CommandRepository.Instance.GetCommand("ReadParametersCommand").Execute(page);
            limits.ParamChangingByGmasConfigurator = false;
            return limits.PositionLimitHigh;
        }

        /// <summary>A page read again from the controller itself, as Reread below.</summary>
        static void Reread(GmasConfiguratorToolModel tool, GmasConfiguratorPageVM page)
        {
            tool.GmasTarget.ParameterContainer.ClearAll(true);
            page.Model.ParamChangingByGmasConfigurator = true;
            CommandRepository.Instance.GetCommand("ReadParametersCommand").Execute(page);
            page.Model.ParamChangingByGmasConfigurator = false;
        }

        /// <summary>Read again from the controller itself: the values the controller model keeps are dropped first.</summary>
        static double Reread(GmasConfiguratorToolModel tool, GmasConfiguratorPageVM page, MotionLimitsModulusPageModel limits)
        {
            tool.GmasTarget.ParameterContainer.ClearAll(true);
            limits.ParamChangingByGmasConfigurator = true;
            limits.PositionLimitHigh = -1;
            limits.Lowmodulo = limits.Himodulo = 0;
            limits.ParamChangingByGmasConfigurator = false;
            return Read(page, limits);
        }
    }
}
