/*
 * Binds a Windows Forms menu item to an ICommand that runs when the item is clicked. The command
 * and its argument live in the item's tag collection under the keys "Command" and "Parameter", so
 * assigning a new Tags object replaces both. PrepareToShow enables the item from the command's
 * CanExecute, and Dispose clears the tags and unhooks the click handler.
 */
using SyreLio.Core.Base.Elements;
using System;
using System.Windows.Forms;
using System.Windows.Input;

namespace SyreLio.View.Tools.DriveProgramming
{
    public class ToolStripMenuItemWithCommand : ToolStripMenuItem, ITagsOwner
    {
        private ITags tags = new Tags();

        public ToolStripMenuItemWithCommand(ICommand command)
        {
            Command = command;
            // Dispose removes this handler again.
            Click += MenuItemClick;
        }

        protected override void Dispose(bool disposing)
        {
            // Keeps the cleanup from running a second time.
            if (IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                RemoveAllTags();
                Click -= MenuItemClick;
            }

            base.Dispose(disposing);
        }

        public ICommand Command
        {
            get 
            { 
                // Because of the as cast, a value under this key that is not an ICommand reads as
                // null, and ExecuteCommand then does nothing.
                return Tags["Command"] as ICommand; 
            }
            set 
            { 
                Tags["Command"] = value; 
            }
        }

        public object Parameter
        {
            get 
            { 
                return Tags["Parameter"]; 
            }
            set 
            { 
                Tags["Parameter"] = value;
            }
        }

        public void ExecuteCommand()
        {
            ExecuteCommand(Parameter);
        }

        public void ExecuteCommand(object parameter)
        {
            if (Command == null)
            {
                return;
            }

            Command.Execute(parameter);
        }

        public bool CanExecuteCommand()
        {
            return CanExecuteCommand(Parameter);
        }

        public bool CanExecuteCommand(object parameter)
        {
            // With no command this returns false, so PrepareToShow disables the item.
            return Command != null && Command.CanExecute(parameter);
        }

        public virtual void PrepareToShow(object parameter)
        {
            Enabled = CanExecuteCommand(parameter);
        }

        public virtual void PrepareToShow()
        {
            PrepareToShow(Parameter);
        }

        public ITags Tags
        {
            get { return tags; }
            set { tags = value; }
        }

        public void RemoveAllTags()
        {
            // Only a Tags instance can be cleared here; any other ITags implementation is left
            // untouched.
            Tags tags = Tags as Tags;
            if (tags != null)
            {
                tags.RemoveAll();
            }
        }

        private void MenuItemClick(object sender, EventArgs e)
        {
            ExecuteCommand();
        }
    }
}
