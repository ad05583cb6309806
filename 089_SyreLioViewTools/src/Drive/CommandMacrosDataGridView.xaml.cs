/*
 * Code-behind for the command-list DataGrid that turns keyboard shortcuts into add, move and
 * delete actions. The actions come from the shared actions repository and run on the tool model
 * taken from the DataContext.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Enums;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Tools.Model;
using SyreLio.View.Model.Drive;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    /// Interaction logic for CommandMacrosDataGridView.xaml
    /// </summary>
    public partial class CommandMacrosDataGridView : UserControl
    {
        public CommandMacrosDataGridView()
        {
            InitializeComponent();
        }

        public IToolModel ToolModel
        {
            // Null when there is no DataContext, otherwise the custom-command model of the bound
            // view model.
            get { return DataContext != null ? ((DataContext as DriveCustomCmdToolViewModel).CustomCmdToolModel):null; }
        }

        /// <summary>
        /// Each branch that matches sets Handled so the DataGrid's own handling of the key does not
        /// also run.
        /// </summary>
        private void TheDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Alt held, WPF reports the pressed key in SystemKey and sets Key to System, so
            // Alt+Enter is tested there.
            if (e.SystemKey == Key.Return && ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt))
            {
                var act = ActionsRepository.Instance.GetIAction(typeof(AddCommandAction))  as IActionBaseExt<IToolModel>;
                act.Execute(ToolModel);
                e.Handled = true;
            }
        
            else if(e.Key == Key.Up && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ))
            {
                var act = ActionsRepository.Instance.GetIAction(typeof(MoveUpCommandAction)) as IActionBaseExt<IToolModel>;
                act.Execute(ToolModel);
                e.Handled = true;
            }

            else if (e.Key == Key.Down && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                var act = ActionsRepository.Instance.GetIAction(typeof(MoveDownCommandAction)) as  IActionBaseExt<IToolModel>;
                act.Execute(ToolModel);
                e.Handled = true;
            }

            else if (e.Key == Key.Delete)
            {
                var dg = sender as DataGrid;
                if (dg != null && dg.SelectedIndex >= 0)
                {
                    var dgRow = (DataGridRow)dg.ItemContainerGenerator.ContainerFromIndex(dg.SelectedIndex);
                    // Delete removes commands only when the selected row is not being edited, so
                    // Delete inside a cell editor still edits text.
                    if (dgRow != null && (dgRow.IsEditing == false))
                    {
                        var act = ActionsRepository.Instance.GetIAction(typeof(DeleteCommandsAction)) as IActionBaseExt<IToolModel>;
                        act.Execute(ToolModel);
                        e.Handled = true;
                    }
                }
            }
        }

       
    }
}
