using SyreLio.AutomatedIdentification.ViewModel;
using SyreLio.Core.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.AutomatedIdentification.View.Actions
{
    /// <summary>
    /// Represents a TriggerAction that open the AddBasePointsDialog window.
    /// </summary>
    public class OpenBasePointsDialogAction : TriggerAction<Control>
    {
        #region Dependency Properties

        public static readonly DependencyProperty AIToolViewModelProperty =
            DependencyProperty.Register("AIToolViewModel", typeof(AutomatedIdentificationToolViewModel),
            typeof(OpenBasePointsDialogAction));

        public AutomatedIdentificationToolViewModel AIToolViewModel
        {
            get
            {
                return (AutomatedIdentificationToolViewModel)base.GetValue(AIToolViewModelProperty);
            }
            set
            {
                base.SetValue(AIToolViewModelProperty, value);
            }
        }

        #endregion Dependency Properties

        #region Trigger Methods

        /// <summary>
        /// Invoke the OpenBasePointsDialogAction trigger action.
        /// </summary>
        /// <param name="parameter">The parameter to the action.</param>
        protected override void Invoke(object parameter)
        {
            // Each invocation builds a new dialog view model that shares the tool view model bound
            // on this action.
            var dataContext = new AddBasePointsDialogViewModel()
            {
                AIToolViewModel = AIToolViewModel
            };

            //creating the AddBasePointsDialog window.
            var viewWindow = new AddBasePointsDialog() { DataContext = dataContext };

            //center the new window relative to the main window
            VisualHelper.CenterInMainWindow(viewWindow);

            //open the AddBasePointsDialog window.
            viewWindow.ShowDialog();
        }

        #endregion Trigger Methods
    }
}
