/*
 * Generates new frequency rows between two chosen rows, or reshapes amplitudes over an existing
 * range of rows, and passes the result to FrequencyEditorVM. The two selection setters subscribe
 * to each selected row's PropertyChanged and, together with AddingMode, rerun
 * CheckReplaceModeEnabled. That check allows replace mode only when some model frequency already
 * lies in the selected span. Apply is reached directly or through the object overload at the end.
 * It reads NumberOfPoint, IsLogaritmic, IsLinear and ReplaceMode, writes into ItemsSource, and
 * then calls AddRows or UpdateRows, so ItemsSource and FrequencyEditorVM must be set first.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Core.UI;

#endregion

namespace SyreLio.Tuner.ViewModel
{

    /// <summary>
    /// EditFrequencyItemsViewModel
    /// </summary>
    public class EditFrequencyItemsViewModel : INotifyPropertyChanged, IApplyAble
    {
        #region Public Properties

        #region FilterVM
        /// <summary>
        /// Gets or sets the FrequencyEditorVM.
        /// </summary>
        public FrequencyEditorBaseVM FrequencyEditorVM { get; set; }
        #endregion FilterVM

        #region CloneForEdit
        /// <summary>
        /// Gets or sets the cloneForEdit.
        /// </summary>
        private Func<object, object> cloneForEdit;
        /// <summary>
        /// Gets or sets the cloneForEdit.
        /// </summary>
        public Func<object, object> CloneForEdit
        {
            get
            {
                return cloneForEdit;
            }

            set
            {
                cloneForEdit = value;
            }
        }
        #endregion CloneForEdit

        #region AddingMode
        /// <summary>
        /// Gets or sets the AddingMode.
        /// </summary>
        private bool _AddingMode;
        /// <summary>
        /// Gets or sets the AddingMode.
        /// </summary>
        public bool AddingMode
        {
            get
            {
                return _AddingMode;
            }
            set
            {
                // The setter acts only on a real change, so setting the same value again does not
                // rerun the replace check.
                if (_AddingMode != value)
                {
                    _AddingMode = value;
                    // Turning adding mode on with both rows selected can enable replace mode, but
                    // turning it off leaves ReplaceModeEnabled at its last value, because the
                    // check returns early outside adding mode.
                    CheckReplaceModeEnabled();
                }
            }
        }
        #endregion AddingMode

        #region IsLinear
        /// <summary>
        /// Gets or sets the IsLinear.
        /// </summary>
        private bool isLinear;
        /// <summary>
        /// Gets or sets the IsLinear.
        /// </summary>
        public bool IsLinear
        {
            get
            {
                return isLinear;
            }

            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged.
                isLinear = value;
                OnPropertyChanged("IsLinear");
            }
        }
        #endregion IsLinear

        #region NumberOfPoint
        /// <summary>
        /// Apply divides the span into NumberOfPoint - 1 gaps, and any value of 1 or less is
        /// treated as a single gap. Apply may also lower this count when generated points would run
        /// past the end frequency.
        /// </summary>
        int numberOfPoint = 1;

        /// <summary>
        /// Gets or sets the NumberOfPoint.
        /// </summary>
        public int NumberOfPoint
        {
            get
            {
                return numberOfPoint;
            }

            set
            {
                // Unlike most setters here, this one raises no PropertyChanged, including when
                // Apply reduces the count.
                numberOfPoint = value;
            }
        }
        #endregion NumberOfPoint

        #region IsLogaritmic
        /// <summary>
        /// Defaults to logarithmic spacing, so Apply uses log10 spacing unless this is set to
        /// false.
        /// </summary>
        bool isLogaritmic = true;

        /// <summary>
        /// Gets or sets the IsLogaritmic.
        /// </summary>
        public bool IsLogaritmic
        {
            get
            {
                return isLogaritmic;
            }

            set
            {
                isLogaritmic = value;
                OnPropertyChanged("IsLogaritmic");
            }
        }
        #endregion IsLogaritmic

        #region SelectedFromRow
        /// <summary>
        /// Gets or sets the SelectedFromRow.
        /// </summary>
        private FrequencyItem _selectedFromRow;
        /// <summary>
        /// Gets or sets the SelectedFromRow.
        /// </summary>
        public FrequencyItem SelectedFromRow
        {
            get
            {
                return _selectedFromRow;
            }
            set
            {
                if(_selectedFromRow != value)
                {
                    // Unhooks the previous row so that Frequency edits on rows that are no longer
                    // selected stop triggering replace checks.
                    if (_selectedFromRow != null)
                    {
                        _selectedFromRow.PropertyChanged -= SelectedRow_PropertyChanged;
                    }
                    _selectedFromRow = value;
                    if (_selectedFromRow != null)
                    {
                        // Hooks the new row so that editing its Frequency re-evaluates whether
                        // replace mode is allowed.
                        _selectedFromRow.PropertyChanged += SelectedRow_PropertyChanged;
                    }
                    OnPropertyChanged("SelectedFromRow");
                    // A new endpoint changes the frequency span, so replace eligibility has to be
                    // recomputed.
                    CheckReplaceModeEnabled();
                }
            }
        }
        #endregion SelectedFromRow

        #region SelectedToRow
        /// <summary>
        /// Gets or sets the SelectedToRow.
        /// </summary>
        private FrequencyItem _selectedToRow;

        /// <summary>
        /// Gets or sets the SelectedToRow.
        /// </summary>
        public FrequencyItem SelectedToRow
        {
            get
            {
                return _selectedToRow;
            }
            set
            {
                if(_selectedToRow != value)
                {
                    if (_selectedToRow != null)
                    {
                        _selectedToRow.PropertyChanged -= SelectedRow_PropertyChanged;
                    }
                    _selectedToRow = value;
                    if (_selectedToRow != null)
                    {
                        _selectedToRow.PropertyChanged += SelectedRow_PropertyChanged;
                    }
                    OnPropertyChanged("SelectedToRow");
                    CheckReplaceModeEnabled();
                }
            }
        }
        #endregion SelectedToRow

        #region ItemsSource
        /// <summary>
        /// Gets or sets the ItemsSource.
        /// </summary>
        private List<FrequencyItem> itemsSource;

        /// <summary>
        /// Gets or sets the ItemsSource.
        /// </summary>
        public List<FrequencyItem> ItemsSource
        {
            get
            {
                return itemsSource;
            }

            set
            {
                itemsSource = value;
                OnPropertyChanged("ItemsSource");
            }
        }
        #endregion ItemsSource

        #region MinFrequency
        double _minFrequency = 1;

        /// <summary>
        /// Gets or sets the MinFrequency.
        /// </summary>
        public double MinFrequency
        {
            get
            {
                return _minFrequency;
            }
            set
            {
                if (_minFrequency != value)
                {
                    _minFrequency = value;
                    OnPropertyChanged("MinFrequency");
                }
            }
        }
        #endregion MinFrequency

        #region MaxFrequency
        double _maxFrequency = 1250;

        /// <summary>
        /// Gets or sets the MaxFrequency.
        /// </summary>
        public double MaxFrequency
        {
            get
            {
                return _maxFrequency;
            }
            set
            {
                if (_maxFrequency != value)
                {
                    _maxFrequency = value;
                    OnPropertyChanged("MaxFrequency");
                }
            }
        }
        #endregion MaxFrequency


        #region MaxAmplitude
        /// <summary>
        /// Gets or sets the MaxAmplitude.
        /// </summary>
        private double? _maxAmplitude;
        /// <summary>
        /// Gets or sets the MaxAmplitude.
        /// </summary>
        public double? MaxAmplitude
        {
            get
            {
                return _maxAmplitude;
            }
            set
            {
                if (_maxAmplitude != value)
                {
                    _maxAmplitude = value;
                    OnPropertyChanged("MaxAmplitude");
                }
            }
        }
        #endregion MaxAmplitude

        #region MinAmplitude
        /// <summary>
        /// Gets or sets the MinAmplitude.
        /// </summary>
        private double _minAmplitude;
        /// <summary>
        /// Gets or sets the MinAmplitude.
        /// </summary>
        public double MinAmplitude
        {
            get
            {
                return _minAmplitude;
            }
            set
            {
                if (_minAmplitude != value)
                {
                    _minAmplitude = value;
                    OnPropertyChanged("MinAmplitude");
                }
            }
        }
        #endregion MinAmplitude

        #region ReplaceModeEnabled
        bool _replaceModeEnabled;
        /// <summary>
        /// Gets or sets the ReplaceModeEnabled.
        /// </summary>
        public bool ReplaceModeEnabled
        {
            get
            {
                return _replaceModeEnabled;
            }
            set
            {
                if (_replaceModeEnabled != value)
                {
                    _replaceModeEnabled = value;
                    OnPropertyChanged("ReplaceModeEnabled");
                    // Disabling forces ReplaceMode off, so ReplaceMode cannot stay true while it
                    // is not allowed.
                    if (!_replaceModeEnabled)
                    {
                        ReplaceMode = false;
                    }
                }
            }
        }
        #endregion ReplaceModeEnabled

        #region ReplaceMode
        /// <summary>
        /// Gets or sets the ReplaceMode.
        /// </summary>
        private bool _replaceMode;
        /// <summary>
        /// Gets or sets the ReplaceMode.
        /// </summary>
        public bool ReplaceMode
        {
            get
            {
                return _replaceMode;
            }
            set
            {
                if (_replaceMode != value)
                {
                    _replaceMode = value;
                    OnPropertyChanged("ReplaceMode");
                }
            }
        }
        #endregion ReplaceMode
        #endregion Public Properties

        #region CTR
        /// <summary>
        /// Initializes a new instance of the <see cref="EditFrequencyItemsViewModel"/> class.
        /// </summary>
        public EditFrequencyItemsViewModel()
        {
            // Assigns the copier that builds a fresh FrequencyItem from a row.
            CloneForEdit = GetClonedFilterRow;
            CheckReplaceModeEnabled();
        }

        #endregion CTR

        #region Private Methods

        #region SelectedRow_PropertyChanged
        /// <summary>
        /// Handles the PropertyChanged event of the SelectedRow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void SelectedRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Frequency changes matter here, because the replace span depends on nothing
            // else.
            switch (e.PropertyName)
            {
                case "Frequency":
                    CheckReplaceModeEnabled();
                    break;
            }
        }
        #endregion SelectedRow_PropertyChanged

        #region CheckReplaceModeEnabled
        /// <summary>
        /// Checks the replace mode enabled.
        /// </summary>
        private void CheckReplaceModeEnabled()
        {
            // When any of these conditions fails, ReplaceModeEnabled keeps whatever value it had
            // before.
            if (AddingMode && SelectedFromRow != null && SelectedToRow != null)
            {
                double fromFreq = SelectedFromRow.Frequency;
                double toFreq = SelectedToRow.Frequency;
                // Orders the bounds so the selection order does not matter: a from of 200 and a to
                // of 50 give the span 50 to 200.
                if (fromFreq > toFreq)
                {
                    fromFreq = toFreq;
                    toFreq = SelectedFromRow.Frequency;
                }
                // Both ends are inclusive, so an existing frequency equal to either selected
                // frequency is enough to enable replace.
                ReplaceModeEnabled = FrequencyEditorVM.Model.SelectedFrequencyList.Any(x => x.Frequency >= fromFreq && x.Frequency <= toFreq);
            }
        }
        #endregion CheckReplaceModeEnabled

        #region GetClonedFilterRow
        /// <summary>
        /// Gets the cloned filter row.
        /// </summary>
        /// <param name="filterRow">The filter row.</param>
        /// <returns>object</returns>
        private object GetClonedFilterRow(object filterRow)
        {

            // If filterRow is not a FrequencyItem, the as cast yields null and CloneParameters
            // throws when it reads source.Index.
            FrequencyItem clonedRow = new FrequencyItem();
            CloneParameters(filterRow as FrequencyItem, clonedRow);
            return clonedRow;

        }
        #endregion GetClonedFilterRow

        #region Apply
        /// <summary>
        /// Applies the specified from row.
        /// </summary>
        /// <param name="fromRow">From row.</param>
        /// <param name="toRow">To row.</param>
        public void Apply(FrequencyItem fromRow, FrequencyItem toRow)
        {
            if (AddingMode)
            {
                List<FrequencyItem> addedList = new List<FrequencyItem>();

                // div is the number of gaps between generated points, so 5 points give div = 4.
                int div = 1;
                if (NumberOfPoint > 1)
                {
                    div = NumberOfPoint - 1;
                }


                if (!IsLogaritmic)
                {
                    // Uses even spacing with a floor of 0.1. For example, 100 to 200 with 5 points
                    // gives a range of 25 and the points 100, 125, 150, 175, 200. A reversed or
                    // zero span is floored at 0.1.
                    double range = Math.Max(0.1, (toRow.Frequency - fromRow.Frequency) / div);
                    for (int i = 0; i < NumberOfPoint; i++)
                    {
                        double value = fromRow.Frequency + range * i;
                        if (i > 0)
                        {
                            // Stops at the first point beyond toRow and shrinks NumberOfPoint and
                            // div to match, so the amplitude loop below indexes only the rows that
                            // were built. For example, 100 to 100 with 3 points: the second point
                            // is 100.1, which is past 100, so NumberOfPoint becomes 1 and div
                            // becomes 1.
                            if (toRow.Frequency < value)
                            {
                                NumberOfPoint = i;
                                div = i > 1 ? i - 1 : 1;
                                break;
                            }
                        }

                        addedList.Add(new FrequencyItem() { Frequency = value, IsNew = true });
                    }
                }
                else
                {
                    // Both frequencies must be above zero for the log bounds to be finite numbers.
                    double minLog = Math.Log10(fromRow.Frequency);
                    double maxLog = Math.Log10(toRow.Frequency);
                    double range = (maxLog - minLog) / div;
                    for (int i = 0; i < NumberOfPoint; i++)
                    {
                        // Spaces points evenly in log10 and rounds each to one decimal. For
                        // example, 10 to 1000 with 3 points gives logs 1 and 3, a range of 1, and
                        // the points 10, 100, 1000.
                        double value = (Math.Round(Math.Pow(10, (minLog + i * range)), 1));
                        if (i > 0)
                        {
                            // Rounding can put neighbours closer than 0.1 apart or make them
                            // equal, so each point is pushed to at least 0.1 above the previous
                            // one.
                            if (value - addedList[i - 1].Frequency < 0.1)
                            {
                                value = addedList[i - 1].Frequency + 0.1;
                            }
                            // Applies the same truncation as the even-spacing branch, which is
                            // needed because the 0.1 bump can carry a point beyond toRow.
                            if (toRow.Frequency < value)
                            {
                                NumberOfPoint = i;
                                div = i > 1 ? i - 1 : 1;
                                break;
                            }

                        }
                        addedList.Add(new FrequencyItem() { Frequency = value, IsNew = true });
                    }
                }

                // With IsLinear, amplitudes ramp from fromRow to toRow over the possibly reduced
                // div; otherwise step stays 0 and every new row gets fromRow's amplitude. For
                // example, amplitudes 0 and 8 over 5 points give 0, 2, 4, 6, 8.
                double step = 0;
                if (IsLinear)//linear
                {
                    step = (toRow.Amplitude - fromRow.Amplitude) / div;
                }

                for (int i = 0; i < NumberOfPoint; i++)
                {
                    addedList[i].Amplitude = fromRow.Amplitude + step * i;
                    // New rows are appended to ItemsSource, which must be non-null, and the list
                    // is handed to the editor afterwards.
                    ItemsSource.Add(addedList[i]);
                }

                if (ReplaceMode && numberOfPoint > 0) //delete old frequencies
                {
                    // With several points, removes every existing model frequency inside the
                    // selected span, ends included. The span comes from SelectedFromRow and
                    // SelectedToRow rather than the Apply arguments.
                    if (NumberOfPoint > 1)
                    {
                        double fromFreq = SelectedFromRow.Frequency;
                        double toFreq = SelectedToRow.Frequency;
                        if (fromFreq > toFreq)
                        {
                            fromFreq = toFreq;
                            toFreq = SelectedFromRow.Frequency;
                        }
                        // ToList takes a snapshot first, so removing items does not change the
                        // sequence that is being enumerated.
                        foreach (FrequencyItem item in FrequencyEditorVM.Model.SelectedFrequencyList.Where(x => x.Frequency >= fromFreq && x.Frequency <= toFreq).ToList())
                        {
                            FrequencyEditorVM.Model.SelectedFrequencyList.Remove(item);
                        }
                    }
                    else
                    {
                        // With a single point, only entries whose frequency exactly equals the
                        // selected from-row's frequency are removed.
                        foreach (FrequencyItem item in FrequencyEditorVM.Model.SelectedFrequencyList.Where(x => x.Frequency == SelectedFromRow.Frequency).ToList())
                        {
                            FrequencyEditorVM.Model.SelectedFrequencyList.Remove(item);
                        }
                    }
                }

                // The whole ItemsSource is passed to AddRows, not just the rows added in this
                // call.
                if (ItemsSource.Count > 0)
                {
                    FrequencyEditorVM.AddRows(ItemsSource);
                }
            }
            else
            {
                // In edit mode the rows are ordered by Index, so the loops below always run
                // upward.
                if (toRow.Index < fromRow.Index)
                {
                    FrequencyItem temprow = fromRow;
                    fromRow = toRow;
                    toRow = temprow;
                }
                // Index is treated as a 1-based position in ItemsSource. For example, rows 3 and 6
                // update list positions 2 through 5, inclusive.
                int startIndex = fromRow.Index - 1;
                int endIndex = toRow.Index - 1;
                if (IsLinear)
                {
                    double step = 0;
                    // When the same row is used for both ends, the zero division is skipped and
                    // the row simply gets fromRow's amplitude.
                    if (endIndex != startIndex)
                    {
                        // Spreads the amplitude change evenly across positions. For example, 10 to
                        // 40 over positions 2 to 5 gives a step of 10 and the values 10, 20, 30,
                        // 40.
                        step = (toRow.Amplitude - fromRow.Amplitude) / (endIndex - startIndex);
                    }
                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        var item = ItemsSource[i];
                        item.Amplitude = fromRow.Amplitude + step * (i - startIndex);
                    }
                }
                else
                {
                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        var item = ItemsSource[i];
                        // Without IsLinear, every row in the range is flattened to the from-row's
                        // amplitude.
                        item.Amplitude = fromRow.Amplitude;
                    }
                }
                // Passes the whole list back so the editor can refresh the rows that were modified
                // in place.
                FrequencyEditorVM.UpdateRows(ItemsSource);
            }
        }
        #endregion Apply
        #endregion Private Methods

        #region Events

        #region PropertyChanged
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="name">The name.</param>
        private void OnPropertyChanged(string name)
        {
            // Skips raising the event when there are no subscribers.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion PropertyChanged
        #endregion Events
        /// <summary>
        /// Copies only Index, Frequency and Amplitude; IsNew and any other state of the source is
        /// not carried over.
        /// </summary>
        public void CloneParameters(FrequencyItem source, FrequencyItem destination)
        {
            destination.Index = source.Index;
            destination.Frequency = source.Frequency;
            destination.Amplitude = source.Amplitude;
        }


        #region IApply
        public void Apply(object fromRow, object toRow)
        {
            // Arguments that are not FrequencyItem become null through as, and the typed Apply
            // then throws when it reads their Frequency or Index.
            Apply(fromRow as FrequencyItem, toRow as FrequencyItem);
        }
        #endregion IApply
    }
}
