/*
 * Adds a ShowAllAxesInGroup flag to a multi-axis function block command and keeps it in step with
 * its show-all-axes property item.
 */
using System;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class MultiAxesCommand : FunctionBlockDependentCommand
    {
        private bool _showAllAxesInGroup;
        public bool ShowAllAxesInGroup
        {
            get { return _showAllAxesInGroup; }
            set
            {
                _showAllAxesInGroup = value;
                OnPropertyChanged("ShowAllAxesInGroup");
            }
        }

        protected override void PropertyValueChanged(object sender, EventArgs e)
        {
            base.PropertyValueChanged(sender, e);
            // When the changed item is a ShowAllAxesPropItem, its value is copied to the flag,
            // which raises PropertyChanged for listeners.
            if (this != null && (sender is ShowAllAxesPropItem))
                this.ShowAllAxesInGroup = (sender as ShowAllAxesPropItem).Value;
        }
    }
}
