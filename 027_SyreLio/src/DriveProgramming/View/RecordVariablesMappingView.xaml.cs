using System.Linq;
using System.Windows;
using SyreLio.DriveProgramming.Model;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// Record variables mapping dialog: the global variables already mapped come up chosen; OK
    /// stores the chosen ones, in list order, and marks the mapping accepted.
    /// </summary>
    public partial class RecordVariablesMappingView : Window
    {
        public RecordVariablesMappingView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private RecordVariableMapContext Context
        {
            get { return DataContext as RecordVariableMapContext; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Context == null)
            {
                return;
            }

            variablesList.SelectedItems.Clear();
            foreach (object variable in variablesList.Items)
            {
                if (Context.MappedVariables.Contains(variable as string))
                {
                    variablesList.SelectedItems.Add(variable);
                }
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (Context != null)
            {
                Context.MappedVariables.Clear();
                Context.MappedVariables.AddRange(variablesList.Items.OfType<string>().Where(v => variablesList.SelectedItems.Contains(v)));
                Context.IsAccepted = true;
            }

            DialogResult = true;
        }
    }
}
