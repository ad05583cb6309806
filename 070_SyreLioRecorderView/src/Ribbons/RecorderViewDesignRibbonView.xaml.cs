/*
 * Code-behind for a ribbon view that only loads its markup.
 */
using System.Windows.Controls;
namespace SyreLio.Recorder.View.Ribbons
{
    public partial class RecorderViewDesignRibbonView : UserControl
	{
		public RecorderViewDesignRibbonView()
		{
			this.InitializeComponent();
		}
	}
}
