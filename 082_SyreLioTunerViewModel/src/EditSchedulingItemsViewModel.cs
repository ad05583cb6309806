/*
 * Lets a user rewrite one or more of the four parameters across a block of FilterRow items in
 * ItemsSource, from SelectedFromRow to SelectedToRow. Apply either interpolates each ticked
 * parameter linearly between the two boundary rows or copies the ticked parameters of the first
 * row onto every row in the block. The Edit flags, IsLinear, FilterType and the two selected rows
 * are all read at the moment Apply runs, so they must be set first. CloneForEdit hands callers a
 * detached copy of a row, so they can edit it without touching the list.
 */
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.Model.AdvancedFilters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SyreLio.Tuner.A.AB;

namespace SyreLio.Tuner.ViewModel
{
    public class EditSchedulingItemsViewModel : INotifyPropertyChanged, IApplyAble
    {
        /// <summary>
        /// Wires the clone delegate at construction, so CloneForEdit is usable at once; callers may
        /// replace it later through the setter.
        /// </summary>
        public EditSchedulingItemsViewModel()
        {
            CloneForEdit = GetClonedFilterRow;
        }

        /// <summary>
        /// Builds a new FilterRow and copies each value together with its min and max bounds, so
        /// the copy can be edited without affecting the row in ItemsSource.
        /// </summary>
        private object GetClonedFilterRow(object filterRow)
        {
            var clonedFilterRow = new FilterRow();

            CloneParameters(filterRow as FilterRow, clonedFilterRow);

            return clonedFilterRow;
        }

        /// <summary>
        /// These flags choose which parameters Apply and CloneEditedParameters write; they raise no
        /// change notification.
        /// </summary>
        public bool EditFirst { set { editFirst = value; } get { return editFirst; } }
        private object SelectedItem { get; set; }
        public bool EditSecond { set { editSecond = value; } get { return editSecond; } }
        public bool EditThird { set { editThird = value; } get { return editThird; } }
        public bool EditFourth { set { editFourth = value; } get { return editFourth; } }

        bool editFirst;
        bool editSecond;
        bool editThird;
        bool editFourth;

        private VelocityDesignScheduling _currentScheduling;

        /// <summary>
        /// Notifies only when a different reference is assigned, so setting the same object again
        /// raises nothing.
        /// </summary>
        public VelocityDesignScheduling CurrentScheduling
        {
            get { return _currentScheduling; }
            set
            {
                if (_currentScheduling != value)
                {
                    _currentScheduling = value;
                    OnPropertyChanged("CurrentScheduling");
                }
            }
        }

        private Func<object, object> cloneForEdit;

        public Func<object, object> CloneForEdit
        {
            get { return cloneForEdit; }
            set { cloneForEdit = value;}
        }

