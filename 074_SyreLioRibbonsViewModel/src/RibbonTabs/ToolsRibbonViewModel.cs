using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Perspectives.Model;
using SyreLio.Main.Model;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// ToolsRibbonViewModel
    /// </summary>
    public class ToolsRibbonViewModel : RibbonViewModelBase
    {
        /// <summary>
        /// Holds one panel view model per tool of the current toolset, in toolset order; the ribbon
        /// binds to this collection.
        /// </summary>
        private ObservableCollection<DynamicToolVM> _viewTools = new ObservableCollection<DynamicToolVM>();

        /// <summary>
        /// View tools
        /// </summary>
        public ObservableCollection<DynamicToolVM> ViewTools
        {
            get { return _viewTools; }
            set
            {
                // Replacing the whole collection raises a change for the property, while inserts
                // and removals reach the view through the collection's own notifications.
                _viewTools = value;
                OnPropertyChanged("ViewTools");
            }
        }

        /// <summary>
        /// Init
        /// </summary>
        public override void Init()
        {
            // Init and every perspective or toolset change funnel into the same rebuild, so the
            // panels always follow the current activity's toolset.
            ArrangeDynamicsTools();
        }

        /// <summary>
        /// Body of OnCurrentPerspectiveToolsChanged
        /// </summary>
        public override void OnCurrentPerspectiveToolsChanged()
        {
            ArrangeDynamicsTools();
        }

        public override void OnPerspectiveChanged(IPerspective newPerspective, IPerspective oldPerspective)
        {
            // The base handler runs first so any state it updates is in place before the panels
            // are rebuilt.
            base.OnPerspectiveChanged(newPerspective, oldPerspective);
            ArrangeDynamicsTools();
        }

        /// <summary>
        /// Body of OnPerspectiveLayoutChanged
        /// </summary>
        public override void OnPerspectiveLayoutChanged()
        {
            ArrangeDynamicsTools();
        }

        /// <summary>
        /// Arrange the dynamic tools
        /// </summary>
        private void ArrangeDynamicsTools()
        {
            // With no current activity there is no toolset to compare against, so the existing
            // panels are left untouched.
            if (MainModel.Instance.CurrentActivity != null)
            {
                // remove tools from ribbon
                RemoveNotRelevantPanels();
                // add tools to ribbon
                AddNotExistRelevantPanel();
            }
        }

        /// <summary>
        /// Remove the panels that are not in the current toolset
        /// </summary>
        private void RemoveNotRelevantPanels()
        {
            // if the ribbon view is inside a floating window or empty ribbon, the ribbon need zero buttons
            if (IsFloatingRibbon == false)
            {
                // Only names are compared, so two tools with the same name count as one panel.
                List<string> toolsNames = new List<string>();
                foreach (var tool in MainModel.Instance.CurrentActivity.CurrentToolset.Tools)
                {
                    if (tool != null)
                    {
                        toolsNames.Add(tool.Name);
                    }
                }

                // Walks backwards because RemoveDynamicsTool can shrink the collection while
                // indexes below i stay valid.
                for (int i = (ViewTools.Count - 1) ; i > -1; i--)
                {
                    DynamicToolVM viewTool = ViewTools[i];
                    // check that the tool panel is't floating and don;t appear in the tool set.
                    if (viewTool != null && !viewTool.ToolModel.IsFloating && !toolsNames.Contains(viewTool.ToolName))
                    {
                        // Removal is by panel Name, while the membership test uses ToolName; the
                        // first panel with a matching Name is the one removed.
                        RemoveDynamicsTool(viewTool.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Add the panels of the current toolset that are missing
        /// </summary>
        private void AddNotExistRelevantPanel()
        {
            // if the ribbon view is inside a floating window or empty ribbon, the ribbon need zero buttons
            if (IsFloatingRibbon == false)
            {
                List<string> toolsNames = new List<string>();
                foreach (var tool in ViewTools)
                {
                    if (tool != null)
                    {
                        toolsNames.Add(tool.ToolName);
                    }
                }

                // Removal runs before this step, so every panel still present belongs to the
                // toolset and only missing ones are added.
                DynamicToolVM tab;
                // Counts each toolset tool that already has a panel or just got one, so a new
                // panel is inserted at its toolset position. For example, with tools A, B, C and
                // panels for A and C, B is inserted at index 1.
                int position = 0;
                foreach (var tool in MainModel.Instance.CurrentActivity.CurrentToolset.Tools)
                {
                    if (tool != null)
                    {
                        if (toolsNames.Contains(tool.Name) == false)
                        {
                            tab = RibbonsDynamicsToolVMFactory.Instance.BorrowPanel(tool.ID, GetType());
                            // A tool whose panel cannot be borrowed, or has no view type, gets no
                            // panel and does not advance the position.
                            if (tab != null && tab.ViewType != null)
                            {
                                tab.ToolModel = tool;
                                tab.ToolName = tool.Name;
                                SetDynamicsPanel(tab, position);
                                position++;
                            }
                        }
                        else
                        {
                            position++;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Remove Dynamics Tool
        /// </summary>
        /// <param name="name"></param>
        public void RemoveDynamicsTool(string name)
        {
            for (int i = ViewTools.Count - 1; i > -1; i--)
            {
                DynamicToolVM viewTool = ViewTools[i];
                if (viewTool != null && viewTool.Name == name)
                {
                    // return if to the rightness pull. the instance is one per pull type
                    RibbonsDynamicsToolVMFactory.Instance.ReturnPanel(viewTool, GetType());
                    // The panel goes back to the factory pool before the removal from the bound
                    // collection, and that removal is marshalled to the UI thread through the
                    // dispatcher.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => ViewTools.RemoveAt(i));
                    return;
                }
            }
        }

        /// <summary>
        /// Set Dynamics Tool
        /// </summary>
        /// <param name="dynamicsPanel">Dynamics Tool</param>
        public void SetDynamicsPanel(DynamicToolVM dynamicsPanel, int index)
        {
            // Index must lie between 0 and Count, otherwise Insert throws.
            ViewTools.Insert(index, dynamicsPanel);
        }

        /// <summary>
        /// Set Dynamics Tool
        /// </summary>
        /// <param name="dynamicsPanel">Dynamics Tool</param>
        public void SetDynamicsPanel(DynamicToolVM dynamicsPanel)
        {
            ViewTools.Add(dynamicsPanel);
        }
    }
}
