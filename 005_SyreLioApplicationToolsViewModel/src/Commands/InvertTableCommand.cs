/*
 * Reverses the active output-compare table in place, so the last values come first. CanExecute
 * returns true unless an active model exists and is running. Execute pairs entry i with entry
 * Count-1-i across the first half of the table and hands each pair to SwapData, then calls
 * InvalidatePoints once. In position-time mode only Pos1 values move. In on/off mode each pair
 * cross-swaps, so on and off positions trade roles, and an odd middle entry swaps its own two
 * values. The Index fields never change; only the positions move between entries.
 */
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.ViewModel.OutputCompare;
using SyreLio.Tools.Model;
using System;
using System.Linq;
using SyreLio.ApplicationTools.Model.OutputCompare;


namespace SyreLio.ApplicationTools.ViewModel.Commands
{
    public class InvertTableCommand : CommandWithToolModel
    {
        public override bool CanExecute(object parameter)
        {
            var vm = parameter as OutputCompareVM;
            if (vm != null)
            {
                var model = vm.GetActiveModel();
                if (model != null)
                {
                    if (model.IsRunning)
                        return false;
                }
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
                    // Last valid position; for an empty table it is -1, but neither loop runs
                    // then.
                    int max = model.TableItems.Count()-1;
                    if (model.Mode==OutputCompareMode.TablePositionTime)
                    {
                        // Count / 2 pairs: with 5 entries, i = 0 swaps 0 and 4 and i = 1 swaps 1
                        // and 3, while entry 2 keeps its single Pos1 unchanged.
                        for (int i = 0; i < model.TableItems.Count / 2; i++)
                        {
                            var entry = model.TableItems[i];
                            var mirroredEntry = model.TableItems[max - i];
                            SwapData(OutputCompareMode.TablePositionTime, entry, mirroredEntry);
                        }
                        model.InvalidatePoints();
                    }
                    else if (model.Mode == OutputCompareMode.TablePosOnPosOff)
                    {
                        for (int i = 0; i < model.TableItems.Count / 2; i++)
                        {
                            var entry = model.TableItems[i];
                            var mirroredEntry = model.TableItems[max - i];
                            SwapData(OutputCompareMode.TablePosOnPosOff, entry, mirroredEntry);
                        }
                        // The middle entry has no partner, yet its on and off values must still
                        // trade places; with 5 entries it is index 5 / 2 = 2.
                        if (model.TableItems.Count%2==1)
                        {
                            var itemCenter = model.TableItems[(model.TableItems.Count)/2];
                            SwapData(OutputCompareMode.TablePosOnPosOff, itemCenter, itemCenter);
                        }
                        model.InvalidatePoints();
                    }

                }

            }
        }

        /// <summary>
        /// Null entries are skipped. The same entry passed twice swaps its own Pos1 and Pos2. For
        /// two different entries, position-time swaps Pos1 only, while on/off crosses the values:
        /// item1 (10,20) and item2 (30,40) become (40,30) and (20,10), which keeps each pair in
        /// on-then-off order after reversal.
        /// </summary>
        private void SwapData(OutputCompareMode outputCompareMode, TableEntry item1, TableEntry item2)
        {
            if (item1!=null && item2!=null)
            {
                if (item1 == item2)
                {
                    int tmp = item1.Pos1;
                    item1.Pos1 = item1.Pos2;
                    item1.Pos2 = tmp;
                }
                else
                {

                    if (outputCompareMode==OutputCompareMode.TablePositionTime)
                    {
                        int tmp = item1.Pos1;
                        item1.Pos1 = item2.Pos1;
                        item2.Pos1 = tmp;
                    }
                    else if (outputCompareMode == OutputCompareMode.TablePosOnPosOff)
                    {
                        int tmp = item1.Pos1;
                        item1.Pos1 = item2.Pos2;
                        item2.Pos2 = tmp;

                        tmp = item1.Pos2;
                        item1.Pos2 = item2.Pos1;
                        item2.Pos1 = tmp;
                    }
                }
            }
        }
    }
}
