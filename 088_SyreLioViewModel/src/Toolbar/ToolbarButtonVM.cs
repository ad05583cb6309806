/*
 * Toolbar button view model that ties a button to an ICommand and can take its tooltip from that
 * command. When no command has been assigned, the Command getter looks one up by CommandString,
 * first in ClassFactory and then in CommandRepository, and caches it. Assigning Command runs the
 * OnCommandChanged hook for subclasses, then checks whether the command supplies a dynamic tooltip
 * and switches UseResources to match. ToolTip reads from that provider when there is one.
 * RaiseCommandCanExecute asks the command to re-evaluate its enabled state.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.UI.WPF;
using SyreLio.Controller.Command;

namespace SyreLio.View.Model.Toolbar
{
    public class ToolbarButtonVM : ToolbarItemVM
    {
        #region Fields
        private static readonly ILog log = LogManager.GetLogger(typeof(ToolbarButtonVM));
        private IDynamicTooltip _tooltipProvider;
        private ICommand _command;
        private string _toolTip;
        private string _keyToExec; // key to execute when button was pressed by user
        #endregion

        #region Properties

        public ICommand Command
        {
            get
            {
                // Lookup runs only while nothing is cached; a found command is kept, so later
                // reads skip both lookups.
                if (_command == null && !string.IsNullOrWhiteSpace(CommandString))
                {
                    // Commands that are built-in supported
                    _command = ClassFactory.Instance.GetObject(CommandString) as ICommand;
                    if (_command == null)
                    {
                        // Commands that aren't built-in (usually from other plugins)
                        _command = CommandRepository.Instance.GetCommand(CommandString);
                    }
                }
                // Logged on every read that still has no command, including when CommandString is
                // empty.
                if (_command == null)
                {
                    log.Error($"Command not found in CommandRepository [{CommandString}]");
                }
                return _command;
            }

            set
            {
                _command = value;
                // The hook runs before _tooltipProvider is updated. A command found by the
                // getter's lookup never goes through this setter, so it gets neither the hook nor
                // the tooltip check.
                OnCommandChanged();
                _tooltipProvider = _command as IDynamicTooltip;
                if (_tooltipProvider != null)
                {
                    // With a dynamic tooltip, resource lookup is turned off and this button is
                    // registered with the provider as its update target.
                    UseResources = false;
                    _tooltipProvider.SetUpdateTarget(this);
                }
                else
                {
                    UseResources = true;
                }
            }
        }

        public override string ToolTip
        {
            get
            {
                if (_tooltipProvider != null)
                {
                    return _tooltipProvider.Tooltip;
                }
                return base.ToolTip;
            }

            set
            {
                // With a provider the assigned value is dropped and only a change notification is
                // raised, so bindings re-read the provider's text.
                if (_tooltipProvider != null)
                {
                    RaisePropertyChanged("ToolTip");
                }
                else
                {
                    base.ToolTip = value;
                }
            }
        }

        public string KeyToExec
        {
            get { return _keyToExec; }
            set { _keyToExec = value; }
        }

        public string CommandString
        {
            get;
            set;
        }
        #endregion

        #region Methods
        protected virtual void OnCommandChanged()
        {
        }

        /// <summary>
        /// Initiate re-calculation of IsEnabled property of command partner
        /// </summary>
        public void RaiseCommandCanExecute()
        {
            // Reads the field rather than the property, so this never triggers the lazy lookup and
            // does nothing while no command is cached.
            if (_command != null)
            {
                var raiseCanExecute = _command as IRaiseCanExecute;
                if (raiseCanExecute != null)
                {
                    raiseCanExecute.RaiseCanExecute();
                }
                else
                {
                    log.Warn(string.Format("Command Not Inplements IRaiseCanExecute -> {0}", _command.ToString()));
                }
            }
        }
        #endregion
    }
}
