using System;
using System.Windows.Input;

namespace SyreLio.Core.UI.ContextMenus
{
    /// <summary>
    /// Allows to execute an update command on a <see cref="MenuItemModel"/>
    /// </summary>
    /// <remarks>Argument that are passed to the Execute method must of type <see cref="MenuItemUpdateParameters"/></remarks>
    public class MenuItemUpdateCommand : ICommand
    {
        public virtual bool CanExecute(object parameter)
        {
            // Returns false for any argument that is not a MenuItemUpdateParameters with a
            // non-null Item, including null.
            return parameter is MenuItemUpdateParameters && ((MenuItemUpdateParameters)parameter).Item != null;
        }

        public event EventHandler CanExecuteChanged;
        protected virtual void OnCanExecuteChanged(EventArgs e)
        {
            // An exception from a handler is swallowed, and handlers after it in the invocation
            // list are not called.
            try
            {
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, e);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does nothing here; subclasses override it to change the item passed in the parameters.
        /// </summary>
        public virtual void Execute(object parameter)
        {
        }
    }
}
