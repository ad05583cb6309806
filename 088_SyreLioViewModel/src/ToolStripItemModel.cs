/*
 * Keeps a toolbar item's Enabled flag in step with whether its command can run for its tool model.
 * Setting either the tool model or the command re-asks CanExecute, and hands the tool model to
 * commands that implement ICommandWithToolModel. The two may be assigned in either order, since
 * each setter uses the other's current value. Every change to Enabled is raised through
 * PropertyChanged so a bound view can refresh.
 */
using System;
using System.ComponentModel;
using SyreLio.Tools.Model;
using System.Windows.Input;

namespace SyreLio.View.Model
{
    public class ToolStripItemModel:INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so an item without a command is usable.
        /// </summary>
        private bool _enabled = true;

        public string Name { get; set; }
        private IToolModel _toolModel;
        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                _toolModel = value;
                
                if  (_command is ICommandWithToolModel)
                {
                    (_command as ICommandWithToolModel).ToolModel = _toolModel;
                }
                // A null command leaves Enabled untouched.
                if (_command != null)
                {
                    Enabled = _command.CanExecute(_toolModel);
                }
            }
        }
        private ICommand _command;
        public ICommand Command
        {
            get
            {
                return _command;
            }
            set
            {
                // Detaches from the replaced command, so its later CanExecuteChanged events no
                // longer toggle this item.
                if (_command != null)
                {
                    _command.CanExecuteChanged -= _command_CanExecuteChanged;
                }

                _command = value;

                if (_command != null)
                {
                    if (_command is ICommandWithToolModel)
                    {
                        (_command as ICommandWithToolModel).ToolModel = _toolModel;//pass the Simple Tool Model to the intelligent command so it has Context
                    }
                    Enabled = _command.CanExecute(_toolModel);
                    _command.CanExecuteChanged += _command_CanExecuteChanged;
                }
                else
                {
                    // Without a command the item falls back to enabled.
                    Enabled = true;
                }
            }
        }

        private void _command_CanExecuteChanged(object sender, EventArgs e)
        {
           Enabled = _command.CanExecute(_toolModel);
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                // Raised on every assignment, even when the value is unchanged.
                OnPropertyChanged("Enabled");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
