/*
 * Opens a modal EditPoint dialog, owned by the main window, to edit the point layout of the
 * experiment error table. Point count, interval, start and end, modulo flag and roll-over position
 * are copied from DriveModel.ExperimentErrorTableModel into a fresh DriveErrorTableModel on the
 * Experiment tab. That model is wrapped in an ExperimentEditPointVM before the dialog is shown.
 * Only when OKClicked is set does the edited table replace DriveModel's, after which the bound
 * Command may run.
 */
using SyreLio.Core.UI;
using SyreLio.ErrorMapping.Model;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.View.Properties;
using SyreLio.ErrorMapping.View.Verification;
using SyreLio.ErrorMapping.ViewModel;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Interop;

namespace SyreLio.ErrorMapping.View.Action
{
    public class OpenEditPointsExperimentAction : EventToCommand
    {
        public static readonly DependencyProperty DriveModelProperty =
           DependencyProperty.Register("DriveModel", typeof(DriveErrorMappingEditingModel), typeof(OpenEditPointsExperimentAction), new PropertyMetadata(null));

        public DriveErrorMappingEditingModel DriveModel
        {
            get { return (DriveErrorMappingEditingModel)GetValue(DriveModelProperty); }
            set { SetValue(DriveModelProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            Window edtiPointsWin = new EditPoint();
            edtiPointsWin.Title = Resources.EditExperimentPointsTitle;
            var mainHandle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            var helper = new WindowInteropHelper(edtiPointsWin);
            // Owning the dialog by the main window's handle keeps it above that window, even
            // though the main window is reached through MainWindowHolder rather than through a WPF
            // Owner.
            helper.Owner = mainHandle;
            

            ExperimentEditPointVM vm = new ExperimentEditPointVM { IsDrive = true, ErrTblDrive = new DriveErrorTableModel { SelectedTab = TabEnum.Experiment } };
            DriveErrorTableModel model = DriveModel.ExperimentErrorTableModel;
            vm.ErrTblDrive.InsertValuesFlag = false;
            vm.ErrTblDrive.NumberOfPoint = model.NumberOfPoint;
            vm.ErrTblDrive.Interval = model.Interval;
            vm.ErrTblDrive.StartPosition = model.StartPosition;
            vm.ErrTblDrive.EndPosition = model.EndPosition;
            vm.ErrTblDrive.SetFlagsToInsert();
            vm.ErrTblDrive.IsModulo = model.IsModulo;
            vm.ErrTblDrive.RollOverPosition = model.RollOverPosition;
            vm.MaxNumberOfPoint = 50000;
            edtiPointsWin.DataContext = vm;
            vm.RegisterDriveModuloParamsEvents();
            vm.SetIsErrorModuloParams();
            edtiPointsWin.ShowDialog();
            // ShowDialog blocks until the dialog closes, so a dialog left without OK leaves
            // DriveModel and the command untouched.
            if (vm.OKClicked)
            {
                if (vm.IsDrive)
                {
                    DriveModel.ExperimentErrorTableModel = vm.ErrTblDrive;
                }
                // base.Invoke is the EventToCommand handling that runs the bound Command; it is
                // skipped when no command is bound.
                if (Command != null)
                {
                    base.Invoke(parameter);
                }
            }
        }
    }
}
