/*
 * Keeps the main ribbon's list of visible tabs in step with the current activity, toolset and
 * perspective, and chooses which tab is selected. A change of activity in the main model runs down
 * a chain of handlers. Each link unhooks the old object, hooks the new one and hands on to the
 * next level, and the chain ends in RefreshRibbons. A refresh copies the current tabs into
 * PrevVisibleRibbons, ticks off the ones that stay relevant, removes the rest and then picks a
 * selected tab. Every visible ribbon's SelectionChanged event feeds a flag that the IsCollapsed
 * setter reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Automation;
using System.Linq;
using SyreLio.Activity.Model;
using SyreLio.Main.Model;
using SyreLio.Perspectives.Model;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.Core.ViewModel.Backstage;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.Settings.Model;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Ribbons.Core.ViewModel.Backsatge;

namespace SyreLio.Ribbons.ViewModel
{
    public class MainRibbonContainerVM : RibbonContainerWithBackstageVM, INotifyPropertyChanged
    {

        /// <summary>
        /// Set by any visible ribbon's SelectionChanged and cleared by every IsCollapsed set. It
        /// tells the setter whether a ribbon changed selection since the last collapse or expand.
        /// </summary>
        private bool selectionChanged = false;

        private BackStageViewModel backstageViewModel;

        #region Overrides of RibbonWithBackstageVM

        public override BackStageViewModel BackstageViewModel
        {
            get
            {
                // Built on first read and reused, so every read returns the same object.
                return backstageViewModel ?? (backstageViewModel = new MainBackStageViewModel());
            }
        }

        public override ObservableCollection<RibbonViewModelBase> VisibleRibbons
        {
            get { return base.VisibleRibbons; }
            // Event handlers are removed from the old collection and its items before the base
            // value is replaced. Otherwise the old ribbons would keep raising into this object and
            // could set selectionChanged after they left the list.
            set
            {
                if (VisibleRibbons != null)
                {
                    VisibleRibbons.CollectionChanged -= VisibleRibbons_CollectionChanged;
                    foreach (var item in VisibleRibbons)
                    {
                        item.SelectionChanged -= item_SelectionChanged;
                    }
                }

                base.VisibleRibbons = value;

                if (VisibleRibbons != null)
                {
                    VisibleRibbons.CollectionChanged += VisibleRibbons_CollectionChanged;
                                        // Items already in the new collection are hooked here,
                                        // because CollectionChanged only reports items added after
                                        // this point.
                                        foreach (var item in VisibleRibbons)
                    {
                        item.SelectionChanged += item_SelectionChanged;
                    }
                }
            }
        }

        #endregion //Overrides of RibbonWithBackstageVM

        public EmergencyViewModel EmergencyVM { get; set; }

        /// <summary>
        /// Holds the snapshot taken by BackupRibbons during a refresh. Ribbons still in it after
        /// ShowRelevantRibbons are removed from view, and HideIrrelevantRibbons leaves it empty. It
        /// is null until the first refresh.
        /// </summary>
        public IList<RibbonViewModelBase> PrevVisibleRibbons{ get; set; }

        /// <summary>
        /// Gets/sets whether the ribbon is to be collapsed
        /// </summary>
        public override bool IsCollapsed
        {
            get
            {
                // The value lives in the main model's visualization settings, not in this object,
                // so it matches whatever the settings hold.
                return MainModel.Instance.SettingsModel.VisualizationSettings.IsRibbonCollapsed;
            }
            set
            {
                MainModel.Instance.SettingsModel.VisualizationSettings.IsRibbonCollapsed = value;
                // If a ribbon raised SelectionChanged since the last set, the default tab pick is
                // skipped so that selection stands. The flag is then cleared for the next set.
                // SetSelectedRibbon also returns at once while collapsed, so in effect it only
                // picks a tab on expand.
                if (!selectionChanged)
                {
                    SetSelectedRibbon();
                }
                selectionChanged = false;
                OnCollapsedChanged();
            }
        }
        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnCollapsedChanged()
        {
            OnPropertyChanged("IsCollapsed");
        }

        // Create the OnPropertyChanged method to raise the event 
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// The activity subscription is what starts every later refresh. Only activity changes made
        /// after construction are seen, and no refresh runs here.
        /// </summary>
        public MainRibbonContainerVM()
        {

            MainModel.Instance.ActivityChanged += Workspace_ActivityChanged;
            // The floating-tools ribbon is added first and is left out of every backup, so
            // HideIrrelevantRibbons never removes it.
            VisibleRibbons.Add(RibbonExRepository.Instance.GetRibbon(typeof(FloatingToolsRibbonViewModel)));
           
            EmergencyVM = new EmergencyViewModel();
        }

        /// <summary>
        /// Keeps the SelectionChanged subscriptions in line with membership: removed ribbons are
        /// unhooked and added ones hooked. This handler is attached to each collection by the
        /// VisibleRibbons setter.
        /// </summary>
        private void VisibleRibbons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    RibbonViewModelBase ribbon = item as RibbonViewModelBase;
                    ribbon.SelectionChanged -= item_SelectionChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    RibbonViewModelBase ribbon = item as RibbonViewModelBase;
                    ribbon.SelectionChanged += item_SelectionChanged;
                }
            }
        }

        /// <summary>
        /// Only records that a selection changed; the IsCollapsed setter consumes the flag.
        /// </summary>
        private void item_SelectionChanged(object sender, EventArgs e)
        {
            selectionChanged = true;
        }

        /// <summary>
        /// Subscirbing to current toolset change event delegate, so when the activity is changed, we receive  the event correctly
        /// </summary>
        /// <remarks> we need to first unsubscribe from the previous curren toolset, and then subscribe to the
        /// new one
        /// </remarks>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Workspace_ActivityChanged(object sender, ActivityChangeEventArgs e)
        {
            ReplaceActivityEventSubscribe(e.OldActivity, e.NewActivity);
        }

        private void Activity_CurrentToolsetChangeEvent(IToolsetModel oldToolset, IToolsetModel newToolset)
        {
            ReplaceToolsetEventSubscribe(oldToolset, newToolset);
        }

        /// <summary>
        /// The event hands the new perspective first, so the arguments are swapped here into the
        /// old, new order that ReplacePerspectiveEventSubscribe expects.
        /// </summary>
        private void ToolSet_PerspectiveChangeEvent(IPerspective newPerspective, IPerspective oldPerspective)
        {
            ReplacePerspectiveEventSubscribe(oldPerspective, newPerspective);
        }

        /// <summary>
        /// Passes false so that a tool change inside the same perspective does not move the
        /// selection off a selected Views tab.
        /// </summary>
        private void Perspective_ToolsChanged(object sender, EventArgs e)
        {
            RefreshRibbons(false);
        }

        /// <summary>
        /// In case the previous tool is not relevant anymore, we should remove the previously shown ribbon. 
        /// </summary>
        private void HideIrrelevantRibbons()
        {
            // Runs backwards because RemoveAt shifts later items down. Every entry left in
            // PrevVisibleRibbons was not claimed by ShowRelevantRibbons, so it is removed from
            // view.
            for(int i = PrevVisibleRibbons.Count - 1; i > -1; --i)
            {
                var ribbonToRemove = PrevVisibleRibbons[i];

                VisibleRibbons.Remove(ribbonToRemove);
                PrevVisibleRibbons.RemoveAt(i);

            }
        }

        /// <summary>
        /// Display ribbon of tools that exist in the current view but not in the previous one.
        /// </summary>
        private void ShowRelevantRibbons()
        {
            // Requires a current activity, since CurrentActivity is dereferenced without a check;
            // a null toolset shows nothing extra.
            IToolsetModel CurrentToolset = MainModel.Instance.CurrentActivity.CurrentToolset;

            if (CurrentToolset != null)
            {
                //Get the ribbons of all the tools of the toolset
                IList<IToolModel> tools = CurrentToolset.Tools;

                if (tools != null)
                {
                    foreach (var tool in tools)
                    {
                        if (tool != null)
                        {
                            ShowRibbonsByToolID (tool);
                        }
                    }
                }

                //Add the visible ribbons of the toolset
                if (CurrentToolset.IsParametersRibbonVisible)
                {
                    var parametersRibbon = RibbonExRepository.Instance.GetRibbon(typeof (ParametersRibbonViewModel));
                    // The repository hands back one shared instance, so Contains finds it if it is
                    // already shown. Removing it from PrevVisibleRibbons keeps
                    // HideIrrelevantRibbons from taking it away; otherwise it is added.
                    if (VisibleRibbons.Contains(parametersRibbon))
                    {
                        PrevVisibleRibbons.Remove(parametersRibbon);
                    }
                    else
                    {
                        VisibleRibbons.Add(parametersRibbon);
                    }
                }
                // The Views ribbon is kept or added only when the toolset has at least one
                // available tool. It is checked the same way as the parameters ribbon.
                if (CurrentToolset.AvailableTools != null && CurrentToolset.AvailableTools.Count > 0)
                {
                    var viewRibbon = RibbonExRepository.Instance.GetRibbon(typeof(ViewsRibbonViewModel));
                    if (VisibleRibbons.Contains(viewRibbon))
                    {
                        PrevVisibleRibbons.Remove(viewRibbon);
                    }
                    else
                    {
                        VisibleRibbons.Add(viewRibbon);
                    }
                }

       
            }
        }

         /// <summary>
         /// First link of the chain: moves the toolset-change subscription to the new activity,
         /// then passes on the old and new current toolsets. newActivity must not be null, as it is
         /// dereferenced without a check; oldActivity may be null on the first change.
         /// </summary>
         private void ReplaceActivityEventSubscribe(IActivityModel oldActivity, IActivityModel newActivity)
        {
            //unsubscribe from old activity
            if (oldActivity != null)
            {
                oldActivity.CurrentToolsetChangeEvent -= Activity_CurrentToolsetChangeEvent;
            }

            //Subscribe to new activity
            newActivity.CurrentToolsetChangeEvent += Activity_CurrentToolsetChangeEvent;

            //Update the visible ribbon list
            ReplaceToolsetEventSubscribe(oldActivity == null ? null : oldActivity.CurrentToolset, newActivity.CurrentToolset);
        }

        private void ReplacePerspectiveEventSubscribe(IPerspective oldPerspective, IPerspective newPerspective)
        {
            if (oldPerspective != null)
            {
                oldPerspective.ToolsChanged -= Perspective_ToolsChanged;
            }

            if (newPerspective != null)
            {
                newPerspective.ToolsChanged += Perspective_ToolsChanged;
            }
            // Uses the default true, so a perspective switch always reruns the default tab
            // selection.
            RefreshRibbons();
        }

        private void CurrentToolset_PerspectiveLayoutChangeEvent(object sender, LayoutEventArgs e)
        {
            RefreshRibbons(false);
        }

        /// <summary>
        /// Moves the perspective, layout and sub-tool subscriptions to the new toolset, then passes
        /// on both current perspectives. Either toolset may be null, which gives a null
        /// perspective.
        /// </summary>
        private void ReplaceToolsetEventSubscribe(IToolsetModel oldToolSet, IToolsetModel newToolSet)
        {
            if (oldToolSet != null)
            {
                //unsubscribe from old toolset
                oldToolSet.PerspectiveChangeEvent -= ToolSet_PerspectiveChangeEvent;

                oldToolSet.PerspectiveLayoutChangeEvent -= CurrentToolset_PerspectiveLayoutChangeEvent;
                oldToolSet.SubToolModelsChanged -= ToolSet_SubToolModelsChanged;
            }

            if (newToolSet != null)
            {
                //Subscribe to new toolset
                newToolSet.PerspectiveChangeEvent += ToolSet_PerspectiveChangeEvent;

                newToolSet.PerspectiveLayoutChangeEvent += CurrentToolset_PerspectiveLayoutChangeEvent;
                newToolSet.SubToolModelsChanged += ToolSet_SubToolModelsChanged;
            }

            //Update the visible ribbon list
            ReplacePerspectiveEventSubscribe(oldToolSet == null ? null : oldToolSet.CurrentPerspective, newToolSet == null ? null : newToolSet.CurrentPerspective);
        }

        /// <summary>
        /// Handles one tool being shown or hidden directly, without a full backup-and-hide refresh.
        /// </summary>
        private void ToolSet_SubToolModelsChanged(object sender, SubToolModelsChangedEventArgs e)
        {
            if (e.IsVisible)
            {
                ShowRibbonsByToolID(e.ToolModel);
            }
            else
            {
                HideRibbonsByToolID(e.ToolModel);
            }
        }


        private void HideRibbonsByToolID(IToolModel toolModel)
        {
            // Scans backwards so that RemoveAt does not skip items. Every tab whose ToolModel
            // equals the given tool is removed, not just the first.
            for (int i = VisibleRibbons.Count - 1; i >= 0; --i)
            {
                var toolRibbon = VisibleRibbons[i] as IToolRibbonTab;
                if (toolRibbon != null && toolRibbon.ToolModel.Equals(toolModel))
                {
                    VisibleRibbons.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Copies every visible ribbon except the floating-tools one. That ribbon therefore can
        /// never be marked for removal.
        /// </summary>
        protected void BackupRibbons()
        {
            //Check what ribbons are currently shown
            PrevVisibleRibbons = new List<RibbonViewModelBase>(VisibleRibbons.Where(ribbon => !(ribbon is FloatingToolsRibbonViewModel)));
        }

        /// <summary>
        /// The order matters: backup, then show (which removes kept ribbons from the backup), then
        /// hide whatever is left. For example, with visible [Floating, Views, Parameters] and a new
        /// toolset that needs parameters but has no available tools, the backup is [Views,
        /// Parameters]. Show removes Parameters from it, Hide removes Views, and [Floating,
        /// Parameters] remains. Tool ribbons are left out of this example.
        /// </summary>
        protected void RefreshRibbons(bool displayDefaultRibbon = true)
        {

            if (VisibleRibbons != null)
            {
                BackupRibbons();

                ShowRelevantRibbons();

                HideIrrelevantRibbons();

                if (displayDefaultRibbon)
                {
                    SetSelectedRibbon();
                }
                else
                {
                    // With false, the selection is reset only when no Views tab is shown or it is
                    // not the selected one, so a selected Views tab is kept.
                    RibbonViewModelBase viewtabs = VisibleRibbons.FirstOrDefault(x => x is ViewsRibbonViewModel);
                    if (viewtabs == null || !viewtabs.IsSelected)
                        SetSelectedRibbon();
                }
            }
        }

        protected override void AddVisibleRibbon(RibbonViewModelBase ribbon, IToolModel toolModel)
        {
            // Matches by runtime type, not by instance, so any backed-up ribbon of the same class
            // counts as already shown.
            var ribbonPrev = PrevVisibleRibbons.FirstOrDefault(prevRibbon => prevRibbon.GetType() == ribbon.GetType());
            if (ribbonPrev != null)
            //if ribbon of this type is found in PrevVisibleRibbons - delete it from PrevVisibleRibbons, do NOT add it to VisibleRibbons (so it will not be shown)
            {
                // Within a refresh the matched ribbon is already in VisibleRibbons, because the
                // backup was copied from it. Taking it out of the backup is what keeps it visible
                // after HideIrrelevantRibbons runs.
                PrevVisibleRibbons.Remove(ribbonPrev);
            }
            else if (!ribbon.IsSingletoneRibbon || !VisibleRibbons.Contains(ribbon))
            //if the type is not found in PrevVisibleRibbons,
            //or if the Singleton rule is not followed - the ribbon will be shown
            //so we need to create a Ribbon instance of this type (to ensure Singleton), and add it to VisibleRibbons
            {
                // The instance that is shown comes from the repository by type, not the ribbon
                // passed in. Its tab group caption is set to the tool's display name.
                ribbonPrev = RibbonExRepository.Instance.GetRibbon(ribbon.GetType());

                if (ribbonPrev != null && ribbonPrev.TabGroup != null)
                {
                    ribbonPrev.TabGroup.TabGroupText = toolModel.DisplayName;
                }

                VisibleRibbons.Add(ribbonPrev);
            }
            else
            //Otherwise -> the Singleton rule is followed and is already found in the collection. just update to be visible
            {
                // A singleton ribbon already in the list is reused as is, so it is not added
                // twice.
                ribbonPrev = ribbon;
            }

            //Set the tool model
            IToolRibbonTab toolRibbon = ribbonPrev as IToolRibbonTab;

            if (toolRibbon != null)
            {
                // The tool model is written to whichever instance ends up shown: the backed-up
                // one, the one from the repository or the existing singleton.
                toolRibbon.ToolModel = toolModel;
            }
        }
	    protected override void SetSelectedRibbon()
        {

            // Does nothing while collapsed; the IsCollapsed setter calls this again on expand.
            if (IsCollapsed)
            {
                return;
            }

            if (VisibleRibbons.Count > 0)
            {
                bool hasSetSelectedRibbon = false;
                // Requires a current activity. If the toolset or its tool list is null, nothing is
                // selected, not even the fallback tab.
                IToolsetModel toolset = MainModel.Instance.CurrentActivity.CurrentToolset;
                if (toolset != null)
                {
                    IList<IToolModel> tools = toolset.Tools;
                    if (tools != null)
                    {
                        foreach (var tool in tools)
                        {
                            if (tool != null)
                            {
                                var ribbonsForTool = RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID);
                                if (ribbonsForTool != null && ribbonsForTool.Count > 0)
                                {
                                    hasSetSelectedRibbon = true;

                                    RibbonViewModelBase ribbon = null;

                                    // A singleton ribbon is taken straight from the repository
                                    // list. For other kinds, the visible ribbon of the same type
                                    // as the first entry is used. Only the first tool whose
                                    // selected ribbon is found takes the selection.
                                    if (ribbonsForTool[0].IsSingletoneRibbon)
                                    {
                                        ribbon = ribbonsForTool[0];
                                    }
                                    else
                                    {
                                        ribbon = VisibleRibbons.FirstOrDefault(ribbonn => ribbonn.GetType() == ribbonsForTool[0].GetType());
                                    }

                                   if (ribbon != null)
                                    {
                                        ribbon.IsVisible = true;
                                        ribbon.IsSelected = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!hasSetSelectedRibbon)
                        {
                            // Fallback when no tool has repository ribbons: the first visible tab
                            // is selected.
                            VisibleRibbons[0].IsVisible = true;
                            VisibleRibbons[0].IsSelected = true;
                        }
                    }

                }
            }
        }
    }
}
