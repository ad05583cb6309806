/*
 * Property-grid item backing an editable combo box whose value is a ListItemModel. The constructor
 * wraps three methods in RelayCommands for a view to bind. Opening and closing the drop-down raise
 * matching events, and losing focus commits typed text. Setting Value keeps the replaced value in
 * OldValue and sets IsValid by whether ValuesList contains the new value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public class EditablePropItem : PropItem<ListItemModel>
    {
        #region Public Methods

        #region Commands

        public void OpenComboBoxExecute()
        {
            if (DropDownOpened != null)
                DropDownOpened(this, EventArgs.Empty);
        }
        public void CloseComboBoxExecute()
        {
            if (DropDownClosed != null)
                DropDownClosed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only a TextBox as the event's original source counts, so focus changes from other parts
        /// of the combo are ignored.
        /// </summary>
        public void LostFocusComboBoxExecute(RoutedEventArgs args)
        {
            var txtBox = args.OriginalSource as TextBox;

            if (txtBox == null)
                return;

            if (string.IsNullOrEmpty(txtBox.Text))
                return;

            // Empty text, or text equal to the current DisplayName, leaves Value untouched, so
            // leaving the box without edits creates no new item.
            if (Value != null && Value.DisplayName == txtBox.Text)
                return;

            // Free text becomes a new item that uses the text as both its Value and its
            // DisplayName.
            SetValue(new ListItemModel { Value = txtBox.Text, DisplayName = txtBox.Text });
        }
        #endregion

        #endregion

        #region Public Events
        public event EventHandler DropDownOpened;
        public event EventHandler DropDownClosed;

        #endregion

        #region UICommands

        public RelayCommand OpenComboBox
        {
            get;
            set;
        }

        public RelayCommand CloseComboBox
        {
            get;
            set;
        }

        public RelayCommand<RoutedEventArgs> LostFocusComboBox
        {
            get;
            set;
        }
        #endregion

        #region Properties


        public override System.Collections.ObjectModel.ObservableCollection<ListItemModel> ValuesList
        {
            get
            {
                return base.ValuesList;
            }
            set
            {
                base.ValuesList = value;
            }
        }

        /// <summary>
        /// Hold the old value of the property when it changes
        /// </summary>
        public ListItemModel OldValue
        {
            get;
            set;
        }

        public override ListItemModel Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // OldValue must be read before base.Value changes, or it would receive the new
                // value.
                OldValue = base.Value;
                base.Value = value;
                // Contains uses ListItemModel equality, so a value built from typed text is valid
                // only if it equals an entry in the list.
                if (ValuesList.Contains(value))
                {
                    IsValid = true;
                }
                else
                {
                    IsValid = false;
                }
            }
        }

        #endregion

        #region Constructors

        public EditablePropItem()
        {
            Type = EPropertyType.EditableCombo;
            OpenComboBox = new RelayCommand(OpenComboBoxExecute);
            CloseComboBox = new RelayCommand(CloseComboBoxExecute);
            LostFocusComboBox = new RelayCommand<RoutedEventArgs>(LostFocusComboBoxExecute);

        }

        #endregion
    }
}
