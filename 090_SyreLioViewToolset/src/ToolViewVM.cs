/*
 * Tool identity for the toolset: a display name plus an Active flag that frames use to claim the
 * tool.
 */
using SyreLio.Core.Base;
using System;
using System.Windows.Controls;

namespace SyreLio.View.Toolset
{
    public class ToolViewVM : ObservableObject
    {
        private String _name;
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private Boolean _active;
        public Boolean Active
        {
            get { return _active; }
            // Set true when a frame shows the tool and false when it is removed; only false tools
            // appear in AvailableTools.
            set { this._active = value; RaisePropertyChanged("Active"); }
        }

        public ToolViewVM()
        {
            Active = false;
        }

    }
}
