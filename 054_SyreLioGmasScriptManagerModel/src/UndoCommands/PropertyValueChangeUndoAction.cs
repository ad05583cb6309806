using SyreLio.Core.Base.Undo;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Model.Commands;
using System;
using System.Linq;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// Restores one named property of a script command. Value holds the state to apply next, and
    /// each Undo or Redo swaps it with the current value, so the same steps serve both directions.
    /// </summary>
    public class PropertyValueChangeUndoAction : IUndoableAction
    {
        /// <summary>
        /// The selected command
        /// </summary>
        public ScriptCommand Command { get; set; }

        /// <summary>
        /// The property name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The property old value
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// This method performs the undo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Undo(object parameter)
        {
            // The property is looked up by name on every call. If no property matches, nothing
            // changes.
            IPropItem item = Command.PropertyList.FirstOrDefault(property =>
           {
               if (property.Name == Name)
                   return true;
               return false;
           });

            if (item != null)
            {
                // Both flags stay raised while SetValue runs so the command and the item can tell
                // this change comes from undo or redo. They are cleared after it.
                Command.UndoMode = true;
                item.UndoRedoMode = true;

                Object newValue = item.GetCurrentValue();
                item.SetValue(Value);
                // Keeps the value just replaced, which the opposite operation will restore.
                Value = newValue;
                item.UndoRedoMode = false;
                Command.UndoMode = false;
            }
        }

        /// <summary>
        /// This method performs the redo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Redo(object parameter)
        {
            IPropItem item = Command.PropertyList.FirstOrDefault(property =>
            {
                if (property.Name == Name)
                    return true;
                return false;
            });

            if (item != null)
            {
                Command.UndoMode = true;
                item.UndoRedoMode = true;

                Object newValue = item.GetCurrentValue();
                item.SetValue(Value);
                Value = newValue;
                item.UndoRedoMode = false;
                Command.UndoMode = false;             
            }
        }

        /// <summary>
        /// Stores the changed property for undo
        /// </summary>
        /// <param name="value">The property old value</param>
        /// <param name="name">The property name</param>
        /// <param name="command">The selected command</param>
        public void AddChangedTheProperty(object value, string name, ScriptCommand command)
        {
            // Call once when the edit happens, passing the value from before the change.
            Command = command;
            Name = name;
            Value = value;
        }
    }
}
