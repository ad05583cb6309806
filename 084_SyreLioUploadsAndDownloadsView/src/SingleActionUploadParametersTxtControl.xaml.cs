/*
 * Hosts a caller-supplied control by placing it in ContentControl, which exists only after
 * InitializeComponent has run.
 */
using System.Windows.Controls;

namespace SyreLio.UploadsAndDownloads.View
{
    public partial class SingleActionUploadParametersTxtControl : UserControl
    {
        public SingleActionUploadParametersTxtControl(Control inner)
        {
            InitializeComponent();
            ContentControl.Content = inner;
        }
    }
}
