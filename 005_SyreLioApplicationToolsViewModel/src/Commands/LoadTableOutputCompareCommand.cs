/*
 * Lets the user pick a CSV file and replaces the active model's table with its contents. Execute
 * opens a file dialog in the remembered load/save folder, or the application tools folder when
 * none is set. It then calls LoadCSV and remembers the chosen folder. LoadCSV needs a first line
 * such as "First Index:5", then rows of one or two integers. It flattens every number into one
 * list and rebuilds entries from it by mode, matching the layout the save command writes. It also
 * sets the model's index range and table. CanExecute is false only while an active model is
 * running.
 */
using System.IO;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.ViewModel.OutputCompare;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq;
using SyreLio.Tuner.Model;
using System.Windows.Forms;
using SyreLio.ApplicationTools.Model.OutputCompare;
using ModelResources = SyreLio.ApplicationTools.Model.Properties.Resources;
using Common.Logging;
using SyreLio.Core.UI.DynamicDialog;

namespace SyreLio.ApplicationTools.ViewModel.Commands
{
    public class LoadTableOutputCompareCommand : CommandWithToolModel
    {
        public override bool CanExecute(object parameter)
        {
            var vm = parameter as OutputCompareVM;
            if (vm != null)
            {
                var model = vm.GetActiveModel();
                // With no view model or no active model this still returns true; Execute then does
                // nothing.
                if (model != null && model.IsRunning)
                    return false;
            }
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


                    System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                    dialog.Filter = "CSV (*.csv)|*.csv";
                    dialog.FilterIndex = 1;
                    if (vm.ToolModel.SettingsModel == null || string.IsNullOrEmpty(vm.ToolModel.SettingsModel.LoadSavePath))
                        dialog.InitialDirectory = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.ApplicationToolsFolder;
                    else
                        dialog.InitialDirectory = vm.ToolModel.SettingsModel.LoadSavePath;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        LoadCSV(model, dialog.FileName);
                        // The folder is remembered only after a confirmed choice and only if a
                        // settings model exists.
                        if (vm.ToolModel.SettingsModel != null)
                            vm.ToolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(dialog.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the header is missing. It returns true in every other case,
        /// including short files and logged exceptions, and Execute ignores the result.
        /// </summary>
        private bool LoadCSV(OutputCompareModel model, string path)
        {
            try
            {

                char[] delimiter = new char[] { ',' };
                var lines = File.ReadAllLines(path);
                System.Collections.ObjectModel.ObservableCollection<TableEntry> collection = new System.Collections.ObjectModel.ObservableCollection<TableEntry>();
                int firstIdx = -1;

                List<int> numbers = new List<int>();
                // A file with only a header, or nothing at all, leaves the table untouched.
                if (lines.Count() > 1)
                {
                    // Only digits are accepted after the colon, so "First Index : 12" yields 12
                    // and a negative value fails the match.
                    var match = System.Text.RegularExpressions.Regex.Match(lines[0], @"First Index\s*:\s*(?<num>\d+)");
                    if (match.Success == false)
                    {
                        MessagePanel.ShowErrorMessagePanel("Error reading table file", "The table file is invalid", MessageBoxButtons.OK);
                        return false;
                    }
                    firstIdx = int.Parse(match.Groups["num"].Value);
                    // The old table is cleared here, before any row is parsed, while the new
                    // collection is assigned only at the end.
                    model.TableItems.Clear();
                    for (int i = 1; i < lines.Count(); i++)
                    {
                        var line = lines[i];
                        var fields = line.Split(delimiter);
                        int firstValue = 0;
                        int secondValue = 0;
                        // Rows whose first field is not an integer, such as blank lines, are
                        // skipped. A second field that fails to parse still adds 0, so "12,abc"
                        // adds 12 and 0.
                        if (int.TryParse(fields[0], out firstValue))
                        {
                            numbers.Add(firstValue);
                            if (fields.Length > 1)
                            {
                                int.TryParse(fields[1], out secondValue);
                                numbers.Add(secondValue);
                            }
                        }
                    }
                    if (model.Mode == OutputCompareMode.TablePositionTime)
                    {
                        for (int i = 0; i < numbers.Count; i++)
                        {
                            // Position-time makes one entry per number: first index 5 and numbers
                            // [3,8,2] give Index 5, 6, 7. A two-field row therefore becomes two
                            // entries.
                            TableEntry entry = new TableEntry() { Index = i + firstIdx, Pos1 = numbers[i], Pos2 = 0 };
                            collection.Add(entry);
                            model.SetTableEntryChngedEvent(entry);
                        }
                    }
                    else if (model.Mode == OutputCompareMode.TablePosOnPosOff)
                    {
                        for (int i = 0; i < numbers.Count; i += 2)
                        {
                            // On/off takes numbers in pairs, and Index advances by 2 to match the
                            // two drive slots per entry: first index 5 with [3,8,2] gives Index 5
                            // (3,8) and Index 7 (2,0).
                            TableEntry entry = new TableEntry() { Index = i + firstIdx, Pos1 = numbers[i], Pos2 = i + 1 < numbers.Count ? numbers[i + 1] : 0 };
                            collection.Add(entry);
                            model.SetTableEntryChngedEvent(entry);
                        }
                    }
                    {
                        // Counts the array slots the table occupies: one per entry, or two per
                        // entry in on/off mode.
                        var count = collection.Count;
                        if (model.Mode == OutputCompareMode.TablePosOnPosOff)
                            count *= 2;
                        // An oversized table only raises the error message; loading continues and
                        // the table is still assigned.
                        if (count > model.MaxTableIndx)
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Critical, true,
                                "OCLoadIndexRange",
                                count.ToString(), model.TableSelect.ToString(), model.MaxTableIndx.ToString()); 
                        }
                        // The index range is set before the collection is assigned, using the last
                        // slot from GetLastIndex.
                        model.SetTableIndexes(firstIdx, GetLastIndex(collection, model), true);
                        model.TableItems = collection;
                        model.InvalidatePoints();
                    }
                }
            }
            catch (Exception ex)
            {
                // File, parse and empty-table exceptions end up here; they are logged rather than
                // shown, and the method still returns true.
                log.Error(ex.ToString());
            }
            return true;
        }

        /// <summary>
        /// Last used slot is the first entry's Index plus the slot count minus 1. For example,
        /// first index 5 with 3 on/off entries gives 5 - 1 + 6 = 10. collection[0] needs at least
        /// one entry, so an empty collection throws into LoadCSV's handler.
        /// </summary>
        private int GetLastIndex(System.Collections.ObjectModel.ObservableCollection<TableEntry> collection, OutputCompareModel model)
        {
            int answer = 0;
            if (model.Mode == OutputCompareMode.TablePositionTime)
            {
                answer = collection[0].Index - 1 + collection.Count;
            }
            else if (model.Mode == OutputCompareMode.TablePosOnPosOff)
            {
                answer = collection[0].Index - 1 + collection.Count * 2;
            }

            return answer;
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(LoadTableOutputCompareCommand));

    }
}
