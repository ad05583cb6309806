using System;
using System.Collections.Generic;
using System.Windows;
using SyreLio.Core.UI.Tree;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;

namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    /// <summary>
    /// The view model of the IEC 61131 programming tool's view: the editor tabs, the component
    /// selected in them, the auxiliary panes that follow it and the function block info.
    /// </summary>
    public class GmasProgrammingViewModel : IWeakEventListener
    {
        private ProgrammingModel programmingModel;

        public GmasProgrammingViewModel()
        {
            Selection = new SelectionModel();
            AuxiliariesVM = new AuxiliariesViewModel(Selection);
            TabsContainerViewModel = new TabsContainerViewModel();
            TabsContainerViewModel.SelectedTabChanged += OnSelectedTabChanged;
            FBItemViewModel = new FBItemViewModel();
            EditorSplitterDistance = 0.75;
        }

        public SelectionModel Selection { get; private set; }

        public AuxiliariesViewModel AuxiliariesVM { get; private set; }

        public TabsContainerViewModel TabsContainerViewModel { get; private set; }

        public FBItemViewModel FBItemViewModel { get; private set; }

        /// <summary>
        /// The share of the width the editor tabs take beside the auxiliary panes (0..1).
        /// </summary>
        public double EditorSplitterDistance { get; set; }

        public IList<ITreeModel> TreeModels { get; set; }

        public ProgrammingModel ProgrammingModel
        {
            get { return programmingModel; }
            set
            {
                if (programmingModel != null)
                {
                    ProgrammingWeakEventManager.RemoveListener(programmingModel, this);
                    ProgramsWeakEventManager.RemoveListener(programmingModel, FBItemViewModel);
                }
                programmingModel = value;
                AuxiliariesVM.ProgrammingModel = value;
                if (programmingModel != null)
                {
                    ProgrammingWeakEventManager.AddListener(programmingModel, this);
                    ProgramsWeakEventManager.AddListener(programmingModel, FBItemViewModel);
                }
                var handler = OnProgrammingModelChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler OnProgrammingModelChanged;

        /// <summary>
        /// Opens a tab with an editor of the program or graphic and selects it.
        /// </summary>
        public EditorTabViewModel AddEditor(ComponentModel component)
        {
            return AddTab(new EditorTabViewModel(component));
        }

        /// <summary>
        /// Opens a tab with the SFC editor of the program, with its level-two editors laid out as
        /// given (none without a layout), and selects it.
        /// </summary>
        public SFCEditorTabViewModel AddSFCEditor(ProgramModel program, SfcLevelTwoStartupLayout levelTwoLayout = null)
        {
            return AddTab(new SFCEditorTabViewModel(program, levelTwoLayout));
        }

        private T AddTab<T>(T tab) where T : EditorTabViewModel
        {
            tab.Editor.ProgrammingModel = ProgrammingModel;
            TabsContainerViewModel.Tabs.Add(tab);
            TabsContainerViewModel.SelectedTab = tab;
            return tab;
        }

        private void OnSelectedTabChanged(object sender, EventArgs e)
        {
            var tab = TabsContainerViewModel.SelectedTab;
            Selection.SelectedComponent = tab == null ? null : tab.Component;
        }

        /// <summary>
        /// The function block info follows the block the editors and the depositary show, and reads
        /// its values while the project is debugged.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType != typeof(ProgrammingWeakEventManager))
            {
                return false;
            }

            var args = e as ProgrammingEventArgs;
            if (args == null || args.Parameters == null)
            {
                return true;
            }

            switch ((ProgrammingModelEventType)BaseCommandParameterConverter.GetParameter(args.Parameters, 0))
            {
                case ProgrammingModelEventType.ShowFBInfo:
                    var item = BaseCommandParameterConverter.GetParameter(args.Parameters, 3) as FBItem;
                    if (item != null)
                    {
                        FBItemViewModel.SetItem(item, item.CollectInstances());
                    }
                    break;
                case ProgrammingModelEventType.EnableDebuggingProject:
                    var enable = BaseCommandParameterConverter.GetParameter(args.Parameters, 3);
                    if (enable is bool)
                    {
                        FBItemViewModel.EnableDebugging((bool)enable);
                    }
                    break;
            }
            return true;
        }
    }
}
