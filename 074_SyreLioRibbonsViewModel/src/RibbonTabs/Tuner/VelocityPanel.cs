/*
 * Drives the velocity/position tuner ribbon panel. It exposes relay commands, check states and a
 * plot-type list to the ribbon, and keeps them in step with the tool model's current page. On a
 * page change, the handler moves its subscription to the new page model's plot-changed event and
 * calls ApplyPlot. ApplyPlot rebuilds the plot list for the page type and configuration, then runs
 * EnableButtons to recompute the flags that the can-execute methods return. The plot buttons write
 * a plot type and Bode state into the current page and call ApplyPlot again, so the list, checks
 * and buttons follow the change.
 */
using System;
using System.Collections.ObjectModel;
using System.Resources;
using System.Windows;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Utils;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Tuner.Command.VelocityPosition;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.ViewModel;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner
{
    /// <summary>
    ///   Provides the Velocity ribbon control panel view model
    /// </summary>
    public class VelocityPanel : TunerPanelBase
    {
        #region Fields

        /// <summary>
        /// Page model whose PlotChangedEvent this panel listens to; kept so the handler can be
        /// detached when the current page changes.
        /// </summary>
        VelocityPositionBaseModel pageModel;

        /// <summary>
        /// Can-execute flags for the four plot buttons; EnableButtons writes them and the matching
        /// CanExec methods only read them.
        /// </summary>
        bool _voCommandCanExec;
        bool _vcCommandCanExec;
        bool _poCommandCanExec;
        bool _pcCommandCanExec;

        /// <summary>
        /// Can-execute flags for the Bode and Nichols commands, likewise set by EnableButtons;
        /// _plotTypeCommandIsEnabled backs PlotTypeCommandIsEnabled.
        /// </summary>
        bool _bodeCommandCanExec;
        bool _nicholsCommandCanExec;
        bool _plotTypeCommandIsEnabled;

        /// <summary>
        /// True only while the page-change handler runs ApplyPlot; BodeCommandExec and
        /// PlotTypeCommandExec return early while it is set, skipping the focus toggling and
        /// EnableButtons.
        /// </summary>
        bool modelUpdate;
        ComboObject _plotTypeSelectedItem;
        int _plotTypeSelectedIndex;
        string _plotTypeToolTip;
        ObservableCollection<ComboObject> _plotTypeList;
        bool _clearControllerVisibility;

        bool _bodeIsChecked;
        bool _nicholsIsChecked;
        #endregion

        #region Properties

        public override string Name
        {
            get
            {
                return "VelocityPanel";
            }
        }

        /// <summary>
        /// Enable state of the plot-type combo: SetupList turns it off when the list has at most
        /// one entry, EnableButtons sets it from the list size, and PlotTypeCommandCanExec returns
        /// it.
        /// </summary>
        public bool PlotTypeCommandIsEnabled
        {
            get
            {
                return _plotTypeCommandIsEnabled; 
            }
            set
            {
                _plotTypeCommandIsEnabled = value;
                this.OnPropertyChanged("PlotTypeCommandIsEnabled");
            }
        }

        /// <summary>
        /// EnableButtons reads this entry's EnumValue as the chosen plot type and does nothing
        /// while it is null.
        /// </summary>
        public ComboObject PlotTypeSelectedItem
        {
            get { return _plotTypeSelectedItem; }
            set
            {
                _plotTypeSelectedItem = value;
                this.OnPropertyChanged("PlotTypeSelectedItem");
            }
        }

        /// <summary>
        /// SetupList writes this only when the requested index falls within the rebuilt list;
        /// otherwise the previous index stays.
        /// </summary>
        public int PlotTypeSelectedIndex
        {
            get { return _plotTypeSelectedIndex; }
            set
            {
                _plotTypeSelectedIndex = value;
                this.OnPropertyChanged("PlotTypeSelectedIndex");
            }
        }
        /// <summary>
        /// Holds the selected entry's DisplayText, refreshed by PlotTypeCommandExec.
        /// </summary>
        public string PlotTypeToolTip
        {
            get { return _plotTypeToolTip; }
            set
            {
                _plotTypeToolTip = value;
                this.OnPropertyChanged("PlotTypeToolTip");
            }
        }

        /// <summary>
        /// SetupList clears and refills this collection rather than replacing it, so the instance
        /// made in the constructor keeps being used.
        /// </summary>
        public ObservableCollection<ComboObject> PlotTypeList
        {
            get { return _plotTypeList; }
            set
            {
                _plotTypeList = value;
                this.OnPropertyChanged("PlotTypeList");
            }
        }

        /// <summary>
        /// Set on each page change; true only when the current page is a VelocityPositionDesignVM.
        /// </summary>
        public bool ClearControllerVisibility
        {
            get { return _clearControllerVisibility; }
            set
            {
                _clearControllerVisibility = value;
                this.OnPropertyChanged("ClearControllerVisibility");
            }
        }

        public bool BodeIsChecked
        {
            get { return _bodeIsChecked; }
            set
            {
                // Only a real change is stored. It is then copied to the current page's BodeChart
                // when that page is a VelocityPositionBaseVM, so forcing it true in EnableButtons
                // also switches the page to the Bode chart.
                if (_bodeIsChecked != value)
                {
                    _bodeIsChecked = value;
                    if (this.ToolModel != null && this.ToolModel.CurrentPage is VelocityPositionBaseVM)
                    {
                        (this.ToolModel.CurrentPage as VelocityPositionBaseVM).BodeChart = _bodeIsChecked;
                    }
                    this.OnPropertyChanged("BodeIsChecked");
                }
            }
        }

        public bool NicholsIsChecked
        {
            get { return _nicholsIsChecked; }
            set
            {
                // Unlike BodeIsChecked, this neither checks for a change nor writes to the page;
                // ApplyPlot sets it to the inverse of the page's BodeChart.
                _nicholsIsChecked = value;
                this.OnPropertyChanged("NicholsIsChecked");
            }
        }

        #endregion
        #region Command Properties

        /// <summary>
        /// Each command is set once in the constructor as a RelayCommand that pairs an Exec handler
        /// with a CanExec method reading the flags EnableButtons maintains.
        /// </summary>
        public System.Windows.Input.ICommand ClearControllerCommand
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand BodeCommand
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand NicholsCommand
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand PlotTypeCommand
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand VoCommand
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand VcCommand
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand PoCommand
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand PcCommand
        {
            get;
            set;
        }
        #endregion

        public VelocityPanel()
        {
            ClearControllerCommand = new RelayCommand(ClearControllerCommandExec, ClearControllerCommandCanExec);
            BodeCommand = new RelayCommand(BodeCommandExec, BodeCommandCanExec);
            NicholsCommand = new RelayCommand(NicholsCommandExec, NicholsCommandCanExec);
            PlotTypeCommand = new RelayCommand(PlotTypeCommandExec, PlotTypeCommandCanExec);
            VoCommand = new RelayCommand(VoCommandExec, VoCommandCanExec);
            VcCommand = new RelayCommand(VcCommandExec, VcCommandCanExec);
            PoCommand = new RelayCommand(PoCommandExec, PoCommandCanExec);
            PcCommand = new RelayCommand(PcCommandExec, PcCommandCanExec);
            // The list starts empty and is first filled when ApplyPlot runs on a page change or a
            // plot change.
            PlotTypeList = new ObservableCollection<ComboObject>();
        }

        #region Velocity - position ribbon 

        #region Execute Command
        private void ClearControllerCommandExec()
        {
            // Passes the current page's model to the shared ClearControllerCommand. The
            // can-execute check always returns true, so availability depends on visibility alone;
            // on a page that is not a VelocityPositionBaseVM nothing is cleared.
            VelocityPositionBaseVM page = this.ToolModel.CurrentPage as VelocityPositionBaseVM;
            if (page == null)
            {
                return;
            }
            CommandRepository.Instance.GetCommand(typeof(ClearControllerCommand)).Execute(page.Model);
        }

        /// <summary>
        /// Only switches AllFocused on and off; the page's BodeChart is written by BodeIsChecked
        /// and the plot buttons, not here.
        /// </summary>
        private void BodeCommandExec()
        {
            if (modelUpdate)
            {
                return;
            }
            this.ToolModel.AllFocused = true;
            this.ToolModel.AllFocused = false;
        }
        /// <summary>
        /// Nichols shares the Bode handler, so both behave the same way.
        /// </summary>
        private void NicholsCommandExec()
        {
            BodeCommandExec();
        }
        /// <summary>
        /// The tooltip is updated even during a page change, but the rest waits until modelUpdate
        /// is clear. EnableButtons then writes the chosen plot type into the page and recomputes
        /// the button flags, with AllFocused held true around it.
        /// </summary>
        private void PlotTypeCommandExec()
        {
            if (PlotTypeSelectedItem != null)
            {
                PlotTypeToolTip = PlotTypeSelectedItem.DisplayText;
            }
            if (modelUpdate)
            {
                return;
            }
            this.ToolModel.AllFocused = true;
            EnableButtons();
            this.ToolModel.AllFocused = false;
        }
        /// <summary>
        /// Selects the velocity plot without Bode. The page is changed, and ApplyPlot is called to
        /// rebuild the list and buttons, only when its plot type or Bode flag differs; a page
        /// already on Velocity with BodeChart false is left as is.
        /// </summary>
        private void VoCommandExec()
        {
            this.ToolModel.AllFocused = true;
            VelocityPositionBaseVM currentPage = (VelocityPositionBaseVM)(this.ToolModel.CurrentPage);
            if (currentPage != null)
            {
                if (currentPage.PlotType != VelocityPositionPlotType.Velocity || currentPage.BodeChart)
                {
                    currentPage.PlotType = VelocityPositionPlotType.Velocity;
                    currentPage.BodeChart = false;
                    this.ApplyPlot();
                }
            }
            this.ToolModel.AllFocused = false;
        }
        /// <summary>
        /// Same pattern as VoCommandExec, selecting VelocityBodeAndPhase with BodeChart set true.
        /// </summary>
        private void VcCommandExec()
        {
            this.ToolModel.AllFocused = true;
            VelocityPositionBaseVM currentPage = (VelocityPositionBaseVM)(this.ToolModel.CurrentPage);
            if (currentPage != null)
            {
                if (currentPage.PlotType != VelocityPositionPlotType.VelocityBodeAndPhase || !currentPage.BodeChart)
                {
                    currentPage.PlotType = VelocityPositionPlotType.VelocityBodeAndPhase;
                    currentPage.BodeChart = true;
                    this.ApplyPlot();
                }
            }
            this.ToolModel.AllFocused = false;
        }
        /// <summary>
        /// Same pattern, selecting Position with BodeChart false.
        /// </summary>
        private void PoCommandExec()
        {
            this.ToolModel.AllFocused = true;
            VelocityPositionBaseVM currentPage = (VelocityPositionBaseVM)(this.ToolModel.CurrentPage);
            if (currentPage != null)
            {
                if (currentPage.PlotType != VelocityPositionPlotType.Position || currentPage.BodeChart)
                {
                    currentPage.PlotType = VelocityPositionPlotType.Position;
                    currentPage.BodeChart = false;
                    this.ApplyPlot();
                }
            }
            this.ToolModel.AllFocused = false;
        }
        /// <summary>
        /// Same pattern, selecting BodeAndPhase with BodeChart true.
        /// </summary>
        private void PcCommandExec()
        {
            this.ToolModel.AllFocused = true;
            VelocityPositionBaseVM currentPage = (VelocityPositionBaseVM)(this.ToolModel.CurrentPage);
            if (currentPage != null)
            {
                if (currentPage.PlotType != VelocityPositionPlotType.BodeAndPhase || !currentPage.BodeChart)
                {
                    currentPage.PlotType = VelocityPositionPlotType.BodeAndPhase;
                    currentPage.BodeChart = true;
                    this.ApplyPlot();
                }
            }
            this.ToolModel.AllFocused = false;
        }
        #endregion
        #region Can Execute Command
        private bool ClearControllerCommandCanExec()
        {
            return true;
        }
        /// <summary>
        /// Each of these returns a flag last computed by EnableButtons, or the combo's enable state
        /// for PlotTypeCommand.
        /// </summary>
        private bool BodeCommandCanExec()
        {
            return _bodeCommandCanExec;
        }
        private bool NicholsCommandCanExec()
        {
            return _nicholsCommandCanExec;
        }
        private bool PlotTypeCommandCanExec()
        {
            return PlotTypeCommandIsEnabled;
        }
        private bool VoCommandCanExec()
        {
            return _voCommandCanExec;
        }
        private bool VcCommandCanExec()
        {
            return _vcCommandCanExec;
        }
        private bool PoCommandCanExec()
        {
            return _poCommandCanExec;
        }
        private bool PcCommandCanExec()
        {
            return _pcCommandCanExec;
        }
        #endregion
        /// <summary>
        /// Visibility is set first. The handler then detaches from the old page model before
        /// attaching to the new one, so a model never holds this handler twice. ApplyPlot runs
        /// under modelUpdate, and the finally block clears the flag even if ApplyPlot throws;
        /// otherwise BodeCommandExec and PlotTypeCommandExec would keep returning early.
        /// </summary>
        protected override void toolModel_CurrentPageChanged(object sender, EventArgs args)
        {
            bool isDesignView = this.ToolModel.CurrentPage != null && this.ToolModel.CurrentPage is VelocityPositionDesignVM;
            this.ClearControllerVisibility = isDesignView;
            if (this.pageModel != null)
            {
                this.pageModel.PlotChangedEvent -= PlotChanged;
            }
            if (this.ToolModel.CurrentPage != null && this.ToolModel.CurrentPage is VelocityPositionBaseVM)
            {
                VelocityPositionBaseVM vm = this.ToolModel.CurrentPage as VelocityPositionBaseVM;
                this.pageModel = vm.Model;
                this.pageModel.PlotChangedEvent += PlotChanged;
            }
            this.modelUpdate = true;
            try
            {
                ApplyPlot();
            }
            finally
            {
                this.modelUpdate = false;
            }
        }
        #region PlotChanged
        /// <summary>
        /// Called from model to tell us that the plot changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PlotChanged(object sender, EventArgs e)
        {
            // Unlike the page-change path, modelUpdate stays false here.
            ApplyPlot();
        }
        /// <summary>
        /// Set the radio buttons
        /// </summary>
        private void ApplyPlot()
        {
            // Design and scheduling pages get every value of VelocityPositionPlotType, selected by
            // the page's PlotType cast to int. That index matches the entry only while the enum's
            // values run 0, 1, 2 and so on without gaps.
            if (this.ToolModel.CurrentPage is VelocityPositionDesignVM || this.ToolModel.CurrentPage is SchedulingPageVM)
            {
                this.BodeIsChecked = ((this.ToolModel.CurrentPage as VelocityPositionBaseVM).BodeChart);
                int selectedPlotType = (int)(this.ToolModel.CurrentPage as VelocityPositionBaseVM).PlotType;
                this.SetupList(typeof(VelocityPositionPlotType), Properties.Resources.ResourceManager, selectedPlotType);
                this.NicholsIsChecked = !(this.ToolModel.CurrentPage as VelocityPositionBaseVM).BodeChart;
            }
            else if (this.ToolModel.CurrentPage is VelocityPositionBodeVerificationVM)
            {
                this.BodeIsChecked = (this.ToolModel.CurrentPage as VelocityPositionBaseVM).BodeChart;
                this.NicholsIsChecked = !(this.ToolModel.CurrentPage as VelocityPositionBaseVM).BodeChart;
                Array types;
                // Count-based plot types are offered only in torque mode. With DualLoop, the
                // percent types are left out.
                if (ToolModel.AppConfigModel.OperationModeConfig == OperationModeEnum.Torque)
                {
                    if (ToolModel.AppConfigModel.AxisControlConfig == AxisControlEnum.DualLoop)
                    {
                        types = new VelocityPositionPlotType[]
                            {
                                VelocityPositionPlotType.Position,
                                VelocityPositionPlotType.PrimaryLoop,
                                VelocityPositionPlotType.BodeAndPhase,
                                VelocityPositionPlotType.BodeAndPhase_FreqLoop
                            };
                    }
                    else
                    {
                        types = new VelocityPositionPlotType[]
                            {
                                VelocityPositionPlotType.Velocity,
                                VelocityPositionPlotType.VelocityBodeAndPhase,
                                VelocityPositionPlotType.Position,
                                VelocityPositionPlotType.PrimaryLoop,
                                VelocityPositionPlotType.BodeAndPhase,
                                VelocityPositionPlotType.BodeAndPhase_FreqLoop
                            };
                    }
                }
                else
                {
                    types = new VelocityPositionPlotType[]
                            {
                                VelocityPositionPlotType.Velocity,
                                VelocityPositionPlotType.VelocityBodeAndPhase
                            };
                }
                // GetSelectedIndexByPlotType mirrors the arrays above. In non-torque mode the list
                // has two entries, so a page on Position maps to 2, and SetupList leaves the
                // previous selection in place.
                int selection = GetSelectedIndexByPlotType((this.ToolModel.CurrentPage as VelocityPositionBaseVM).PlotType);
                this.SetupList(types, Properties.Resources.ResourceManager, selection);
            }
            else
            {
                // Any other page gets a one-entry list, so SetupList disables the combo, and
                // EnableButtons, seeing plotsAllowed false, disables every plot button, Bode and
                // Nichols included.
                this.BodeIsChecked = true;
                Array types = new VelocityPositionPlotType[1];
                this.SetupList(types, Properties.Resources.ResourceManager);
            }
            // Runs for every page type after the list and selection are set.
            this.EnableButtons();
        }
        /// <summary>
        /// Maps a plot type to its position in the list that ApplyPlot builds for the verification
        /// page. These indices must follow the order of those arrays. For example, with
        /// DualLoop, BodeAndPhase is the third entry, so it maps to 2. A type not in the
        /// chosen switch falls back to index 1.
        /// </summary>
        private int GetSelectedIndexByPlotType(VelocityPositionPlotType plotType)
        {
            // The DualLoop mapping applies only in torque mode, matching ApplyPlot, where the
            // non-torque list ignores the axis setting.
            if (ToolModel.AppConfigModel.OperationModeConfig == OperationModeEnum.Torque && ToolModel.AppConfigModel.AxisControlConfig == AxisControlEnum.DualLoop)
            {
                switch (plotType)
                {
                    case VelocityPositionPlotType.Position:
                        return 0;
                    case VelocityPositionPlotType.PrimaryLoop:
                        return 1;
                    case VelocityPositionPlotType.BodeAndPhase:
                        return 2;
                    case VelocityPositionPlotType.BodeAndPhase_FreqLoop:
                        return 3;
                }
            }
            else
            {
                switch (plotType)
                {
                    case VelocityPositionPlotType.Velocity:
                        return 0;
                    case VelocityPositionPlotType.VelocityBodeAndPhase:
                        return 1;
                    case VelocityPositionPlotType.Position:
                        return 2;
                    case VelocityPositionPlotType.PrimaryLoop:
                        return 3;
                    case VelocityPositionPlotType.BodeAndPhase:
                        return 4;
                    case VelocityPositionPlotType.BodeAndPhase_FreqLoop:
                        return 5;
                }
            }
            // Reached when the chosen switch has no case for the type, such as Velocity under
            // torque DualLoop.
            return 1;
        }
        /// <summary>
        /// Enable / disable the buttons when the page or the plot changes
        /// </summary>
        private void EnableButtons()
        {
            // Without a selection, the flags keep their previous values.
            if (PlotTypeSelectedItem == null)
            {
                return;
            }
            VelocityPositionPlotType selectedPlotType = (VelocityPositionPlotType)PlotTypeSelectedItem.EnumValue;
            // A single entry, the fallback list in ApplyPlot, means there is no plot choice;
            // percents carries the same value under a second name.
            bool plotsAllowed = this.PlotTypeList.Count > 1;
            bool percents = plotsAllowed;
            // Count plots need torque mode; velocity plots are barred only on the verification
            // page in torque DualLoop, the case whose list has no velocity types.
            bool counts = ToolModel.AppConfigModel.OperationModeConfig == OperationModeEnum.Torque;
            bool velocity = !(this.ToolModel.CurrentPage is VelocityPositionBodeVerificationVM)
                                || ToolModel.AppConfigModel.AxisControlConfig != AxisControlEnum.DualLoop
                                || ToolModel.AppConfigModel.OperationModeConfig != OperationModeEnum.Torque;
            // The combo choice is pushed into the page only when there is a real choice, so the
            // one-entry fallback list never overwrites the page's plot type.
            if (plotsAllowed)
            {
                VelocityPositionBaseVM curPage = this.ToolModel.CurrentPage as VelocityPositionBaseVM;
                if (curPage != null)
                {
                    (this.ToolModel.CurrentPage as VelocityPositionBaseVM).PlotType = selectedPlotType;
                }
            }
            this.PlotTypeCommandIsEnabled = plotsAllowed;
            // Example: on the verification page in torque DualLoop, the four entries make
            // plotsAllowed and counts true and velocity false, so Po and Pc are enabled and Vo and
            // Vc disabled; in non-torque mode it is the reverse.
            this._voCommandCanExec = percents && velocity;
            this._vcCommandCanExec = plotsAllowed && velocity;
            this._poCommandCanExec = percents && counts;
            this._pcCommandCanExec = plotsAllowed && counts;
            // Forcing BodeIsChecked true goes through its setter, so the page's BodeChart is set
            // true as well.
            if (selectedPlotType == VelocityPositionPlotType.Velocity ||
                selectedPlotType == VelocityPositionPlotType.Position ||
                selectedPlotType == VelocityPositionPlotType.PrimaryLoop)
            {
                //Bode and Nichols should be available for speed plots
                this._bodeCommandCanExec = percents;
                this._nicholsCommandCanExec = percents;
            }
            else
            {
                //Bode and Nichols should be set to Bode and not available for the other plots
                this.BodeIsChecked = true;
                this._bodeCommandCanExec = false;
                this._nicholsCommandCanExec = false;
            }
        }
        /// <summary>
        /// Setup the plot ribbon control
        /// </summary>
        /// <param name="values">menu items values</param>
        /// <param name="resourceManager">strings of menu items</param>
        /// <param name="selectedIndex">selected item index</param>
        public void SetupList(Array values, ResourceManager resourceManager, int selectedIndex = 0)
        {
            // The combo is enabled first and turned off again when the rebuilt list holds at most
            // one entry; each value is wrapped in a ComboObject together with the resource manager
            // passed in.
            PlotTypeCommandIsEnabled = true;
            PlotTypeList.Clear();
            foreach (object eValue in values)
            {
                PlotTypeList.Add(new ComboObject(eValue, resourceManager));
            }
            if (PlotTypeList.Count <= 1)
            {
                PlotTypeCommandIsEnabled = false;
            }
            // set the selected

            if ((selectedIndex >= 0) && PlotTypeList.Count > selectedIndex)
            {
                // there are previous selection - select it.
                PlotTypeSelectedIndex = selectedIndex;
            }
        }
        /// <summary>
        /// Setup the plot ribbon control
        /// </summary>
        /// <param name="enumType">menu items enum</param>
        /// <param name="resourceManager">strings of menu items</param>
        /// <param name="selectedIndex">selected item index</param>
        public void SetupList(Type enumType, ResourceManager resourceManager, int selectedIndex)
        {
            // Enum.GetValues returns the values sorted by their numeric value and throws
            // ArgumentException if the type is not an enum.
            SetupList(Enum.GetValues(enumType), resourceManager, selectedIndex);
        }
        #endregion
        #endregion
    }
}
