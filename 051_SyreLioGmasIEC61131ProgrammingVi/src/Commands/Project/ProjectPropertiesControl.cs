using System.Windows;
using System.Windows.Interop;
using SyreLio.Core.UI;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// The project properties dialog: a property grid on the project's properties. For a
    /// read-only project the grid is disabled and the dialog has a Close button only.
    /// </summary>
    public class ProjectPropertiesControl : PropertyGridControl
    {
        public ProjectPropertiesControl(ProjectProperties properties, bool readOnly)
            : base(properties)
        {
            PropertyGrid.Enabled = !readOnly;
        }

        /// <summary>
        /// True when closed with OK; the grid edits the properties directly.
        /// </summary>
        public static bool ShowModal(ProjectProperties properties, string title, double width, double height, bool readOnly)
        {
            if (properties == null)
                return false;

            using (var control = new ProjectPropertiesControl(properties, readOnly) { Width = (int)width, Height = (int)height })
            {
                var window = new WfControlHostWindow(control, Resources.ShowModal_Cancel, readOnly ? string.Empty : Resources.ShowModal_OK, string.Empty, false, MessageResult.OK)
                {
                    Title = title,
                    Width = width,
                    Height = height,
                    ApplyHostedControlSize = false,
                    ResizeMode = ResizeMode.CanResizeWithGrip
                };

                var mainWindow = MainWindowHolder.Instance.MainWindow;
                if (mainWindow != null)
                {
                    new WindowInteropHelper(window) { Owner = new WindowInteropHelper(mainWindow).Handle };
                }

                window.ShowDialog();
                return !readOnly && window.Result == MessageResult.OK;
            }
        }
    }
}
