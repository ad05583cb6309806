/*
 * Trigger action that opens a modal dialog for adding or editing frequency items of the bound
 * FrequencyEditorBaseVM. It fills an EditFrequencyItemsViewModel with frequency and amplitude
 * limits, then picks the initial from/to range. For an existing plant item with a marker cursor or
 * rider, the range comes from the chart cursors; otherwise it comes from the selected grid rows
 * sorted by frequency. AddingMode chooses between AddFrequencyDialog with new items and
 * EditFrequencyDialog with copies of the selected frequency list. The window position is restored
 * from, and saved back to, the VM separately for each mode.
 */
using SyreLio.Core.UI;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Recorder.Model;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Interop;

namespace SyreLio.Tuner.View.Actions
{
    public class OpenFrequencyEditWindow : TriggerAction<Control>
    {
        public static readonly DependencyProperty SelectedRowsProperty =
            DependencyProperty.Register("SelectedRows", typeof(IList), typeof(OpenFrequencyEditWindow), new UIPropertyMetadata(null));

        public IList SelectedRows
        {
            get
            {
                return (IList)GetValue(SelectedRowsProperty);
            }
            set
            {
                SetValue(SelectedRowsProperty, value);
            }
        }

        /// <summary>
        /// Defaults to false. It switches between the add and edit dialogs, their heights and their
        /// remembered positions.
        /// </summary>
        public static readonly DependencyProperty AddingModeProperty =
           DependencyProperty.Register("AddingMode", typeof(bool), typeof(OpenFrequencyEditWindow), new UIPropertyMetadata(false));

        public bool AddingMode
        {
            get
            {
                return (bool)GetValue(AddingModeProperty);
            }
            set
            {
                SetValue(AddingModeProperty, value);
            }
        }

        public static readonly DependencyProperty VMProperty =
            DependencyProperty.Register("VM", typeof(FrequencyEditorBaseVM), typeof(OpenFrequencyEditWindow), new UIPropertyMetadata(null));

        public FrequencyEditorBaseVM VM
        {
            get
            {
                return (FrequencyEditorBaseVM)GetValue(VMProperty);
            }
            set
            {
                SetValue(VMProperty, value);
            }
        }

