/*
 * Deletes the selected Modbus data items, plus every child of any selected header row, from the
 * selected GMAS configuration, then saves it. Items are grouped by data type, and each group is
 * removed from the header container of that type. A container left with no children is dropped
 * from Data. Registers whose CountInUse is zero are removed before Save is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.ModbusConfiguration;

namespace SyreLio.Tools.Command.ModbusConfiguration
{
    public class DeleteDataCommand : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// determines whether the command can execute.
        /// </summary>
        /// <param name="parameter">parameter operator</param>
        /// <returns>boolean value - true the command can be executed.otherwise false-the command can’t be executed</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// event occurred after command executes.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">parameter argument</param>
        public void Execute(object parameter)
        {
            var vm = parameter as ModbusConfigurationToolModel;
            if (vm != null)
            {
                // The configuration is marked as edited before any items are removed.
                vm.SelectedGmas.Edited = true;
                // The selection is copied into a new list so that header children can be added
                // without touching SelectedDataItems itself.
                var temp = vm.SelectedGmas.SelectedDataItems.ToList();
                // Selected tree nodes whose Tag is a HeaderDataUnit add all of their
                // IModbusDataUnit children to the removal list.
                foreach (var header in vm.SelectedGmas.SelectedItems.OfType<TreeNode>().Select(node => node.Tag).OfType<HeaderDataUnit>())
                {
                    temp.AddRange(header.Children.OfType<IModbusDataUnit>());
                }

                // Grouping by DataType lets the search for the matching header container run once
                // per type rather than once per item.
                foreach (IGrouping<GmasDataType, IModbusDataUnit> dataByType in temp.GroupBy(data => data.DataType))
                {
                    ModbusHeaderDataUnit headerContainer = null;
                    // This is a linear scan of Data that stops at the first ModbusHeaderDataUnit
                    // whose DataType equals the group key.
                    foreach (var container in vm.SelectedGmas.Data)
                    {
                        headerContainer = container as ModbusHeaderDataUnit;
                        if (headerContainer != null && headerContainer.DataType == dataByType.Key)
                        {
                            break;
                        }
                    }

                    foreach (var data in dataByType)
                    {
                        if (data.SubContainer != null)
                        {
                            // The sub-container's value-changed handler is detached before the
                            // item leaves its header.
                            data.SubContainer.RemoveValueChangedHandler();
                        }
                        headerContainer.Children.Remove(data);
                    }

                    if (headerContainer.Children.Count == 0)
                    {
                        vm.SelectedGmas.Data.Remove(headerContainer);
                    }
                }
                
                // The list is built first, so the removal loop below does not change Registers
                // while it is being enumerated.
                var itemsToRemove = vm.SelectedGmas.Registers.Where(pair => pair.Value.CountInUse == 0).ToList();
                foreach (var itemToRemove in itemsToRemove)
                {
                    vm.SelectedGmas.Registers.Remove(itemToRemove.Key);
                }

                vm.Save();
            }
        }

        #endregion
    }
}
