/*
 * A view that hosts a ProgrammingToolsViewModel as its DataContext, built either directly or from
 * a program or a graphic. The tool controls are created lazily on Loaded, and only once per view
 * model, because Loaded can fire again when the control re-enters the visual tree.
 */
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    using SyreLio.GmasIEC61131Programming.Model;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ProgrammingToolsView : UserControl
    {
        #region Constructor

        public ProgrammingToolsView(ProgrammingToolsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public ProgrammingToolsView(ProgrammingModel programming, ProgramModel program)
            : this(new ProgrammingToolsViewModel(programming, program))
        {
        }

        public ProgrammingToolsView(ProgrammingModel programming, GraphicModel graphic)
            : this(new ProgrammingToolsViewModel(programming, graphic))
        {
        }

        #endregion

        /// <summary>
        /// The view model whose controls were last created. Comparing against it stops a repeated
        /// Loaded from rebuilding the same controls, while a newly assigned view model still gets
        /// its own.
        /// </summary>
        private ProgrammingToolsViewModel controlsCreatedFor;

        public ProgrammingToolsViewModel ViewModel
        {
            get { return DataContext as ProgrammingToolsViewModel; }
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null || ViewModel == controlsCreatedFor)
            {
                return;
            }
            controlsCreatedFor = ViewModel;
            ViewModel.CreateControls();
        }
    }
}
