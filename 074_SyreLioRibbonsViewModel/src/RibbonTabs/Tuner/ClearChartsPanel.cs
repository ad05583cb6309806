/*
 * Tuner ribbon panel offering a Clear Charts command for the current page. When the tool model's
 * current page changes, the panel moves its HasChartsChangedEvent subscription to the new page,
 * provided that page is a commutation or sensor calibration page. The cached _clearChartsCanExec
 * flag follows that page's HasCharts. The command's can-execute check reads this cached flag, and
 * executing the command clears the tracked page's charts.
 */
using System;
using System.Windows.Input;
using SyreLio.Tuner.ViewModel;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner
{
    public class ClearChartsPanel : TunerPanelBase
    {
        #region Fields
        /// <summary>
        /// The page currently tracked, or null when the current page is neither supported type.
        /// </summary>
        TunerBaseVM _currentPage;
        public bool _clearChartsCanExec;
        #endregion
        #region Properties

        /// <summary>
        /// Gets text, displayed in item header
        /// </summary>
        public override string Name
        {
            get
            {
                return "ClearChartsPanel";
            }
        }

        /// <summary>
        /// Gets or sets the clear charts command 
        /// </summary>
        public ICommand ClearCharts
        { 
            get; 
            set; 
        }
        #endregion Properties
        #region Methods

        /// <summary>
        /// Initializes a new instance of the ClearChartsPanel class
        /// </summary>
        public ClearChartsPanel()
        {
            // RelayCommand asks clearChartsCanExec for availability, so the command can run only
            // while the cached flag is true.
            ClearCharts = new RelayCommand(clearChartsExec, clearChartsCanExec);
        }

        /// <summary>
        /// Executes the clear charts command
        /// </summary>
        private void clearChartsExec()
        {
            if (_currentPage != null)
            {
                _currentPage.ClearCharts();
            }
        }
        /// <summary>
        /// determines whether clear command can be executed
        /// </summary>
        private bool clearChartsCanExec()
        {
           return _clearChartsCanExec;
        }
        protected override void toolModel_CurrentPageChanged(object sender, EventArgs args)
        {
            // Detach from the previous page before switching, so its chart changes stop updating
            // the flag.
            if (_currentPage!=null)
            {
                _currentPage.HasChartsChangedEvent -= CurrentPage_HasChartsChanged;
                 
            }
            // Check current page
            if (ToolModel.CurrentPage is CommutationPageVM || ToolModel.CurrentPage is SensorCalibrationPageVM)
            {
                _currentPage = ToolModel.CurrentPage as TunerBaseVM;
                // The flag is seeded from the new page at once, because HasChartsChangedEvent only
                // reports later changes.
                _clearChartsCanExec = _currentPage.HasCharts;
                _currentPage.HasChartsChangedEvent += CurrentPage_HasChartsChanged;
            }
            else
            {
                // With no page tracked, executing the command does nothing.
                _currentPage = null;
            }
        }

        private void CurrentPage_HasChartsChanged(object sender, EventArgs e)
        {
            if (_currentPage!=null)
            {
                _clearChartsCanExec = _currentPage.HasCharts;
            }
        }
        #endregion Methods

        #region EventHandlers

        private void _clearChartsButton_Click(object sender, EventArgs e)
        {
            if (_currentPage != null)
            {
                _currentPage.ClearCharts();
            }
        }
        #endregion EventHandlers
    }
}
