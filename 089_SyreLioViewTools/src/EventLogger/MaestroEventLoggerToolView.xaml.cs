using System;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.GMASEventLogger.ViewModel;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools.EventLogger
{
    /// <summary>
    /// Interaction logic for MaestroEventLoggerToolView.xaml: the controller event logger's tool
    /// view. Its DataContext is the tool model; the ribbon's event filters and colours commands ask
    /// the model, and the model asks this view, to open the event filters or colours dialog.
    /// </summary>
    public partial class MaestroEventLoggerToolView : UserControl, IToolView, IHelpService
    {
        private MaestroEventLoggerToolModel _toolModel;

        public MaestroEventLoggerToolView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A model of another type leaves the view with none.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (_toolModel != null)
                {
                    _toolModel.ConfigureEventFiltersDialogEvent -= ToolModel_ConfigureEventFiltersDialogEvent;
                    _toolModel.ConfigureColorsDialogEvent -= ToolModel_ConfigureColorsDialogEvent;
                }

                _toolModel = value as MaestroEventLoggerToolModel;
                DataContext = _toolModel;

                if (_toolModel != null)
                {
                    _toolModel.ConfigureEventFiltersDialogEvent += ToolModel_ConfigureEventFiltersDialogEvent;
                    _toolModel.ConfigureColorsDialogEvent += ToolModel_ConfigureColorsDialogEvent;
                }
            }
        }

        /// <summary>
        /// The dialog edits a copy of the receiver's filters; its OK button saves them.
        /// </summary>
        private void ToolModel_ConfigureEventFiltersDialogEvent(object sender, EventArgs e)
        {
            var dialog = new EventFiltersDialog { DataContext = new FilterDialogViewMode(), Owner = Window.GetWindow(this) };
            dialog.ShowDialog();
        }

        /// <summary>
        /// The dialog edits a copy of the receiver's colours; its OK button saves them.
        /// </summary>
        private void ToolModel_ConfigureColorsDialogEvent(object sender, EventArgs e)
        {
            var dialog = new EventColorsDialog { DataContext = new ColorDialogViewModel(), Owner = Window.GetWindow(this) };
            dialog.ShowDialog();
        }

        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }
    }
}
