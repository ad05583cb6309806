/*
 * Code-behind for a WPF control that turns its view model's SelectedParameterChanged event into a
 * bubbling ProgramParameterSelect routed event, so parent elements can react to parameter
 * selection. The handler is attached each time the DataContext changes to a
 * ProgramParametersViewModel.
 */
using System;
using System.Windows;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// Interaction logic for ProgramParametersControl.xaml
    /// </summary>
    public partial class ProgramParametersControl
    {
        public ProgramParametersControl()
        {
            InitializeComponent();

            DataContextChanged += (o, args) =>
            {
                var vm = DataContext as ProgramParametersViewModel;
                if (vm != null)
                {
                    vm.SelectedParameterChanged += OnSelectedParameterChanged;
                }
            };
        }

        private void OnSelectedParameterChanged(object sender, EventArgs e)
        {
            // The routed event is raised on this control and then bubbles up to its ancestors.
            RaiseEvent(new RoutedEventArgs(ProgramParameterSelectEvent));
        }

        public static readonly RoutedEvent ProgramParameterSelectEvent = EventManager.RegisterRoutedEvent(
            "ProgramParameterSelect", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ProgramParametersControl));

        public event RoutedEventHandler ProgramParameterSelect
        {
            add { AddHandler(ProgramParameterSelectEvent, value); }
            remove { RemoveHandler(ProgramParameterSelectEvent, value); }
        }
    }
}
