using System;
using System.Windows.Input;
using SyreLio.Core.UI.WPF;
using SyreLio.Tools.Model;

namespace SyreLio.View.Model.TableEditor
{
    /// <summary>
    /// Toolbar command that switches the table editor's charts between one and two columns. The
    /// toolbar passes its tool model as the parameter; each new one is kept in ToolModel and
    /// announced through ToolModelChanged, so the layout button can follow its charts.
    /// </summary>
    public class ChangeChartViewCommand : ICommand, IRaiseCanExecute
    {
        private IToolModel _toolModel;

        public event EventHandler ToolModelChanged;

        public event EventHandler CanExecuteChanged;

        public IToolModel ToolModel
        {
            get { return _toolModel; }
            private set
            {
                if (_toolModel != value)
                {
                    _toolModel = value;
                    if (ToolModelChanged != null)
                    {
                        ToolModelChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            ToolModel = parameter as IToolModel;
            return ToolModel is TableEditorToolViewModel;
        }

        public void Execute(object parameter)
        {
            ToolModel = parameter as IToolModel;
            var tableEditor = ToolModel as TableEditorToolViewModel;
            if (tableEditor == null || tableEditor.RecorderModel == null)
                return;

            tableEditor.SetChartsColumns(tableEditor.RecorderModel.ColumnsCount == 1 ? 2 : 1);
        }

        public void RaiseCanExecute()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
