/*
 * Holds the state a tool-selection view binds to: the offered tools, the current selection and two
 * commands. The constructor starts with an empty list, no selection and both commands null until a
 * caller assigns them. Setting Tools or SelectedTool raises a change notification under that
 * property's name.
 */
using System.Collections.Generic;

using GalaSoft.MvvmLight.Command;
using SyreLio.Core.Base;

namespace SyreLio.View.Tools
{
    public class ToolSelectorVM:ObservableObject
    {
        public ToolSelectorVM()
        {
            Tools = new List<ToolInfo>();
            cmdCancel           = null;
            cmdSelectTool  = null;
            _SelectedTool = null;
        }

        private List<ToolInfo> _tools;
        public  List<ToolInfo> Tools 
        { 
            get { return _tools ; }
            set { _tools = value; RaisePropertyChanged("Tools"); }
        }

        public RelayCommand cmdCancel {get; set; }
        public RelayCommand cmdSelectTool { get; set; }

        private ToolInfo _SelectedTool;
        public ToolInfo SelectedTool
        {
            get { return _SelectedTool; }
            set { _SelectedTool = value; RaisePropertyChanged("SelectedTool"); }
        }
   }
}
