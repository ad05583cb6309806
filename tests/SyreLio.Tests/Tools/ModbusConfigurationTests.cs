using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action;
using SyreLio.Tools.Action.ModbusConfiguration;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Command.ModbusConfiguration;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.ModbusConfiguration;
using SyreLio.View.Model;
using Xunit;
using CommandRepository = SyreLio.Controller.Command.CommandRepository;
using ModelResources = SyreLio.Tools.Model.Properties.Resources;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The controller's Modbus tool on the controller stand-in, its grid worked through the grid's
    /// model as the grid's view (089 DataPresenter, WPF) runs it: a row is a node of the grid (made
    /// here as the grid makes it), the selection runs ChangeSelectedItems, a value cell's edit
    /// starts with CopyEditedItem, its text goes into that copy and its end runs the write action.
    /// The add dialog is WPF: its view model sets the tool's add model, and the rows are added as
    /// the add action adds them on OK (its add methods are not public).
    /// </summary>
    public class ModbusConfigurationTests
    {
        [Fact]
        public void AValueTypedInTheGridIsWrittenToTheControllersRegister()
        {
            Run(tool =>
            {
                // The tab's Play starts the controller's Modbus server and opens the tool's master.
                ((IActionBaseExt<ModbusConfigurationToolModel>)ActionsRepository.Instance.GetIAction(typeof(PlayAction))).Execute(tool);
                Add(tool, GmasDataType.HoldingRegister, 40, 3);
                var grid = new ModbusGridTreeModel(tool);
                var r41 = (ShortDataUnit)Rows(tool).Single(row => row.Adress == 41);

                // Selected, its value cell's edit started, 4D2 (hex) typed into the edit's copy, and
                // the edit ended.
                Select(grid, r41);
                grid.CopyEditedItem.Execute(null);
                ((ShortDataUnit)tool.SelectedGmas.EditedItem).DisplayValue = "4D2";
                ((WriteToGmasAction)ActionsRepository.Instance.GetIAction(typeof(WriteToGmasAction))).Execute(tool);

                var register = new short[1];
                int error;
                Assert.True(tool.Modbus.ReadRegisters(41, 1, ref register, out error));
                Assert.Equal(0x4D2, register[0]);
                Assert.Equal("0x04D2", r41.DisplayValue);
            });
        }

        [Fact]
        public void ASelectedRowIsDeletedFromTheToolAndItsRegisterMap()
        {
            Run(tool =>
            {
                Add(tool, GmasDataType.Float, 100, 2);
                var grid = new ModbusGridTreeModel(tool);
                Assert.Equal(new[] { 100, 101, 102, 103 }, tool.SelectedGmas.Registers.Keys.OrderBy(key => key));
                // The add dialog opened again (as the tab's Add does) still shows the float type.
                Assert.Equal(GmasDataType.Float, new AddModbusViewModel { Model = tool.AddModbusDataModel }.DisplayType.DataType);
                Assert.Equal(GmasDataType.Float, tool.AddModbusDataModel.DataType);

                // The tab's Delete (and the grid's Delete key) run the delete command on the tool
                // (the tab itself follows the tool's server on WPF's dispatcher, which Mono lacks);
                // the command then saves the map under WPF's wait cursor, where Mono stops.
                Select(grid, Rows(tool).Single(row => row.Adress == 100));
                var wpf = Record.Exception(() => CommandRepository.Instance.GetCommand(typeof(DeleteDataCommand)).Execute(tool));
                Assert.Contains("System.Windows.Input.Cursors", wpf.Message);

                Assert.Equal(new[] { 102 }, Rows(tool).Select(row => row.Adress));
                Assert.Equal(new[] { 102, 103 }, tool.SelectedGmas.Registers.Keys.OrderBy(key => key));
            });
        }

        /// <summary>The tool from the definitions on a connected controller of the stand-in, picked in the workspace tree.</summary>
        static void Run(System.Action<ModbusConfigurationToolModel> test)
        {
            Definitions.Load();
            string folder = StandInController.Folder("modbus");
            try
            {
                MaestroTargetModel controller = StandInController.Add(folder);
                StandInController.Connect(controller);
                var tool = (ModbusConfigurationToolModel)ToolModelFactory.Instance.GetToolModel("ModbusConfigurationToolModel");
                tool.SelectedTarget = controller;
                test(tool);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// Rows added through the add dialog: its view model picks the holding registers shown as
        /// the type, its boxes give the start and the count, and OK adds them as the add action does.
        /// </summary>
        static void Add(ModbusConfigurationToolModel tool, GmasDataType display, int start, int count)
        {
            var dialog = new AddModbusViewModel { Model = tool.AddModbusDataModel };
            dialog.DataType = dialog.Model.DataTypeList.Single(type => type.DataType == GmasDataType.HoldingRegister);
            dialog.DisplayType = dialog.Model.DisplayTypeList.Single(type => type.DataType == display);
            var model = dialog.Model;
            model.StartAddress = start;
            model.Count = count;

            var add = ActionsRepository.Instance.GetIAction(typeof(GetDataAction));
            tool.SelectedGmas.Edited = true;
            if (model.DataType == GmasDataType.Float)
                add.GetType().GetMethod("Add32BitData", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(typeof(FloatDataUnit), typeof(float))
                    .Invoke(add, new object[] { tool, model.Count, Resource.Float_Header, 4, ModelResources.Float_prefix, model.Alias, GmasDataType.Float, model.StartAddress, model.IsSwapped });
            else
                add.GetType().GetMethod("AddRegisterData", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(add, new object[] { tool, model.Count, Resource.Register_Header, 4, ModelResources.Register_Prefix, model.Alias, GmasDataType.HoldingRegister, model.StartAddress });
        }

        static IEnumerable<IModbusDataUnit> Rows(ModbusConfigurationToolModel tool)
        {
            return tool.SelectedGmas.Data.OfType<HeaderDataUnit>().Single().Children.Cast<IModbusDataUnit>();
        }

        /// <summary>The row's node selected in the grid: the grid's selected item, and its selection handed to the grid model.</summary>
        static void Select(ModbusGridTreeModel grid, IModbusDataUnit row)
        {
            var node = (TreeNode)typeof(TreeNode).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single().Invoke(new object[] { null, row, null });
            grid.SelectedItem = node;
            grid.ChangeSelectedItems.Execute(new List<TreeNode> { node });
        }
    }
}
