/*
 * Code-behind for a XAML control that only loads its markup when constructed.
 */
using SyreLio.UploadsAndDownloads.Model.Action;


namespace SyreLio.UploadsAndDownloads.View
{
    /// <summary>
    /// Interaction logic for SingleActionUploadParametersBinControl.xaml
    /// </summary>
    public partial class SingleActionUploadParametersBinControl
    {
        public SingleActionUploadParametersBinControl()
        {
            // Creates the named elements declared in markup.
            InitializeComponent();
        }
    }
}
