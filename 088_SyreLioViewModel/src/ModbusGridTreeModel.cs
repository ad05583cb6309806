/*
 * Shows the selected GMAS's data of a Modbus configuration tool model in a tree grid and passes
 * grid actions back to that model. The constructor first brings the tool model's selected GMAS in
 * line with its selected target. It then wraps that GMAS's data in a nested TreeModel, which
 * answers the grid's questions about children and expansion. Two Command objects send selection
 * changes and copy requests to handlers that write into the selected GMAS.
 */
using SyreLio.Core;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Tools.Model;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.View.Model
{
    public class ModbusGridTreeModel : INotifyPropertyChanged, IHelpService
    {

        public ModbusConfigurationToolModel ToolModel { get; private set; }

        public ModbusGridTreeModel(ModbusConfigurationToolModel toolModel)
        {
            // The resync runs only when GMAS models exist and a target is selected; otherwise the
            // current SelectedGmas is used as is.
            if (toolModel.GmasModels != null && toolModel.GmasModels.Count > 0 && toolModel.SelectedTarget != null)
            {
                var selectedGmasModel = toolModel.GmasModels[toolModel.SelectedTarget as MaestroTargetModel];

                if (toolModel.SelectedGmas != selectedGmasModel)
                    toolModel.ChangeSelectedTarget(toolModel.SelectedTarget as MaestroTargetModel);
            }

            // This reads SelectedGmas after the resync above, so the tree shows the data of the
            // target that is now selected.
            Model = new TreeModel(toolModel.SelectedGmas.Data);
            CopyEditedItem = new Command(Copy);
            ChangeSelectedItems = new Command(SelectionChangedExec);
            ToolModel = toolModel;
            IsHexMode = ToolModel.IsHexMode;
        }

        private void SelectionChangedExec(object parameter)
        {
            ToolModel.SelectedGmas.SelectedItems = parameter as System.Collections.IList;
            // Keeps only top-level data units, those whose Parent is null, taken from the Tags of
            // TreeNode entries. The LINQ query is deferred, so it is evaluated only when it is
            // enumerated.
            ToolModel.SelectedGmas.SelectedDataItems = ToolModel.SelectedGmas.SelectedItems.OfType<TreeNode>().Select(node => node.Tag).OfType<IModbusDataUnit>().Where(data=> data.Parent == null);
        }

        private void Copy(object parameter)
        {
            // The edited flag is set even when the selected node's Tag is not a data unit.
            ToolModel.SelectedGmas.Edited = true;

            var curItem = SelectedItem.Tag as IModbusDataUnit;
            if (curItem != null)
            {
                ToolModel.SelectedGmas.SelectedItem = curItem;
                // Creates a separate object of the same runtime type, which needs a parameterless
                // constructor, so edits do not go to the selected item itself.
                ToolModel.SelectedGmas.EditedItem = Activator.CreateInstance(curItem.GetType()) as IModbusDataUnit;
                ToolModel.SelectedGmas.EditedItem.SetValue(curItem.GetValue());
                ToolModel.SelectedGmas.EditedItem.Adress = curItem.Adress;

                var editedItemData = ToolModel.SelectedGmas.EditedItem as ISwapData;
                if (editedItemData != null)
                {
                    // Because EditedItem has the same runtime type as SelectedItem, SelectedItem
                    // also implements ISwapData here.
                    editedItemData.IsSwapped = (ToolModel.SelectedGmas.SelectedItem as ISwapData).IsSwapped;
                }
            }
        }

        public TreeNode SelectedItem { get; set; }

        public ITreeGridModel Model { get; set; }

        public Command CopyEditedItem { get; set; }

        public Command ChangeSelectedItems { get; set; }

        #region TreeModel
        class TreeModel : ITreeGridModel
        {

            ObservableCollection<IChildrenContainer> data;

            public TreeModel(ObservableCollection<IChildrenContainer> data)
            {
                this.data = data;
            }
            #region ITreeGridModel Members

            public IEnumerable GetChildren(object parent)
            {
                // A null parent means the root, whose children are the top-level containers.
                if (parent == null)
                    return data;
                return (parent as IChildrenContainer).Children;
            }
            #endregion

            public bool HasChildren(object parent)
            {
                // The root always reports that it has children.
                if (parent == null)
                    return true;
                return (parent as IChildrenContainer).HasChildren;
            }

            public bool InitialExpanded(object parent)
            {
                // The root always starts expanded.
                if (parent == null)
                    return true;
                return (parent as IChildrenContainer).IsExpanded;
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        private bool isHexMode;

        public bool IsHexMode
        {
            get { return isHexMode; }
            set
            {
                isHexMode = value;
                // The notification is raised on every set, even when the value does not change.
                OnPropertyChanged("IsHexMode");
               
            }
        }

        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }
    }


    public class Command : ICommand
    {
        private Action<object> Action { get; set; }

        public Command(Action<object> action)
        {
            Action = action;
        }

        /// <summary>
        /// Always true, and CanExecuteChanged is never raised.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
            Action(parameter);
        }
    }
}
