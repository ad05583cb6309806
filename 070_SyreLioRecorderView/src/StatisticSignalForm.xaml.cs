/*
 * Window showing statistic signals, where selecting an item in the list updates the view model's
 * selected signal and then runs its signal-changed handler.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.ViewModel;

namespace SyreLio.Recorder.View
{
    public partial class StatisticSignalForm : Window
    {
        public StatisticSignalForm(StatisticSignalsModel model)
        {
            InitializeComponent();
            DataContext = new StatisticSignalsViewModel(model);
        }

        /// <summary>
        /// A selected item of another type, or no selection, is passed on as null.
        /// </summary>
        private void lstSignals_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as StatisticSignalsViewModel).SignalSelected = (lstSignals.SelectedItem as SignalDisplayDataEx);
            (DataContext as StatisticSignalsViewModel).SignalChangedCommandExecute(lstSignals.SelectedItem as SignalDisplayDataEx);
        }
    }
}
