using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Core.Base;
using SyreLio.Tools.Model;
using SyreLio.View.Model.Toolbar;

namespace SyreLio.View.Tools.ViewModel
{
    /// <summary>
    /// View model of a ToolWithToolbar: the tool model shown in the slot, the toolbar items run
    /// on it, and the tool selector that the swap command shows in place of the tool so another
    /// tool of the toolset can be put in the slot.
    /// </summary>
    public class VmToolWithToolbar : ObservableObject
    {
        private IToolModel _toolModel;
        private IToolsetModel _toolsetModel;
        private ObservableCollection<ToolbarItemVM> _extraItems = new ObservableCollection<ToolbarItemVM>();
        private bool _showContent = true;

        public VmToolWithToolbar()
        {
            ToolSelectorVM = new ToolSelectorVM
            {
                cmdSelectTool = new RelayCommand(OnCmdSelectTool),
                cmdCancel = new RelayCommand(OnCmdCancel)
            };
        }

        public IToolModel ToolModel
        {
            get { return _toolModel; }
        }

        public IToolsetModel ToolsetModel
        {
            get { return _toolsetModel; }
            set
            {
                _toolsetModel = value;
                RaisePropertyChanged("ToolsetModel");
            }
        }

        /// <summary>
        /// The slot of the toolset that this tool fills.
        /// </summary>
        public int PanelID { get; set; }

        /// <summary>
        /// The toolbar items, each run with the tool model as its parameter.
        /// </summary>
        public ObservableCollection<ToolbarItemVM> ExtraItems
        {
            get { return _extraItems; }
            set
            {
                _extraItems = value;
                RaisePropertyChanged("ExtraItems");
            }
        }

        /// <summary>
        /// True while the tool is shown, false while the tool selector is shown in its place.
        /// </summary>
        public bool ShowContent
        {
            get { return _showContent; }
            set
            {
                _showContent = value;
                RaisePropertyChanged("ShowContent");
            }
        }

        public ToolSelectorVM ToolSelectorVM { get; private set; }

        /// <summary>
        /// The items' commands that keep a tool model get this one, and each such item is given
        /// its command again, so its own setup sees the tool model too.
        /// </summary>
        public void ChangeToolModel(IToolModel toolModel)
        {
            _toolModel = toolModel;
            foreach (var button in _extraItems.OfType<ToolbarButtonVM>())
            {
                var command = button.Command as ICommandWithToolModel;
                if (command != null)
                {
                    command.ToolModel = toolModel;
                    button.Command = command;
                }
            }
            RaisePropertyChanged("ToolModel");
        }

        /// <summary>
        /// Lets the toolbar buttons ask their commands again whether they can run on the tool model.
        /// </summary>
        public void UpateUIChanges()
        {
            if (_extraItems == null)
            {
                return;
            }

            foreach (var button in _extraItems.OfType<ToolbarButtonVM>())
            {
                button.RaiseCommandCanExecute();
            }
        }

        /// <summary>
        /// Swaps between the tool and the tool selector; the selector lists the toolset's tools.
        /// </summary>
        public void OnCmdSwapTool()
        {
            ShowContent = !ShowContent;
            if (!ShowContent)
            {
                var tools = new List<ToolInfo>();
                if (_toolsetModel != null && _toolsetModel.AvailableTools != null)
                {
                    tools.AddRange(_toolsetModel.AvailableTools.Select(id => new ToolInfo { InternalName = id }));
                }

                ToolSelectorVM.SelectedTool = null;
                ToolSelectorVM.Tools = tools;
            }
        }

        /// <summary>
        /// Puts a new model of the selected tool in this slot of the toolset and shows it; with
        /// nothing selected the selector stays.
        /// </summary>
        private void OnCmdSelectTool()
        {
            var selected = ToolSelectorVM.SelectedTool;
            if (selected == null || _toolsetModel == null)
            {
                return;
            }

            IToolModel toolModel = ToolModelFactory.Instance.GetToolModel(selected.InternalName);
            if (toolModel == null)
            {
                return;
            }

            _toolsetModel.AssignTool(toolModel, PanelID);
            ShowContent = true;
        }

        private void OnCmdCancel()
        {
            ShowContent = true;
        }
    }
}
