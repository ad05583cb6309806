/*
 * Attaches to an exponent text box and uses coercion of its EndPosition property to push the
 * entered end position into the box's ErrorTableModel data context. The value is capped by how far
 * MaxNumberOfPoint points, spaced by the table's interval, reach from its start position. When the
 * cap applies, an error message panel is shown and the model receives the capped value. The
 * behavior's own EndPosition keeps the value as entered, because coercion returns it unchanged.
 */
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.ViewModel.Properties;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interactivity;

namespace SyreLio.ErrorMapping.View.Editing.Behaviors
{
    public class DriveEndPositionBehavior : Behavior<ExponentTextBox>
    {

        public static readonly DependencyProperty EndPositionProperty =
            DependencyProperty.Register("EndPosition", typeof(double), typeof(DriveEndPositionBehavior),
                                        new PropertyMetadata(0.0d, EndPositionPropertyChanged,
                                                             CoerceValueEndPosition));
        public double EndPosition
        {
            get { return (double)GetValue(EndPositionProperty); }
            set { SetValue(EndPositionProperty, value); }
        }

        public static readonly DependencyProperty MaxNumberOfPointProperty =
            DependencyProperty.Register("MaxNumberOfPoint", typeof(int), typeof(DriveEndPositionBehavior),
                                        new PropertyMetadata(0));
        public int MaxNumberOfPoint
        {
            get { return (int)GetValue(MaxNumberOfPointProperty); }
            set { SetValue(MaxNumberOfPointProperty, value); }
        }

        /// <summary>
        /// Does nothing while the text box is detached, not visible, or bound to anything other
        /// than an ErrorTableModel. Example: StartPosition 10, interval 0.5 and 21 points give a
        /// maximum of 10 + 20 × 0.5 = 20, so an entry of 25 is written to the model as 20.
        /// </summary>
        private static object CoerceValueEndPosition(DependencyObject d, object baseValue)
        {
            var self = d as DriveEndPositionBehavior;
            var exponentVal = self.AssociatedObject;
            if (exponentVal != null)
            {
                if (exponentVal.DataContext != null && exponentVal.Visibility == Visibility.Visible)
                {
                    double endPos = 0;
                    var tableModel = exponentVal.DataContext as ErrorTableModel;

                    if (tableModel != null)
                    {
                        endPos = double.Parse(baseValue.ToString());
                        var maxNumberOfPoints = self.MaxNumberOfPoint;
                        var maxEndPos = tableModel.StartPosition + (maxNumberOfPoints - 1) * tableModel.IntervalToCalculate;
                        if (endPos > maxEndPos)
                        {
                            MessagePanel.ShowErrorMessagePanel(Resources.InvalidEndPositionTitle, string.Format(Resources.InvalidEndPosistionMessage, maxEndPos), MessageBoxButtons.OK);
                            endPos = maxEndPos;
                        }
                        // The model is written only when its value differs, so an unchanged entry
                        // causes no assignment.
                        if (tableModel.EndPosition != endPos)
                        {
                            tableModel.EndPosition = endPos;
                        } 
                    }
                }
            }
            return baseValue;
        }

        private static void EndPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
