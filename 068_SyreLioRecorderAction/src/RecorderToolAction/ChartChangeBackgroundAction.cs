/*
 * Lets the user choose the chart's plot area background in a modal color dialog. On OK the picked
 * color is applied; cancelling leaves the background unchanged.
 */
using System;

using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using System.Drawing;
using System.Windows.Forms;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class ChartChangeBackgroundAction : IActionBaseExt<ChartData>
    {
            public void Execute(ChartData chartData)
            {
                ColorDialog dialog = new ColorDialog();

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    Color color = dialog.Color;
                    // The Windows Forms dialog returns a System.Drawing color, but the plot area
                    // takes a WPF brush, so the A, R, G and B channels are copied across.
                    System.Windows.Media.Color mediaColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
                    System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(mediaColor);
                    chartData.ChartVolatile.PlotAreaBackground = brush;
                }
            }

            public void Execute()
            {
                throw new NotSupportedException();
            }
    }
}