        protected override void Invoke(object parameter)
        {
            EditFrequencyItemsViewModel viewModel = new EditFrequencyItemsViewModel();
            viewModel.FrequencyEditorVM = VM;
            viewModel.MinFrequency = VM.Model.ExperimentFrequencies.MinValidFrequency;
            viewModel.MaxFrequency = VM.Model.ExperimentFrequencies.MaxValidFrequency;

            // Amplitude limits derive from CL[1]. The minimum is CL rounded to two decimals
            // divided by 100, but never below 0.01: CL 0.5 gives 0.005, raised to 0.01, and CL 3
            // gives 0.03. The maximum is set to the rounded CL only when the target is connected.
            double CL = VM.GetBestParamValueAsDouble("CL[1]");
            viewModel.MinAmplitude = System.Math.Max(0.01, System.Math.Round(CL, 2) / 100);

            if (VM.ToolModel.SelectedTarget.Connected)
                viewModel.MaxAmplitude = System.Math.Round(CL, 2);

            string selectedItemName = VM.Model.SelectedPlantItem.Name;

            FrequencyItem selectedFromRow = null, selectedToRow = null;

            bool isCursorRow = false;

            // For the item named "New" the chart cursors are ignored and only the grid selection
            // can set the range.
            if (selectedItemName != "New")
            {
                ChartVolatileData chartVolatile = VM.RecorderModel.DispData.ChartDataList[0].ChartVolatile;
                if (chartVolatile.HasMarkerCursor || chartVolatile.RiderIndex != null)
                {
                    double CursorRightPost = chartVolatile.CursorRight.Position.X;
                    double CursorLeftPost = chartVolatile.CursorLeft.Position.X;

                    // The swap makes CursorRightPost the smaller X and CursorLeftPost the larger.
                    // For example, right 800 and left 100 become 100 and 800, so the from row is
                    // always looked up at the lower position.
                    if (CursorRightPost > CursorLeftPost)
                    {
                        CursorRightPost = CursorLeftPost;
                        CursorLeftPost = chartVolatile.CursorRight.Position.X;
                    }
                    isCursorRow = true;
                    selectedFromRow = GetClosestTableFrequency(CursorRightPost, true);
                    selectedToRow = GetClosestTableFrequency(CursorLeftPost, false);
                }
            }

            // A cursor range takes precedence over the grid selection. Selected rows are sorted by
            // frequency so the lowest and highest become the range whatever the selection order;
            // entries that are not FrequencyItem are skipped.
            if (!isCursorRow && SelectedRows != null && SelectedRows.Count > 0)
            {
                IOrderedEnumerable<FrequencyItem> rows = SelectedRows.OfType<FrequencyItem>().OrderBy(x => x.Frequency);
                selectedFromRow = rows.First();
                selectedToRow = rows.Last();
            }

            Window w;

            if (AddingMode)
            {
                w = new AddFrequencyDialog();
                viewModel.ItemsSource = new List<FrequencyItem>();
                // One point is proposed when the list already has items, and 100 when it is empty.
                viewModel.NumberOfPoint = VM.Model.SelectedFrequencyList.Count > 0 ? 1 : 100;

                if (selectedFromRow == null)
                {
                    // With no range, the defaults span 5 to 1250. The start amplitude is
                    // CurrentLevel percent of CL, capped at CL, floored at MinAmplitude and
                    // rounded to two decimals: CL 2 at level 50 gives 1.0.
                    viewModel.SelectedFromRow = new FrequencyItem
                    {
                        Frequency = 5,
                        Amplitude = System.Math.Round(System.Math.Max(viewModel.MinAmplitude,System.Math.Min(VM.Model.CurrentLevel * CL / 100, CL)), 2)
                    };

                    viewModel.SelectedToRow = new FrequencyItem { Frequency = 1250 };
                }
                else
                {
                    // The new range copies the selected frequencies but takes its amplitude from
                    // the upper row.
                    viewModel.SelectedFromRow = new FrequencyItem { Frequency = selectedFromRow.Frequency, Amplitude = selectedToRow.Amplitude };
                    viewModel.SelectedToRow = new FrequencyItem { Frequency = selectedToRow.Frequency };
                }

                // Both ends of an added range always start with the same amplitude.
                viewModel.SelectedToRow.Amplitude = viewModel.SelectedFromRow.Amplitude;
            }
            else
            {
                w = new EditFrequencyDialog();

                // Edit mode works on copies of the model's items, so edits in the dialog do not
                // change the model's FrequencyItem objects directly.
                viewModel.ItemsSource = new List<FrequencyItem>();
                foreach (FrequencyItem item in VM.Model.SelectedFrequencyList)
                {
                    viewModel.ItemsSource.Add(new FrequencyItem { Index = item.Index, Frequency = item.Frequency, Amplitude = item.Amplitude });
                }

                if (selectedFromRow != null)
                {
                    // The range is matched back to the copies by equal Frequency, because the
                    // selected rows are model or grid objects, not the copies. With no range, the
                    // whole list from first to last is selected.
                    viewModel.SelectedFromRow = viewModel.ItemsSource.First(x => x.Frequency == selectedFromRow.Frequency);
                    viewModel.SelectedToRow = viewModel.ItemsSource.First(x => x.Frequency == selectedToRow.Frequency);
                }
                else
                {
                    viewModel.SelectedFromRow = viewModel.ItemsSource.First();
                    viewModel.SelectedToRow = viewModel.ItemsSource.Last();
                }
            }

            viewModel.AddingMode = AddingMode;

            w.DataContext = viewModel;
            w.Width = 400;
            w.Height = (AddingMode ? 258 : 210);
            w.ResizeMode = ResizeMode.NoResize;

            // A stored Top of 0 is treated as no remembered position, and the dialog is centred on
            // screen instead.
            if (AddingMode && VM.LastAddTop != 0)
            {
                w.WindowStartupLocation = WindowStartupLocation.Manual;
                w.Top = VM.LastAddTop;
                w.Left = VM.LastAddLeft;
            }
            else if (!AddingMode && VM.LastEditTop != 0)
            {
                w.WindowStartupLocation = WindowStartupLocation.Manual;
                w.Top = VM.LastEditTop;
                w.Left = VM.LastEditLeft;
            }
            else
            {
                w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            IntPtr handle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            WindowInteropHelper helper = new WindowInteropHelper(w);
            helper.Owner = handle;
            // The position is read after ShowDialog returns, once the dialog has closed, and is
            // stored for the next opening in the same mode. Any exception is swallowed, and in
            // that case no position is saved.
            try
            {
                w.ShowDialog();
                if (AddingMode)
                {
                    VM.LastAddTop = w.Top;
                    VM.LastAddLeft = w.Left;
                }
                else
                {
                    VM.LastEditTop = w.Top;
                    VM.LastEditLeft = w.Left;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Finds the item of the selected frequency list nearest to the given frequency. It takes
        /// the first item at or above it, and if that is not an exact match, uses the last item
        /// below when that one is closer or nothing lies above. On a tie, the upper item is kept
        /// for the start (isFirst) and the lower item for the end: with items 10 and 20 at
        /// frequency 15, the from row is 20 and the to row is 10. Nearest-neighbour results depend
        /// on the list being in ascending frequency order, and an empty list gives null.
        /// </summary>
        private FrequencyItem GetClosestTableFrequency(double frequency, bool isFirst)
        {
            NotifyDirtyCollection<FrequencyItem> FrequencyItemCollection = VM.Model.SelectedFrequencyList;
            FrequencyItem lowerOrEqPoint = FrequencyItemCollection.FirstOrDefault(x => x.Frequency >= frequency);

            if (lowerOrEqPoint == null || lowerOrEqPoint.Frequency > frequency)
            {
                FrequencyItem lowerPoint = FrequencyItemCollection.LastOrDefault(x => x.Frequency < frequency);

                if (lowerPoint != null)
                {
                    if (lowerOrEqPoint == null || (frequency - lowerPoint.Frequency) < (lowerOrEqPoint.Frequency - frequency) || (!isFirst && frequency - lowerPoint.Frequency == lowerOrEqPoint.Frequency - frequency))
                    {
                        lowerOrEqPoint = lowerPoint;
                    }
                }
            }


            return lowerOrEqPoint;

        }
    }
}
