using SyreLio.ErrorProcessing;
using SyreLio.Core.UI.WPF;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel.Properties;
using System.IO;
using SyreLio.Core.Base.Utils;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    /// <summary>
    /// Load an already saved Path Editor file inside the MAESTRO Path Editor tool
    /// </summary>
    public class LoadPathEditorFile : CommandImpl
    {
        /// <summary>
        /// Initializes a new instance of the LoadPathEditorFile class.
        /// </summary>
        public LoadPathEditorFile()
        {
            // Loads are treated as not started by the user unless the caller sets this.
            this.UserAction = false;
        }

        /// <summary>
        /// path of the file to load
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// true if the load was initiated by user
        /// </summary>
        public bool UserAction { get; set; }

        /// <summary>
        /// true if succeeded, false otherwise
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// Determine if a command can execute
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes the Load MAESTRO Path Editor File command.
        /// </summary>
        /// <param name="parameter">Parameter for Load MAESTRO Path Editor File command.</param>
        public override void Execute(object parameter)
        {
            PathEditorToolViewModel viewModel = parameter as PathEditorToolViewModel;

            if (viewModel != null)
            {
                TableEditingBaseModel mainTableModel = null;
                bool isExceptionThrown = false;
                // The flag stays set for the whole load and is cleared at the end, even when
                // nothing was loaded.
                viewModel.PathSimulationViewModel.OnLoadFromFile = true;

                // Only the extensions ".xlsx" and ".psx", in any case, are loaded; any other
                // extension leaves the model null and adds no table.
                if (string.Equals(Path.GetExtension(this.FilePath), ".xlsx", System.StringComparison.OrdinalIgnoreCase))
                {
                    mainTableModel = new PathSimulationModel().Load(this.FilePath, viewModel.SelectedTarget, viewModel.PathSimulationViewModel, out isExceptionThrown);
                }
                else if (string.Equals(Path.GetExtension(this.FilePath), ".psx", System.StringComparison.OrdinalIgnoreCase))
                {
                    mainTableModel = new SavePathSimulationUtils().LoadPathSimulationFile(this.FilePath, viewModel.SelectedTarget, viewModel.PathSimulationViewModel, out isExceptionThrown);
                }

                ///If load succeeded, add the loaded model to the MAESTRO Path Editor table editor
                if (mainTableModel != null)
                {
                    mainTableModel.FilePath = this.FilePath;
                    mainTableModel.Name = Path.GetFileName(this.FilePath);
                    mainTableModel.TableType = TableTypeEnum.PathSimulation;
                    // Reloading the selected file replaces its tab in place; any other file is
                    // added as a new tab.
                    if (viewModel.Model.SelectedTable != null && (viewModel.Model.SelectedTable).FilePath == this.FilePath)
                    {
                        viewModel.Model.TablesList.Replace<TableEditingBaseModel>(viewModel.Model.SelectedTable, mainTableModel);
                    }
                    else
                    {
                        viewModel.Model.TablesList.Add(mainTableModel);
                    }

                    viewModel.Model.SelectedTable = mainTableModel;
                    // A table that loaded with an exception is still shown, followed by an error
                    // message.
                    if (isExceptionThrown)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ErrorMessage, false, "OpenScriptIssues", new string[0]);
                    }
                }

                viewModel.PathSimulationViewModel.OnLoadFromFile = false;
            }
        }
    }
}
