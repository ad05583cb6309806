/*
 * Runs a search after asking the user for its settings in a modal FindView; CanExecute comes from
 * FindNoUICommand. The dialog is filled from the model's search state, and on confirmation the
 * user's choices are written back. The search area then decides which file paths go into SearchIn,
 * the search runs, and the solution model is saved. Cancelling the dialog leaves the search state
 * unchanged and runs nothing.
 */
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.Core.UI.WPF.FindView;
    using SyreLio.DriveProgramming.Model;
    using System.Collections.Generic;

    public class FindCommand : FindNoUICommand
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel model = parameter as DriveUPtoolModel;

            FindView findView = new FindView();
            FindViewModel findViewModel = new FindViewModel();
            findViewModel.CurrentSearch = model.SearchModelRef.CurrentSearch;
            findViewModel.HistoryList = model.SearchModelRef.History;
            findViewModel.CaseSens = model.SearchModelRef.CaseSensitive;
            // The stored search area is an int, cast to SearchLocation for the dialog and back at
            // the write-back; the switch below works on the int values 0, 1 and 2.
            findViewModel.Location = (SearchLocation)model.SearchModelRef.SearchArea;
            findView.DataContext = findViewModel;
            bool? dialogResult = findView.ShowDialog();
            // A false or null dialog result, such as a cancelled or closed dialog, returns before
            // anything is changed.
            if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
            {
                model.SearchModelRef.CurrentSearch = findViewModel.CurrentSearch;
                model.SearchModelRef.CaseSensitive = findViewModel.CaseSens;
                model.SearchModelRef.SearchArea = (int)findViewModel.Location;
                model.SearchModelRef.History = findViewModel.HistoryList;
            }
            else
            {
                return;
            }
            
            // SearchIn is cleared first, so it holds only the paths of the area chosen this time.
            model.SearchModelRef.SearchIn.Clear();

            // Set Location
            switch (model.SearchModelRef.SearchArea)
            { 
                // Area 0 searches the selected project's active program; with no project or no
                // path, the method returns without searching or saving.
                case 0:
                    if (model.SelectedProject == null || string.IsNullOrEmpty(model.SelectedProject.ActiveProgramPath))
                    {
                        return;
                    }
                    model.SearchModelRef.SearchIn.Add(model.SelectedProject.ActiveProgramPath);
                    break;

                case 1:
                    // Area 1 adds the active program path of every project in the solution,
                    // without checking for empty paths.
                    foreach (DriveProjectModel item in model.Solution.ProjectList)
                    {
                        model.SearchModelRef.SearchIn.Add(item.ActiveProgramPath);
                    }
                    break;

                case 2:
                    // Area 2 searches the file of the active editor and returns early when no
                    // editor is active.
                    if (model.ActiveEditorModel == null)
                    {
                        return;
                    }
                    model.SearchModelRef.SearchIn.Add(model.ActiveEditorModel.FilePath);
                    break;
            }

            // Any other area value leaves SearchIn empty, yet Search still runs and the solution
            // is saved afterwards.
            model.SearchModelRef.Search(model);
            
            // Save model
            model.Solution.SaveModel();
        }
    }
}
