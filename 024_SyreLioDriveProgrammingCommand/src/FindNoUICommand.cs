/*
 * Repeats a search with the search settings already stored in the model, without showing a dialog.
 * Execute clears SearchIn, adds paths according to SearchArea, runs Search and saves the solution
 * model. CanExecute needs only a model and its search model; FindCommand inherits this check.
 */
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;

    public class FindNoUICommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel model = parameter as DriveUPtoolModel;

            model.SearchModelRef.SearchIn.Clear();
            switch (model.SearchModelRef.SearchArea)
            {
                // Area 0: the selected project's active program; the method returns without
                // searching or saving when it is missing.
                case 0:
                    if (model.SelectedProject == null || string.IsNullOrEmpty(model.SelectedProject.ActiveProgramPath))
                    {
                        return;
                    }
                    model.SearchModelRef.SearchIn.Add(model.SelectedProject.ActiveProgramPath);
                    break;

                // Area 1: the active program path of every project in the solution.
                case 1:
                    foreach (DriveProjectModel item in model.Solution.ProjectList)
                    {
                        model.SearchModelRef.SearchIn.Add(item.ActiveProgramPath);
                    }
                    break;

                // Area 2: the active editor's file; the method returns when no editor is active.
                case 2:
                    if (model.ActiveEditorModel == null)
                    {
                        return;
                    }
                    model.SearchModelRef.SearchIn.Add(model.ActiveEditorModel.FilePath);
                    break;
            }

            // An area value outside 0 to 2 reaches this call with SearchIn empty.
            model.SearchModelRef.Search(model);

            // Save model
            model.Solution.SaveModel();
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel model = parameter as DriveUPtoolModel;
            // A missing search model disables the command, because Execute uses it without further
            // checks.
            if (model == null || model.SearchModelRef == null)
            {
                return false;
            }
            return true;
        }
    }
}
