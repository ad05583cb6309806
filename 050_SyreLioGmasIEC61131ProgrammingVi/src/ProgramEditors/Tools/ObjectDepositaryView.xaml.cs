/*
 * A WPF user control that keeps its view model in DataContext, built either from a given view
 * model or from a programming model paired with a program or a graphic. Building the block
 * controls waits until OnControlLoaded runs, which calls CreateControls on the view model. If
 * DataContext is no longer an ObjectDepositaryViewModel at that point, nothing is created.
 */
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    using System.Windows;
    using System.Windows.Controls;

    using SyreLio.GmasIEC61131Programming.Model;

    /// <summary>
    /// Interaction logic for ObjectDepositaryView.xaml
    /// </summary>
    public partial class ObjectDepositaryView : UserControl
    {
        #region Constructors and Destructors

        public ObjectDepositaryView(ObjectDepositaryViewModel viewModel)
        {
            // Loads the XAML-defined content first, so the elements it creates inherit the
            // DataContext assigned next.
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        public ObjectDepositaryView(ProgrammingModel programming, ProgramModel program)
            : this(new ObjectDepositaryViewModel(programming, program))
        {
        }

        public ObjectDepositaryView(ProgrammingModel programming, GraphicModel graphic)
            : this(new ObjectDepositaryViewModel(programming, graphic))
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the view model.
        /// </summary>
        public ObjectDepositaryViewModel ViewModel
        {
            get
            {
                // The as-cast yields null when DataContext was cleared or replaced by another
                // type, which is why OnControlLoaded checks it before use.
                return this.DataContext as ObjectDepositaryViewModel;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises the system.windows.frameworkelement.loaded event.
        /// </summary>
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // check model
            if (this.ViewModel == null)
            {
                return;
            }

            // Create the function blocks controls.
            this.ViewModel.CreateControls();
        }

        #endregion
    }
}
