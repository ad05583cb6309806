/*
 * Code-behind for the command macros tool view, plus two small XAML helpers. With no DataContext
 * from XAML, the constructor creates its own view model. A tool model assigned later is passed
 * into that view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using SyreLio.Core.Model;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.CustomCommands;
using SyreLio.View.Model.Drive;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    /// Interaction logic for CommandMacrosToolView.xaml
    /// </summary>
    public partial class CommandMacrosToolView  : IToolView, IHelpService
    {
        private DriveCustomCmdToolModel _toolModel;
        public DriveCustomCmdToolViewModel CustomCmdToolviewModel { get; set; }
        public CommandMacrosToolView()
        {
            InitializeComponent();
            if (DataContext == null)
            {
                // Runs only when XAML did not supply a DataContext.
                CustomCmdToolviewModel = new DriveCustomCmdToolViewModel(true);
                DataContext = CustomCmdToolviewModel;
            }
        }

        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set 
            {
                // A value of another type is stored as null and is not passed on to the view
                // model.
                _toolModel = value as DriveCustomCmdToolModel;
                if (_toolModel != null)
                    (DataContext as DriveCustomCmdToolViewModel).CustomCmdToolModel = _toolModel; 
            }
        }

        public string HelpKey
        {
            // Taken from the tool model, so it fails when none has been set.
            get { return ToolModel.HelpKey; }
        }
    }

    /// <summary>
    /// A trigger action that scrolls its target ScrollViewer to the end when the trigger fires.
    /// </summary>
    public class ScrollToEndAction : TargetedTriggerAction<ScrollViewer>
    {
        protected override void Invoke(object parameter)
        {
            Target.ScrollToEnd();
        }
    }

    /// <summary>
    /// A Freezable that holds one bound value in Data, so a resource can pass that value to
    /// elements that cannot reach the DataContext themselves.
    /// </summary>
    public class BindingProxy : Freezable
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            "Data",
            typeof(object),
            typeof(BindingProxy),
            new UIPropertyMetadata(null));

        protected override Freezable CreateInstanceCore()
        {
            // Freezable subclasses must supply this so WPF can create copies.
            return new BindingProxy();
        }

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
