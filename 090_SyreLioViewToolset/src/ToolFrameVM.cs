/*
 * View model for one frame that shows a single tool or, when emptied, a ToolSelector. It reads the
 * owning PerspectiveVM's Tools to offer inactive tools and to find content. The Active flag is
 * what keeps a tool out of two frames.
 */
using SyreLio.Core.Base;
using SyreLio.View.Tools;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreLio.View.Toolset
{
    public class ToolFrameVM : ObservableObject
    {
        PerspectiveVM perspectiveVM;

        private Object _toolContent;
        public Object ToolContent
        {
            get { return _toolContent; }
            // Also raises Name, because Name is derived from ToolVM; both commands assign ToolVM
            // before ToolContent so that this notification reads the new tool.
            set { _toolContent = value; RaisePropertyChanged("ToolContent"); RaisePropertyChanged("Name"); }
        }

        private ToolViewVM _toolVM;
        public ToolViewVM ToolVM
        {
            get { return _toolVM; }
            set { _toolVM = value; RaisePropertyChanged("ToolVM"); }
        }
        public String Name
        {
            get
            {
                if (ToolVM != null)
                {
                    return ToolVM.Name;
                }

                return string.Empty;
            }
        }

        public RelayCommand cmdRemoveTool { get; private set; }
        /// <summary>
        /// Marks the tool inactive so it is offered again, and swaps in a new ToolSelector; the
        /// tool's stored content remains in Tools for reuse.
        /// </summary>
        private void OncmdRemoveTool()
        {
            if (ToolVM != null)
            {
                ToolVM.Active = false;
                ToolVM = null;
                ToolContent = new ToolSelector();
            }

            RaisePropertyChanged("AvailableTools");
        }

        private ObservableCollection<ToolViewVM> _AvailableTools;
        public ObservableCollection<ToolViewVM> AvailableTools
        {
            get 
            {
                // Rebuilt as a new snapshot on every read, so raising "AvailableTools" makes
                // bindings fetch the current inactive tools. For example, with Tool2 active the
                // collection holds Tool1, Tool3 and Tool4.
                IEnumerable<ToolViewVM> availableTools = this.perspectiveVM.Tools.Keys.Where((t) => { return t.Active == false; });
                _AvailableTools = new ObservableCollection<ToolViewVM>(availableTools);
                return _AvailableTools;
            }
        }

        private ToolViewVM _SelectedTool;
        public ToolViewVM SelectedTool
        {
            get { return _SelectedTool; }
            set { _SelectedTool = value; RaisePropertyChanged("SelectedTool"); }
        }

        public RelayCommand cmdSelectTool { get; private set; }
        private void OnSelectTool()
        {
            if (this.SelectedTool == null)
            {
                return;
            }

            // A tool already active elsewhere is not taken over; the list is only refreshed.
            if (this.SelectedTool.Active)
            {
                RaisePropertyChanged("AvailableTools");
                return;
            }

            ToolVM = this.SelectedTool;
            ToolVM.Active = true;
            // SelectedTool comes from AvailableTools, which lists Tools keys, so this lookup finds
            // its content.
            ToolContent = this.perspectiveVM.Tools[SelectedTool];
            RaisePropertyChanged("AvailableTools");
        }

        public ToolFrameVM(PerspectiveVM perspectiveVM)
        {
            this.perspectiveVM = perspectiveVM;

            cmdRemoveTool = new RelayCommand(OncmdRemoveTool);
            cmdSelectTool = new RelayCommand(OnSelectTool);
        }
    }
}
