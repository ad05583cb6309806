using System.Windows;
using SyreLio.GmasScriptManager.Model;

namespace SyreLio.GmasScriptManager.Command
{
    /// <summary>
    /// Dialog that asks for the type, name pattern and quantity of the script variables to add.
    /// </summary>
    public partial class AddScriptVariables : Window
    {
        public AddScriptVariables()
        {
            InitializeComponent();
            Model = new GmasScriptAddVariablesModel();
            DataContext = Model;
        }

        /// <summary>
        /// Gets the values the user entered.
        /// </summary>
        public GmasScriptAddVariablesModel Model { get; private set; }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