        /// <summary>
        /// The block bounds come from the positions of SelectedFromRow and SelectedToRow in
        /// ItemsSource, while the values come from the fromRow and toRow arguments.
        /// </summary>
        public void Apply(FilterRow fromRow, FilterRow toRow)
        {
            int indexA = ItemsSource.IndexOf(SelectedFromRow);
            int indexB = ItemsSource.IndexOf(SelectedToRow);

            if (IsLinear)
            {
                
                float deltaFirstParam = 0;
                float deltaSecondParam = 0;
                float deltaThirdParam = 0;
                float deltaFourthParam = 0;

                // Dividing by the index gap gives a per-row step. For example, FirstParam going
                // from 10 to 20 with indexA 2 and indexB 4 gives a step of 5. When both indices
                // are equal the steps stay 0, and the single row takes fromRow's values.
                if (indexB != indexA)
                {
                    deltaFirstParam = (toRow.FirstParam - fromRow.FirstParam) / (indexB - indexA);
                    deltaSecondParam = (toRow.SecondParam - fromRow.SecondParam) / (indexB - indexA);
                    deltaThirdParam = (toRow.ThirdParam - fromRow.ThirdParam) / (indexB - indexA);
                    deltaFourthParam = (toRow.FourthParam - fromRow.FourthParam) / (indexB - indexA);
                }


                // Continuing the example, rows 2, 3 and 4 receive 10, 15 and 20. If indexB is
                // below indexA the loop never runs and nothing changes.
                for (int i = indexA; i <= indexB; i++)
                {
                    var currentRow = ItemsSource[i] as FilterRow;

                    if (EditFirst)
                    {
                        currentRow.FirstParam = fromRow.FirstParam + deltaFirstParam * (i - indexA);
                    }

                    if (EditSecond)
                    {
                        currentRow.SecondParam = fromRow.SecondParam + deltaSecondParam * (i - indexA);
                    }

                    // Fully qualified because the FilterType property hides the enum's name here.
                    // In linear mode the third parameter is written only with no filter type or
                    // one of these three types. The fourth is written only for BiQuadNotch1W.
                    if (!FilterType.HasValue || FilterType == SyreLio.Tuner.A.AB.FilterType.BiQuadratic || FilterType == SyreLio.Tuner.A.AB.FilterType.BiQuadratic2nsP)
                    {
                        if (EditThird)
                        {
                            currentRow.ThirdParam = fromRow.ThirdParam + deltaThirdParam * (i - indexA);
                        }
                    }
                    else if(FilterType == SyreLio.Tuner.A.AB.FilterType.BiQuadNotch1W)
                    {
                        if (EditThird)
                        {
                            currentRow.ThirdParam = fromRow.ThirdParam + deltaThirdParam * (i - indexA);
                        }
                        if (EditFourth)
                        {
                            currentRow.FourthParam = fromRow.FourthParam + deltaFourthParam * (i - indexA);
                        }
                    }
                }
            }
            else
            {
                // Copy mode ignores FilterType, so any ticked parameter, including the fourth, is
                // copied to each row in the block.
                for (int i = indexA; i <= indexB; i++)
                {
                    CloneEditedParameters(fromRow, ItemsSource[i] as FilterRow);
                }
            }
        }

        private bool isLinear;
        private FilterRow selectedFromRow;
        private FilterRow selectedToRow;
        private System.Collections.IList itemsSource;
        private FilterType? filterType;

        public bool IsLinear { get { return isLinear; } set { isLinear = value; OnPropertyChanged("IsLinear"); } }

        public FilterRow SelectedFromRow { get { return selectedFromRow; } set { selectedFromRow = value; OnPropertyChanged("SelectedFromRow"); } }

        public FilterRow SelectedToRow { get { return selectedToRow; } set { selectedToRow = value; OnPropertyChanged("SelectedToRow"); } }

        public System.Collections.IList ItemsSource { get { return itemsSource; } set { itemsSource = value; OnPropertyChanged("ItemsSource"); } }

        public FilterType? FilterType { get { return filterType; } set { filterType = value; OnPropertyChanged("FilterType"); } }

        public bool? DialogResult { get; set; }

        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Copies values and their min and max bounds for all four parameters, whatever the Edit
        /// flags say.
        /// </summary>
        public void CloneParameters(FilterRow source, FilterRow destination)
        {
            destination.FirstParam = source.FirstParam;
            destination.FirstParamMinValue = source.FirstParamMinValue;
            destination.FirstParamMaxValue = source.FirstParamMaxValue;

            destination.SecondParam = source.SecondParam;
            destination.SecondParamMinValue = source.SecondParamMinValue;
            destination.SecondParamMaxValue = source.SecondParamMaxValue;

            destination.ThirdParam = source.ThirdParam;
            destination.ThirdParamMinValue = source.ThirdParamMinValue;
            destination.ThirdParamMaxValue = source.ThirdParamMaxValue;

            destination.FourthParam = source.FourthParam;
            destination.FourthParamMinValue = source.FourthParamMinValue;
            destination.FourthParamMaxValue = source.FourthParamMaxValue;
        }

        /// <summary>
        /// Copies only the ticked values and leaves bounds untouched.
        /// </summary>
        public void CloneEditedParameters(FilterRow source, FilterRow destination)
        {
            if (EditFirst)
            {
                destination.FirstParam = source.FirstParam;
            }

            if (EditSecond)
            {
                destination.SecondParam = source.SecondParam;
            }

            if (EditThird)
            {
                destination.ThirdParam = source.ThirdParam;
            }

            if (EditFourth)
            {
                destination.FourthParam = source.FourthParam;
            }
        }

        /// <summary>
        /// Entry point for callers holding untyped rows; both are cast to FilterRow before the
        /// typed overload runs.
        /// </summary>
        public void Apply(object fromRow, object toRow)
        {
            Apply(fromRow as FilterRow, toRow as FilterRow);
        }
    }
}
