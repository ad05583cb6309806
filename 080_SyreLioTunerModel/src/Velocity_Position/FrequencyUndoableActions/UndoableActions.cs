namespace SyreLio.Tuner.Model.Velocity_Position.FrequencyUndoableActions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using SyreLio.Core.Base.Undo;

    /// <summary>
    /// Implementes the undoable action of adding frequency item objects to the frequency list.
    /// </summary>
    public class AddFrequencyItemsAction : IUndoableAction
    {
        #region Members

        /// <summary>
        /// The added items to the frequency list.
        /// </summary>
        private IEnumerable _newItems;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the AddFrequencyItemsAction class.
        /// </summary>
        /// <param name="newItems">The items to return to the frequency list.</param>
        public AddFrequencyItemsAction(IEnumerable newItems)
        {
            this._newItems = newItems;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Undo the adding of the frequency items to the frequency list.
        /// </summary>
        /// <param name="parameter">The VelocitySineSweepDataModel containing the frequency list.</param>
        public void Undo(object parameter)
        {
            VelocitySineSweepDataModel info = (VelocitySineSweepDataModel)parameter;
            // Items are removed by reference; an item that is no longer in the list is skipped
            // silently.
            foreach (FrequencyItem item in this._newItems)
            {
                info.SelectedFrequencyList.Remove(item);
            }
        }

        /// <summary>
        /// Redo the adding of the frequency items to the frequency list.
        /// </summary>
        /// <param name="parameter">The VelocitySineSweepDataModel containing the frequency list.</param>
        public void Redo(object parameter)
        {
            VelocitySineSweepDataModel info = (VelocitySineSweepDataModel)parameter;
            // The insert position is not reset between items, so _newItems must be in ascending
            // frequency order and the list must already be sorted. Example: inserting 20 and 40
            // into the list 10, 30, 50 gives 10, 20, 30, 40, 50.
            int localIndex = 0;
            bool added;

            foreach (FrequencyItem item in this._newItems)
            {
                added = false;
                while (!added)
                {
                    // An item is placed before the first larger frequency, so an item with an
                    // equal frequency goes after the existing ones.
                    if (info.SelectedFrequencyList.Count <= localIndex || info.SelectedFrequencyList[localIndex].Frequency > item.Frequency)
                    {
                        info.SelectedFrequencyList.Insert(localIndex, item);
                        added = true;
                    }

                    // The index also advances after an insert, so the next item is searched for
                    // only after the item just placed.
                    localIndex++;
                }
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// A delete is stored as the inverse of an add: undo reinserts the items in sorted order, and
    /// redo removes them again.
    /// </summary>
    public class DeleteFrequencyItemsAction : IUndoableAction
    {
        #region Members

        /// <summary>
        /// The deleted items from the frequency list.
        /// </summary>
        private AddFrequencyItemsAction _addAction;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the DeleteFrequencyItemsAction class.
        /// </summary>
        /// <param name="deletedItems">The items to delete from the frequency list.</param>
        public DeleteFrequencyItemsAction(IEnumerable<FrequencyItem> deletedItems)
        {
            this._addAction = new AddFrequencyItemsAction(deletedItems);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Undo the deletion of the frequency items from the frequency list.
        /// </summary>
        /// <param name="parameter">The VelocitySineSweepDataModel containing the frequency list.</param>
        public void Undo(object parameter)
        {
            this._addAction.Redo(parameter);
        }

        /// <summary>
        /// Redo the deletion of the frequency items from the frequency list.
        /// </summary>
        /// <param name="parameter">The VelocitySineSweepDataModel containing the frequency list.</param>
        public void Redo(object parameter)
        {
            this._addAction.Undo(parameter);
        }

        #endregion Methods
    }

    /// <summary>
    /// Implementes the undoable action of editing frequency item objects in the model.
    /// </summary>
    public class EditFrequencyItemAction : IUndoableAction
    {
        #region Members

        /// <summary>
        /// The item whose property is being edited.
        /// </summary>
        private FrequencyItem _item;

        /// <summary>
        /// The property being edited.
        /// </summary>
        private string _propertyName;

        /// <summary>
        /// The old property value.
        /// </summary>
        private object _oldValue;

        /// <summary>
        /// The new property value.
        /// </summary>
        private object _newValue;

        /// <summary>
        /// The type of the item.
        /// </summary>
        private Type _type;

        /// <summary>
        /// Indicates if IsNew property should also be changed
        /// </summary>
        private bool _changedToNew;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the EditFrequencyItemAction class.
        /// </summary>
        /// <param name="item">The item whose property is being edited.</param>
        /// <param name="propertyName">The property being edited.</param>
        /// <param name="oldValue">The old property value.</param>
        public EditFrequencyItemAction(FrequencyItem item, string propertyName, object oldValue, bool changedToNew)
        {
            this._item = item;
            this._propertyName = propertyName;
            this._oldValue = oldValue;
            this._type = item.GetType();
            // The new value is read from the item when the action is built, so the edit must
            // already be applied before this constructor runs.
            this._newValue = this._type.GetProperty(propertyName).GetValue(item, null);
            this._changedToNew = changedToNew;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Undo the editing of the frequency item's property.
        /// </summary>
        /// <param name="parameter">The parameter to pass to the undo/redo action - not neccessary
        /// for these actions.</param>
        public void Undo(object parameter)
        {
            this._type.GetProperty(this._propertyName).SetValue(this._item, this._oldValue, null);
            // IsNew is toggled only for edits that marked the item as new, so other edits never
            // change this flag.
            if (this._item.IsNew && this._changedToNew)
            {
                this._item.IsNew = false;
            }
        }

        /// <summary>
        /// Redo the editing of the frequency item's property.
        /// </summary>
        /// <param name="parameter">The parameter to pass to the undo/redo action - not neccessary
        /// for these actions.</param>
        public void Redo(object parameter)
        {
            this._type.GetProperty(this._propertyName).SetValue(this._item, this._newValue, null);
            if (!this._item.IsNew && this._changedToNew)
            {
                this._item.IsNew = true;
            }
        }

        #endregion Methods
    }

    public class EditFrequencyItemsAction : IUndoableAction
    {
        #region Members

        /// <summary>
        /// List of the edit actions.
        /// </summary>
        private List<EditFrequencyItemAction> _actions;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the EditFrequencyItemsAction class.
        /// </summary>
        /// <param name="actions">The edit actions.</param>
        public EditFrequencyItemsAction(List<EditFrequencyItemAction> actions)
        {
            this._actions = actions;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Undo the execution of the edit actions.
        /// </summary>
        /// <param name="parameter">The parameter to pass to the undo/redo action - not neccessary
        /// for these actions.</param>
        public void Undo(object parameter)
        {
            // The edits are undone in the same order they were applied, so two edits of the same
            // property of one item would leave the first old value in place incorrectly.
            foreach (EditFrequencyItemAction action in this._actions)
            {
                action.Undo(parameter);
            }
        }

        /// <summary>
        /// Redo the execution of the edit actions.
        /// </summary>
        /// <param name="parameter">The parameter to pass to the undo/redo action - not neccessary
        /// for these actions.</param>
        public void Redo(object parameter)
        {
            foreach (EditFrequencyItemAction action in this._actions)
            {
                action.Redo(parameter);
            }
        }

        #endregion Methods
    }
}
