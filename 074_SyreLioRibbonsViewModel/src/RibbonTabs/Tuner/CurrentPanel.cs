/*
 * Ribbon panel for the current-loop tuner pages that mirrors the open page's chart choices: a
 * Bode/Nichols toggle and a plot-type combo filled from the CurrentPlotType enum. When the tool
 * model's page changes, the panel moves its handler to the new page model's PlotChangedEvent. It
 * then pulls the page's settings into its own properties through ApplyPlot, with modelUpdate set
 * so the command handlers skip the resulting churn. EnableButtons pushes the chosen plot type back
 * to a design page and enables Bode and Nichols only for the open-loop plot.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SyreLio.Core.Base.Utils;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.CurrentPageModel;
using GalaSoft.MvvmLight.Command;
using DraleLix.Common.EASComponents;
using System.Linq;
using System.Resources;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner
{
    public class CurrentPanel : TunerPanelBase
    {
        #region Members

        /// <summary>
        /// Page model whose PlotChangedEvent is currently subscribed. It is kept so the handler can
        /// be detached when the page changes.
        /// </summary>
        private CurrentBasePageModel pageModel;
        /// <summary>
        /// True while toolModel_CurrentPageChanged copies page settings into the panel, so
        /// BodeCommandExec and PlotTypeCommandExec skip their work during that sync.
        /// </summary>
        private bool modelUpdate;

        /// <summary>
        /// Bode and Nichols availability is set only by EnableButtons, and is true only when the
        /// open-loop plot type is selected.
        /// </summary>
        private bool _bodeCommandCanExec;
        private bool _nicholsCommandCanExec;
        private bool _bodeIsChecked;
        private bool _nicholsIsChecked;
        private ObservableCollection<ComboObject> _plotTypeList;
        private int _plotTypeSelectedIndex;
        private string _plotTypeToolTip;
        private bool _plotTypeCommandIsEnabled;
        private ComboObject _plotTypeSelectedItem;

        #endregion Members

        #region Properties

        public override string Name
        {
            get { return "CurrentPanel"; }
        }

        public bool BodeIsChecked
        {
            get { return _bodeIsChecked; }
            set
            {
                // Only a real change is forwarded. When the current page is a design page the new
                // value becomes its BodeChart; on other pages only the panel state changes.
                if (_bodeIsChecked != value)
                {
                    _bodeIsChecked = value;

                    if (ToolModel != null && ToolModel.CurrentPage is CurrentDesignPageVM)
                    {
                        (ToolModel.CurrentPage as CurrentDesignPageVM).BodeChart = _bodeIsChecked;
                    }
                    OnPropertyChanged("BodeIsChecked");
                }
            }
        }
        public bool NicholsIsChecked
        {
            get { return _nicholsIsChecked; }
            set
            {
                // Unlike BodeIsChecked, this setter only stores and notifies; nothing is forwarded
                // to the page.
                _nicholsIsChecked = value;
                OnPropertyChanged("NicholsIsChecked");
            }
        }
        public ObservableCollection<ComboObject> PlotTypeList
        {
            get
            {
                return _plotTypeList;
            }
            set
            {
                _plotTypeList = value;
                OnPropertyChanged("PlotTypeList");
            }
        }
        /// <summary>
        /// This index is also cast to and from CurrentPlotType in EnableButtons and ApplyPlot,
        /// which relies on list positions matching the enum's numeric values.
        /// </summary>
        public int PlotTypeSelectedIndex
        {
            get { return _plotTypeSelectedIndex; }
            set
            {
                _plotTypeSelectedIndex = value;
                OnPropertyChanged("PlotTypeSelectedIndex");
            }
        }
        public string PlotTypeToolTip
        {
            get
            {
                return _plotTypeToolTip;
            }
            set
            {
                _plotTypeToolTip = value;
                OnPropertyChanged("PlotTypeToolTip");
            }
        }
        public bool PlotTypeCommandIsEnabled
        {
            get
            {
                return _plotTypeCommandIsEnabled;
            }
            set
            {
                _plotTypeCommandIsEnabled = value;
                OnPropertyChanged("PlotTypeCommandIsEnabled");
            }
        }
        public ComboObject PlotTypeSelectedItem
        {
            get
            {
                return _plotTypeSelectedItem;
            }
            set
            {
                _plotTypeSelectedItem = value;
                OnPropertyChanged("PlotTypeSelectedItem");
            }
        }

        #endregion Properties

        #region Commands

        public ICommand BodeCommand { get; set; }
        public ICommand NicholsCommand { get; set; }
        public ICommand PlotTypeCommand { get; set; }
        #endregion Commands

        #region Constructor

        public CurrentPanel()
        {
            BodeCommand = new RelayCommand(BodeCommandExec, BodeCommandCanExec);
            NicholsCommand = new RelayCommand(NicholsCommandExec, NicholsCommandCanExec);

            PlotTypeCommand = new RelayCommand(PlotTypeCommandExec, PlotTypeCommandCanExec);
            PlotTypeList = new ObservableCollection<ComboObject>();
            // Fills the combo with one entry per CurrentPlotType value, in the order
            // Enum.GetValues returns them, and preselects index 2.
            SetupList(typeof(CurrentPlotType), Resources.ResourceManager, 2);
        }

        #endregion Constructor

        #region RelayCommands

        #region BodeCommand

        /// <summary>
        /// Ignored while the page sync runs. Otherwise it only sets the tool model's AllFocused
        /// flag to true and immediately back to false.
        /// </summary>
        private void BodeCommandExec()
        {
            if (modelUpdate)
            {
                return;
            }
            ToolModel.AllFocused = true;

            ToolModel.AllFocused = false;
        }

        #endregion BodeCommand

        #region NicholsCommand

        /// <summary>
        /// Nichols has no handler of its own and runs the same AllFocused toggle as Bode.
        /// </summary>
        private void NicholsCommandExec()
        {
            BodeCommandExec();
        }

        #endregion NicholsCommand

        #region PlotTypeCommand

        /// <summary>
        /// The tooltip is copied from the selected item before the modelUpdate check, so it follows
        /// the selection even during page sync. Outside sync, the new plot type is applied through
        /// EnableButtons inside an AllFocused true/false bracket.
        /// </summary>
        private void PlotTypeCommandExec()
        {
            PlotTypeToolTip = PlotTypeSelectedItem.DisplayText;
            if (modelUpdate)
            {
                return;
            }
            ToolModel.AllFocused = true;

            EnableButtons();

            ToolModel.AllFocused = false;
        }

        #endregion PlotTypeCommand

        #region Can exec functions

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

        #endregion Can exec functions

        #endregion RelayCommands

        /// <summary>
        /// Converts PlotTypeSelectedIndex to CurrentPlotType, writes it to a design page and
        /// enables the plot-type command only when such a page is open. Any type other than
        /// OpenLoop forces BodeIsChecked to true and disables both Bode and Nichols; OpenLoop
        /// enables both. Example: index 2 on a non-design page leaves the combo disabled, and
        /// unless 2 is OpenLoop, Bode is checked and locked.
        /// </summary>
        private void EnableButtons()
        {
            var plotType = (CurrentPlotType)Enum.ToObject(typeof(CurrentPlotType), this.PlotTypeSelectedIndex);
            if (ToolModel != null && ToolModel.CurrentPage is CurrentDesignPageVM)
            {
                (ToolModel.CurrentPage as CurrentDesignPageVM).PlotType = plotType;
                PlotTypeCommandIsEnabled = true;
            }
            else
            {
                PlotTypeCommandIsEnabled = false;
            }

            if (plotType != CurrentPlotType.OpenLoop)
            {
                BodeIsChecked = true;
                _bodeCommandCanExec = false;
                _nicholsCommandCanExec = false;
            }
            else
            {
                _bodeCommandCanExec = true;
                _nicholsCommandCanExec = true;
            }
        }

        /// <summary>
        /// Rebuilds PlotTypeList with one ComboObject per value, using the given resource manager.
        /// The combo command is disabled when zero or one entry results. The requested index is
        /// applied only if it lies inside the list; for example, 3 values with selectedIndex 5
        /// leave PlotTypeSelectedIndex unchanged.
        /// </summary>
        public void SetupList(Array values, ResourceManager resourceManager, int selectedIndex = 0)
        {
            PlotTypeCommandIsEnabled = true;

            PlotTypeList.Clear();
            foreach (object value in values)
            {
                PlotTypeList.Add(new ComboObject(value, resourceManager));
            }

            if (PlotTypeList.Count <= 1)
            {
                PlotTypeCommandIsEnabled = false;
            }

            // Seleced index.
            if (selectedIndex >= 0 && PlotTypeList.Count > selectedIndex)
            {
                PlotTypeSelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Overload that passes all values of an enum type.
        /// </summary>
        public void SetupList(Type enumType, ResourceManager resourceManager, int selectedIndex)
        {
            SetupList(Enum.GetValues(enumType), resourceManager, selectedIndex);
        }

        /// <summary>
        /// Re-reads the page settings when the page model reports a plot change. Unlike a page
        /// switch, modelUpdate stays false here.
        /// </summary>
        public void PlotChanged(object sender, EventArgs e)
        {
            ApplyPlot();
        }

        /// <summary>
        /// Detaches from the previous page model first, so the old page stops driving this panel,
        /// then attaches to the new page model when the page is a CurrentBaseVM. For other pages
        /// pageModel keeps its old reference, already unsubscribed, and removing it again later is
        /// a no-op.
        /// </summary>
        protected override void toolModel_CurrentPageChanged(object sender, EventArgs args)
        {            
            if (pageModel != null)
            {
                pageModel.PlotChangedEvent -= PlotChanged;
            }

            if (ToolModel.CurrentPage != null && ToolModel.CurrentPage is CurrentBaseVM)
            {
                pageModel = (ToolModel.CurrentPage as CurrentBaseVM).Model;
                pageModel.PlotChangedEvent += PlotChanged;
            }
            
            // modelUpdate is reset in finally, so an exception in ApplyPlot cannot leave the
            // command handlers skipping their work.
            modelUpdate = true;
            try
            {
                ApplyPlot();
            }
            finally
            {
                modelUpdate = false;
            }
        }

        /// <summary>
        /// A design page supplies BodeChart (Nichols is its inverse) and PlotType. A Bode
        /// verification page gets Bode with index 1, and any other page gets Bode with index 2.
        /// EnableButtons runs last so command availability matches the index just set.
        /// </summary>
        private void ApplyPlot()
        {
            if (ToolModel.CurrentPage is CurrentDesignPageVM)
            {
                BodeIsChecked = (ToolModel.CurrentPage as CurrentDesignPageVM).BodeChart;
                NicholsIsChecked = !(ToolModel.CurrentPage as CurrentDesignPageVM).BodeChart;
                this.PlotTypeSelectedIndex = (int)(ToolModel.CurrentPage as CurrentDesignPageVM).PlotType;

            }
            else
            {
                BodeIsChecked = true;
                if (ToolModel.CurrentPage is CurrentBodeVerificationPageVM)
                {
                    this.PlotTypeSelectedIndex = 1;
                }
                else
                {
                    this.PlotTypeSelectedIndex = 2;
                }
            }

            this.EnableButtons();
        }
    }
}
