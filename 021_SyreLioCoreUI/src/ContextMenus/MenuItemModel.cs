using SyreLio.Controller.Action;
using SyreLio.Core.UI.Tree;
using GalaSoft.MvvmLight.Command;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace SyreLio.Core.UI.ContextMenus
{
    /// <summary>
    /// Describes a MenuItem object
    /// </summary>
    public class MenuItemModel : INotifyPropertyChanged
    {
        private RelayCommand menuItemCommand;

        public RelayCommand MenuItemCommand
        {
            // Each read builds a new RelayCommand and stores it, so two reads never return the
            // same instance.
            get { return menuItemCommand = new RelayCommand(MenuItemCommandExcute, MenuItemCommandCanExcute); }
            set
            {
                menuItemCommand = value;
                // The assigned value is always overwritten, so the field ends up holding a command
                // wired to MenuItemCommandExcute.
                menuItemCommand = new RelayCommand(MenuItemCommandExcute, MenuItemCommandCanExcute);
            }
        }

        /// <summary>
        /// Always true, so MenuItemCommand never reports itself as not executable; only Enabled
        /// carries the disabled state.
        /// </summary>
        public bool MenuItemCommandCanExcute()
        {
            return true;
        }

        public void MenuItemCommandExcute()
        {
            ExecuteItemAction();
        }


        /// <summary>
        /// The command invoked by this <see cref="MenuItemModel"/>
        /// </summary>
        ICommand command;

        public ICommand Command
        {
            get { return command; }
            set
            {
                this.command = value;
                // Command raises PropertyChanged, but CommandParameter, Node and
                // DisappearWhenCannotExecute do not, so bindings on those keep the first value
                // they read.
                this.OnPropertyChanged("Command");
            }
        }

        /// <summary>
        /// Parameter of the <see cref="command"/>
        /// </summary>
        object commandParameter;

        public object CommandParameter
        {
            get { return commandParameter; }
            set { commandParameter = value; }
        }

        /// <summary>
        /// Whather this <see cref="MenuItemModel"/> is enabled or not
        /// </summary>
        bool enabled = true;

        public bool Enabled
        {
            get
            {
                // A null Text makes the item report enabled whatever was last assigned to Enabled.
                if (Text == null)
                {
                    return true;
                }

                return enabled;
            }
            set
            {
                enabled = value;
                this.OnPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// The <see cref="TreeNodeModel"/> associated with this <see cref="MenuItemModel"/> if there is any
        /// </summary>
        TreeNodeModel node;

        public TreeNodeModel Node
        {
            get { return node; }
            set
            {
                node = value;
            }
        }

        /// <summary>
        /// The name of this <see cref="MenuItemModel"/>
        /// </summary>
        string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // Setting a non-null Name overwrites Text with the resource lookup, so Name must
                // be set before any explicit Text.
                if (_name != null)
                {
                    this.TryAddTextToItem();
                }
            }
        }

        /// <summary>
        /// The text to display in the <see cref="MenuItemModel"/>
        /// </summary>
        string text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }


        /// <summary>
        /// If true, this item will disappear when the command returns false
        /// </summary>
        bool _disappearWhenCannotExecute;

        public bool DisappearWhenCannotExecute
        {
            get { return _disappearWhenCannotExecute; }
            set { _disappearWhenCannotExecute = value; }
        }

        /// <summary>
        /// The path of the image to associate with this <see cref="MenuItemModel"/>
        /// </summary>
        public string Image
        {
            get;
            set;
        }

        /// <summary>
        /// The path of the image to associate with this <see cref="MenuItemModel"/> when it is in disable mode
        /// </summary>
        public string DisableImage
        {
            get;
            set;
        }

        /// <summary>
        /// Copy ctor of <see cref="MenuItemModel"/>
        /// </summary>
        /// <param name="item"></param>
        public MenuItemModel(MenuItemModel item)
        {
            // Only Action, Name, ShowItem, Text and Command are copied; images, SetupCommand, Node
            // and Enabled keep their defaults.
            Action = item.Action;
            Name = item.Name;
            ShowItem = item.ShowItem;
            // Assigned after Name so the source's text replaces the resource text that Name just
            // looked up.
            Text = item.Text;
            Command = item.Command;

            // SetupCommand is checked here but not copied, and the MenuItemCommand getter builds a
            // new command on each read anyway.
            if (item.SetupCommand != null)
            {
                MenuItemCommand = new RelayCommand(MenuItemCommandExcute, MenuItemCommandCanExcute);
            }
            
        }

        /// <summary>
        /// The setup command to invoke when this item is about to be displayed
        /// </summary>
        MenuItemUpdateCommand setupCommand;

        public MenuItemUpdateCommand SetupCommand
        {
            get { return setupCommand; }
            set { setupCommand = value; }
        }

        /// <summary>
        /// Tells wether the item must be shown or hide from a MenuItems list
        /// </summary>
        bool showItem;

        public bool ShowItem
        {
            get { return showItem; }
            set { showItem = value; }
        }

        /// <summary>
        /// The <see cref="IActionBase"/> to execute when the item is selected
        /// </summary>
        public IActionBase Action
        {
            get;
            set;
        }

        /// <summary>
        /// Ctor of the <see cref="MenuItemModel"/>
        /// </summary>
        public MenuItemModel()
        {

        }

        /// <summary>
        /// Ctor of the <see cref="MenuItemModel"/>
        /// </summary>
        /// <param name="name">The name of the <see cref="MenuItemModel"/></param>
        /// <param name="text">The displays text of the <see cref="MenuItemModel"/></param>
        /// <param name="image">The image to associate with the <see cref="MenuItemModel"/></param>
        /// <param name="disableImage">The image to associate with the <see cref="MenuItemModel"/> when it will be in disable state</param>
        /// <param name="action">The <see cref="IActionBase"/> to execute when the <see cref="MenuItemModel"/> is selected</param>
        /// <param name="command">The command to invoke when the <see cref="MenuItemModel"/> is selected</param>
        /// <param name="setupCommand">The setup command to invoke when the <see cref="MenuItemModel"/> is about to be displayed</param>
        /// <param name="_showItem">Tells wether to show the <see cref="MenuItemModel"/> or not</param>
        public MenuItemModel(string name, string text, string image, string disableImage, IActionBase action, ICommand command, MenuItemUpdateCommand setupCommand, bool _showItem)
        {
            // Name comes first because it looks up Text; the next line then replaces that with the
            // text argument, even when the argument is null. For example, name "Copy" with text
            // null leaves Text null.
            Name = name;
            Text = text;
            Image = image;
            DisableImage = disableImage;
            Action = action;
            Command = command;
            SetupCommand = setupCommand;
            ShowItem = _showItem;
            MenuItemCommand = new RelayCommand(MenuItemCommandExcute, MenuItemCommandCanExcute);
        }

        /// <summary>
        /// Ctor of the <see cref="MenuItemModel"/>
        /// </summary>
        /// <param name="name">The name of the <see cref="MenuItemModel"/></param>
        /// <param name="text">The displays text of the <see cref="MenuItemModel"/></param>
        /// <param name="image">The image to associate with the <see cref="MenuItemModel"/></param>
        /// <param name="disableImage">The image to associate with the <see cref="MenuItemModel"/> when it will be in disable state</param>
        /// <param name="action">The <see cref="IActionBase"/> to execute when the <see cref="MenuItemModel"/> is selected</param>
        /// <param name="setupCommand">The setup command to invoke when the <see cref="MenuItemModel"/> is about to be displayed</param>
        /// <param name="_showItem">Tells wether to show the <see cref="MenuItemModel"/> or not</param>
        public MenuItemModel(string name, string text, string image, string disableImage, IActionBase action, MenuItemUpdateCommand setupCommand, bool _showItem)
        {
            // Same order as above: the text argument overrides the resource lookup. With no
            // ICommand argument, Command stays null, so selecting the item runs Action.
            Name = name;
            Text = text;
            Image = image;
            DisableImage = disableImage;
            Action = action;
            SetupCommand = setupCommand;
            ShowItem = _showItem;
            MenuItemCommand = new RelayCommand(MenuItemCommandExcute, MenuItemCommandCanExcute);
        }

        /// <summary>
        /// Set parameters to the <see cref="MenuItemModel"/>'s action
        /// </summary>
        /// <param name="parameters"></param>
        public void SetParameters(params object[] parameters)
        {
            ActuallySetParameters(parameters);
        }


        /// <summary>
        /// Set parameters to the <see cref="MenuItemModel"/>'s action
        /// </summary>
        public void SetParameters()
        {
            // Passes an empty array rather than null, so overrides of ActuallySetParameters can
            // read Length without a null check.
            ActuallySetParameters(new object[] { });
        }

        /// <summary>
        /// Update this <see cref="MenuItemModel"/> through its setup command
        /// </summary>
        public virtual void GetAsMenuItem()
        {
            // Delegates to the virtual UpdateMenuItem, so a subclass that overrides either method
            // changes what runs before display.
            this.UpdateMenuItem();
        }

        /// <summary>
        /// Update a <see cref="MenuItemModel"/>
        /// </summary>
        public virtual void UpdateMenuItem()
        {
            if (this.SetupCommand != null)
            {
                // The setup command receives this item plus a one-element array holding Node,
                // which may be null. Execute is called without checking CanExecute first.
                this.SetupCommand.Execute(new MenuItemUpdateParameters(this, new object[] { this.Node }));
            }
        }

        /// <summary>
        /// Set a number of parameters to this <see cref="MenuItemModel"/>'s <see cref="IActionBase"/>
        /// </summary>
        /// <param name="parameters">The parameterss list to set</param>
        protected virtual void ActuallySetParameters(params object[] parameters)
        {

        }

        /// <summary>
        /// Update a given <see cref="MenuItemModel"/>
        /// </summary>
        /// <param name="returnedMenuItem">The <see cref="MenuItemModel"/> to update</param>
        public virtual void UpdateMenuItem(MenuItemModel returnedMenuItem)
        {
            if (this.SetupCommand != null)
            {
                // Unlike the parameterless overload, this passes no extra parameters, and the item
                // updated is returnedMenuItem, not this.
                this.SetupCommand.Execute(new MenuItemUpdateParameters(returnedMenuItem));
            }
        }

        /// <summary>
        /// Try to add a text to this <see cref="MenuItemModel"/> using resource file
        /// </summary>
        protected virtual void TryAddTextToItem()
        {
            try
            {
                // GetString returns null when no resource has this name, which sets Text to null.
                // An exception leaves Text unchanged.
                Text = SyreLio.Core.Resources.Properties.Resources.ResourceManager.GetString(Name);
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        protected virtual void ExecuteItemAction()
        {
            // When a Command is set, Action is never run from here.
            if(Command != null)
            {
                return;
            }

            if(Action != null)
            {
                Action.Execute();
            }
        }
        #region INotifyPropertyChanged 
        public void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
