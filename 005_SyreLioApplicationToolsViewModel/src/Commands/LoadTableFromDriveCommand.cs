/*
 * Reads the active output-compare table back from the connected drive into the entries already in
 * the model, as a cancellable long operation with a progress dialog. CanExecute uses the same
 * conditions as the download command: an active model that is not running and a connected
 * single-axis target. Execute rechecks them, stores the model, sets PerformUpload as the work
 * delegate and starts. The existing entries decide which array slots are read and how many. Each
 * read overwrites Pos1, and Pos2 in on/off mode, so the table's size and indexes stay as they
 * were.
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
    public class LoadTableFromDriveCommand : CommandWithToolModel
    {
        private LongOperationWithProgress _longOp = new LongOperationWithProgress();

        private bool _CancelOperation;
        private OutputCompareModel _model;

        public override bool CanExecute(object parameter)
        {
            var vm = parameter as OutputCompareVM;
            if (vm != null)
            {
                // CanExecute writes the active model into the shared field as a side effect;
                // Execute overwrites it again before starting.
                _model = vm.GetActiveModel();
                if (_model != null)
                {
                    var target = vm.ToolModel.SelectedTarget as SingleAxisTargetModel;
                    if (target != null && target.Connected && _model.IsNotRunning)
                        return true;
                }
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            // The recheck keeps a stale button press from starting a read while the drive is
            // disconnected or the model is running.
            if (!CanExecute(parameter))
                return;
            var vm = parameter as OutputCompareVM;
            if (vm == null)
                return;
            _model = vm.GetActiveModel();
            _longOp.DoWork = PerformUpload;
            _longOp.DialogSize = new System.Windows.Size(400, 60);
            _longOp.Title = "Load table from Drive";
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

        private void PerformUpload()
        {
            // Cleared on each run so a cancel from an earlier run does not cut this one short.
            _CancelOperation = false;
            if (_model != null)
            {
                if (_model.NeedToSendTableSelect())
                    _model.SendParameter(_model.TableSelectCmd, _model.TableSelect);

                string cmd;
                // Send commands to read the table.
                int total = _model.TableItems.Count;
                int actual = 0;
                foreach (var entry in _model.TableItems)
                {
                    actual++;
                    switch (_model.Mode)
                    {
                        case OutputCompareMode.TablePositionTime:
                            cmd = OutputCompareUtils.GetVirtualArrayCommand(_model,entry.Index);
                            // The drive's value replaces the local Pos1; entries are updated,
                            // never added or removed.
                            entry.Pos1 = _model.SendCommandReturnInt(cmd);
                            break;
                        case OutputCompareMode.TablePosOnPosOff:
                            int index = 0;
                            index = entry.Index;
                            // As in the download, an on/off entry with Index 10 reads slot 10 into
                            // Pos1 and slot 11 into Pos2.
                            cmd = OutputCompareUtils.GetVirtualArrayCommand(_model, index);
                            entry.Pos1 = _model.SendCommandReturnInt(cmd);

                            cmd = OutputCompareUtils.GetVirtualArrayCommand(_model, index + 1);
                            entry.Pos2 = _model.SendCommandReturnInt(cmd);
                            break;
                        // Other modes read nothing, but the entry still counts toward progress.
                        default:
                            break;
                    }
                    // Integer percent, e.g. entry 5 of 20 gives 25; total is non-zero whenever the
                    // loop body runs.
                    int progress = actual * 100 / total;
                    _longOp.ReportProgress(progress);
                    // After a cancel, entries already read hold drive values while the rest keep
                    // their previous values.
                    if (_CancelOperation)
                        break;
                }
            }
        }
    }
}
