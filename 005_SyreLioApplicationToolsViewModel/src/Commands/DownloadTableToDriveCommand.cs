/*
 * Writes the active output-compare table from the view model to the connected single-axis drive as
 * a long operation with a progress dialog. CanExecute needs an OutputCompareVM parameter with an
 * active model that is not running and a connected SingleAxisTargetModel as the selected target.
 * Execute stores the active model in a field, sets PerformDownload as the work delegate with a
 * cancel command that raises a flag, and starts the operation. PerformDownload then sends each
 * entry's values as virtual-array set commands, reporting percent progress and checking the cancel
 * flag after every entry.
 */
using System.Linq;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.ViewModel.OutputCompare;
using SyreLio.Core.UI.WPF;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using ModelResources = SyreLio.ApplicationTools.Model.Properties.Resources;
using SyreLio.ApplicationTools.Model.OutputCompare;

namespace SyreLio.ApplicationTools.ViewModel.Commands
{
    public class DownloadTableToDriveCommand : CommandWithToolModel
    {
        /// <summary>
        /// One long-operation instance serves every run; Execute reassigns its work delegate, title
        /// and cancel command each time.
        /// </summary>
        private LongOperationWithProgress _longOp = new LongOperationWithProgress();

        /// <summary>
        /// Raised by the cancel command and cleared when PerformDownload starts, so a cancel from
        /// an earlier run does not stop a new one.
        /// </summary>
        private bool _CancelOperation;
        /// <summary>
        /// Captured by Execute and read later by PerformDownload, which is how the work delegate
        /// knows which table to send.
        /// </summary>
        private OutputCompareModel _model;

        public override bool CanExecute(object parameter)
        {
            var vm = parameter as OutputCompareVM;
            if (vm != null)
            {
                var model = vm.GetActiveModel();
                if (model != null)
                {
                    var target = vm.ToolModel.SelectedTarget as SingleAxisTargetModel;
                    if (target != null && target.Connected && model.IsNotRunning)
                        return true;
                }
            }
            return false;
        }

        public override void Execute(object parameter)
        {

            var vm = parameter as OutputCompareVM;
            if (vm == null)
                return;
            // Execute does not recheck CanExecute, so this may be null; PerformDownload then sends
            // nothing.
            _model = vm.GetActiveModel();
            _longOp.DoWork = PerformDownload;
            _longOp.DialogSize = new System.Windows.Size(400, 60);
            _longOp.Title = "Download table";
            _longOp.CancelCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(CancelOperation, canCancelOperation);
            _longOp.Start();

        }

        private void CancelOperation()
        {
            _CancelOperation = true;
        }

        private bool canCancelOperation()
        {
            return true;
        }

        private void PerformDownload()
        {
            _CancelOperation = false;
            if (_model != null)
            {
                // When the model says so, the table select goes out before any entry write.
                if (_model.NeedToSendTableSelect())
                    _model.SendParameter(_model.TableSelectCmd, _model.TableSelect);

                string cmd;
                // Send commands to write the table.
                int total = _model.TableItems.Count;
                int actual = 0;
                foreach (var entry in _model.TableItems)
                {
                    actual++;
                    switch (_model.Mode)
                    {
                        case OutputCompareMode.TablePositionTime:

                            // Position-time entries use one array slot each, at entry.Index,
                            // holding Pos1.
                            cmd = OutputCompareUtils.GetVirtualArrayCommand(_model, entry.Index);
                            _model.SendCommandSetValue(cmd, entry.Pos1);
                            break;
                        case OutputCompareMode.TablePosOnPosOff:

                            // On/off entries use two consecutive slots: entry Index 10 writes Pos1
                            // to slot 10 and Pos2 to slot 11.
                            cmd = OutputCompareUtils.GetVirtualArrayCommand(_model, entry.Index);
                            _model.SendCommandSetValue(cmd, entry.Pos1);

                            cmd = OutputCompareUtils.GetVirtualArrayCommand(_model, entry.Index + 1);
                            _model.SendCommandSetValue(cmd, entry.Pos2);
                            break;
                    }
                    // Integer percent: after entry 3 of 8 this is 300 / 8 = 37; total cannot be
                    // zero here because the loop body never runs on an empty table.
                    int progress = actual * 100 / total;
                    _longOp.ReportProgress(progress);
                    // The flag is checked only after an entry is fully sent, so the current entry
                    // always completes and the entries already written stay on the drive.
                    if (_CancelOperation)
                        break;
                }
            }
        }
    }
}
