/*
 * A button trigger action that lets the user pick the left-hand file of a parameter comparison.
 * Invoke opens a Windows Forms file dialog seeded with the view model's initial directory and file
 * filter. On OK it passes the chosen path to SetLeftFileName.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interactivity;
using SyreLio.View.Model.ParameterComparison;
using System.Windows.Forms;

namespace SyreLio.View.Tools.ParametersComparison.Actions
{
    public class OpenLeftFileDialogeAction : TriggerAction<System.Windows.Controls.Button>
    {
        /// <summary>
        /// Gets or sets the ViewModelProperty property. This dependency property 
        /// indicates ViewModel of OpenLeftFileDialogeAction.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(ParameterComparisonViewModel), typeof(OpenLeftFileDialogeAction), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets and sets the ViewModel for this OpenLeftFileDialogeAction
        /// </summary>
        public ParameterComparisonViewModel ViewModel
        {
            get { return (ParameterComparisonViewModel)base.GetValue(ViewModelProperty); }
            set { base.SetValue(ViewModelProperty, value); }
        }


        private OpenFileDialog fdParameters;
        protected override void Invoke(object parameter)
        {
            // A new dialog is built on each click; the field only keeps the latest one.
            fdParameters = new OpenFileDialog();
            fdParameters.InitialDirectory = ViewModel.InitialDirectory;
            // ViewModel and its Model must be set. SelectedFileType must use the
            // "Description|*.ext" filter format, or setting Filter throws.
            fdParameters.Filter = ViewModel.Model.SelectedFileType;
            
            if (fdParameters.ShowDialog() == DialogResult.OK)
            {
                ViewModel.SetLeftFileName(fdParameters.FileName);                
            }
        }

    }
}
