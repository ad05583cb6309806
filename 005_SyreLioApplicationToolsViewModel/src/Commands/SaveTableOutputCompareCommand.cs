/*
 * Writes the active output-compare table to a CSV file chosen in a save dialog, in the layout the
 * load command reads back. The dialog opens in the remembered load/save folder, or the application
 * tools folder when none is set, and the chosen folder is then remembered. The file starts with a
 * "First Index:n" header, followed by one line per entry holding its position values. CanExecute
 * is always true, so Execute itself returns quietly when there is no view model or active model.
 */
using System.IO;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.ViewModel.OutputCompare;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Linq;
using System.Linq;
using System.Text;
using SyreLio.Tuner.Model;
using System.Windows.Forms;
using SyreLio.ApplicationTools.Model.OutputCompare;

namespace SyreLio.ApplicationTools.ViewModel.Commands
{
    public class SaveTableOutputCompareCommand : CommandWithToolModel
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var vm = parameter as OutputCompareVM;
            if (vm != null)
            {
                var model = vm.GetActiveModel();
                if (model != null)
                {

                    System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
                    dialog.Filter = "CSV (*.csv)|*.csv";
                    dialog.FilterIndex = 1;
                    if (vm.ToolModel.SettingsModel == null || string.IsNullOrEmpty(vm.ToolModel.SettingsModel.LoadSavePath))
                        dialog.InitialDirectory = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.ApplicationToolsFolder;
                    else
                        dialog.InitialDirectory = vm.ToolModel.SettingsModel.LoadSavePath;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        Save2CSV(model,dialog.FileName);
                        if (vm.ToolModel.SettingsModel != null)
                            vm.ToolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(dialog.FileName);
                    }
                }
            }
        }

        private void Save2CSV(OutputCompareModel model, string path)
        {
            StringBuilder sb = new StringBuilder();
            // The header takes the model's TableFirstIndex, not the first entry's Index; the
            // loader rebuilds every index from this number.
            sb.AppendFormat("First Index:{0}\n",model.TableFirstIndex);
            foreach (var item in model.TableItems)
            {
                if (model.Mode==OutputCompareMode.TablePositionTime)
                {
                    // Format item 0 is skipped, so Index is never written: an entry with Pos1 120
                    // becomes the line "120".
                    sb.AppendFormat("{1}\n", item.Index, item.Pos1);
                }
                else if (model.Mode == OutputCompareMode.TablePosOnPosOff)
                {
                    // An on/off entry with Pos1 120 and Pos2 340 becomes "120,340"; other modes
                    // write only the header.
                    sb.AppendFormat("{1},{2}\n", item.Index, item.Pos1, item.Pos2);
                }
            }
            // Lines end in "\n", and an existing file is replaced; write errors are not caught
            // here.
            File.WriteAllText(path, sb.ToString());
        }
    }
}
