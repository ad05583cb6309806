// Stand-in for the NationalInstruments plot renderers (NationalInstruments.Controls.Rendering):
// they keep the line settings a plot is drawn with.
using System.Windows;
using System.Windows.Media;

namespace NationalInstruments.Controls.Rendering
{
    public abstract class PlotRenderer : DependencyObject
    {
    }

    public class LinePlotRenderer : PlotRenderer
    {
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof(Brush), typeof(LinePlotRenderer), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness", typeof(double), typeof(LinePlotRenderer), new PropertyMetadata(1.0));

        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(
            "StrokeDashArray", typeof(DoubleCollection), typeof(LinePlotRenderer), new PropertyMetadata(null));

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public DoubleCollection StrokeDashArray
        {
            get { return (DoubleCollection)GetValue(StrokeDashArrayProperty); }
            set { SetValue(StrokeDashArrayProperty, value); }
        }
    }
}
