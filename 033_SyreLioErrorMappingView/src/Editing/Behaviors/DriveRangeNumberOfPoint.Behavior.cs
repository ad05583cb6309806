/*
 * Keeps the table model's point count within limits from two directions. Coercion of NumberOfPoint
 * checks a value entered in the attached exponent text box, and a change of MaxNumberOfPoints
 * rechecks the count the ErrorTableModel already holds. Both paths clamp the count to the maximum
 * and to a minimum of 3 with zero padding or 1 without. A queued message panel reports any
 * adjustment, and the result is written to the model. Coercion always returns the entered value,
 * so the behavior's own NumberOfPoint stays as typed and only the model receives the clamped
 * count.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interactivity;
using System.Windows.Threading;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.ViewModel.Properties;

namespace SyreLio.ErrorMapping.View.Editing.Behaviors
{
    public class DriveRangeNumberOfPointBehavior : Behavior<ExponentTextBox>
    {

        public static readonly DependencyProperty NumberOfPointProperty =
            DependencyProperty.Register("NumberOfPoint", typeof(int), typeof(DriveRangeNumberOfPointBehavior),
                                        new PropertyMetadata(0, NumberOfPointPropertyChanged,
                                                             CoerceValueNumberOfPoint));
        public int NumberOfPoint
        {
            get { return (int)GetValue(NumberOfPointProperty); }
            set { SetValue(NumberOfPointProperty, value); }
        }

        /// <summary>
        /// A value of 0 or less means no limit is known, and both paths then skip validation.
        /// </summary>
        public static readonly DependencyProperty MaxNumberOfPointsProperty =
            DependencyProperty.Register("MaxNumberOfPoints", typeof(int), typeof(DriveRangeNumberOfPointBehavior),
                                        new PropertyMetadata(0, MaxNumberOfPointPropertyChanged));
        public int MaxNumberOfPoints
        {
            get { return (int)GetValue(MaxNumberOfPointsProperty); }
            set { SetValue(MaxNumberOfPointsProperty, value); }
        }

        public static readonly DependencyProperty IsZeroPaddingProperty =
            DependencyProperty.Register("IsZeroPadding", typeof(bool), typeof(DriveRangeNumberOfPointBehavior),
                                        new PropertyMetadata(false));
        public bool IsZeroPadding
        {
            get { return (bool)GetValue(IsZeroPaddingProperty); }
            set { SetValue(IsZeroPaddingProperty, value); }
        }

        /// <summary>
        /// While this is true, coercion leaves the model untouched; the maximum-changed path does
        /// not consult it.
        /// </summary>
        public static readonly DependencyProperty BusyInOtherCalculatingProperty =
            DependencyProperty.Register("BusyInOtherCalculating", typeof(bool), typeof(DriveRangeNumberOfPointBehavior),
                                        new PropertyMetadata(false));
        public bool BusyInOtherCalculating
        {
            get { return (bool)GetValue(BusyInOtherCalculatingProperty); }
            set { SetValue(BusyInOtherCalculatingProperty, value); }
        }

        private static object CoerceValueNumberOfPoint(DependencyObject d, object baseValue)
        {
            var self = d as DriveRangeNumberOfPointBehavior;
            var exponentVal = self.AssociatedObject;
            if (exponentVal != null)
            {
                // Works only while the text box is attached, visible and has a data context.
                if (exponentVal.DataContext != null && exponentVal.Visibility == Visibility.Visible)
                {
                    var cachedMinNumberOfPoints = 1;
                    int maxNumberOfPointsFromTxb, maxNumberOfPoints;
                    int numberOfPointFromTxb = int.Parse(baseValue.ToString());
                    var isBusy = false;
                    maxNumberOfPoints = numberOfPointFromTxb;
                    isBusy = bool.Parse(self.BusyInOtherCalculating.ToString());
                    if (!isBusy)
                    {
                        bool isZeroPadding = false;
                        isZeroPadding = bool.Parse(self.IsZeroPadding.ToString());
                        maxNumberOfPointsFromTxb = int.Parse(self.MaxNumberOfPoints.ToString());
                        if (maxNumberOfPointsFromTxb <= 0)
                            return baseValue;

                        bool isChanged = false;
                        // The upper limit is checked first, so with zero padding and a maximum
                        // below 3 the count becomes that maximum, not 3. Example: with a maximum
                        // of 100 and zero padding, an entry of 2 becomes 3 and reports (3, 100, 2,
                        // 3), and an entry of 150 becomes 100 and reports (1, 100, 150, 100).
                        if (maxNumberOfPoints > maxNumberOfPointsFromTxb)
                        {
                            maxNumberOfPoints = maxNumberOfPointsFromTxb;
                            isChanged = true;
                        }
                        else if (isZeroPadding && maxNumberOfPoints < 3)
                        {
                            maxNumberOfPoints = 3;
                            // cachedMinNumberOfPoints records the minimum only for the message;
                            // the clamped count itself is held in maxNumberOfPoints.
                            cachedMinNumberOfPoints = 3;
                            isChanged = true;
                        }
                        else if (!isZeroPadding && maxNumberOfPoints < 1)
                        {
                            maxNumberOfPoints = 1;
                            isChanged = true;
                        }

                        if (isChanged == true)
                        {
                            self.DisplayMessageNumberOfPointsChanged(cachedMinNumberOfPoints, maxNumberOfPointsFromTxb, numberOfPointFromTxb, maxNumberOfPoints);
                        }
                        // The model is updated even when no clamping happened, but only if its
                        // count differs from the result.
                        var tableModel = exponentVal.DataContext as ErrorTableModel;
                        if (tableModel != null && tableModel.NumberOfPoint != maxNumberOfPoints)
                        {
                            tableModel.NumberOfPoint = maxNumberOfPoints;
                        }
                    }
                }
            }
            return baseValue;
        }

        private static void NumberOfPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Rechecks the model's existing count against the new maximum, in the same clamping order
        /// as coercion. The model is written only when a bound was applied. Unlike coercion, this
        /// path ignores BusyInOtherCalculating.
        /// </summary>
        private static void MaxNumberOfPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as DriveRangeNumberOfPointBehavior;
            var exponentVal = self.AssociatedObject;
            if (exponentVal != null)
            {
                // Runs only while the text box is attached and visible; a data context that is not
                // an ErrorTableModel also ends it.
                if (exponentVal.Visibility == Visibility.Visible)
                {
                    int maxNumberOfPointsFromTxb, baseVal;
                    int cachedNumberOfPoint = 1;
                    var tableModel = exponentVal.DataContext as ErrorTableModel;
                    if (tableModel != null)
                    {
                        var maxNumberOfPoint = tableModel.NumberOfPoint;
                        maxNumberOfPointsFromTxb = maxNumberOfPoint;
                        baseVal = int.Parse(e.NewValue.ToString());
                        bool isZeroPadding = bool.Parse(self.IsZeroPadding.ToString());

                        if (baseVal <= 0)
                            return;

                        bool isChanged = false;
                        // Example: a model count of 200 and a new maximum of 128 with zero padding
                        // become 128 and report (3, 128, 200, 128).
                        if (maxNumberOfPointsFromTxb > baseVal)
                        {
                            maxNumberOfPointsFromTxb = baseVal;
                            // As in the coercion path, the upper bound wins: an over-limit count
                            // becomes the new maximum. Zero padding only raises the minimum shown.
                            if (isZeroPadding)
                            {
                                cachedNumberOfPoint = 3;
                            }
                            isChanged = true;
                        }
                        else if (isZeroPadding && maxNumberOfPointsFromTxb < 3)
                        {
                            maxNumberOfPointsFromTxb = 3;
                            cachedNumberOfPoint = 3;
                            isChanged = true;
                        }
                        else if (!isZeroPadding && maxNumberOfPointsFromTxb < 1)
                        {
                            maxNumberOfPointsFromTxb = 1;
                            isChanged = true;
                        }

                        if (isChanged == true)
                        {
                            // Arguments are passed as minimum, new maximum, previous model count
                            // and clamped count, the same order coercion uses.
                            self.DisplayMessageNumberOfPointsChanged(cachedNumberOfPoint, baseVal, maxNumberOfPoint, maxNumberOfPointsFromTxb);
                            if (tableModel != null && tableModel.NumberOfPoint != maxNumberOfPointsFromTxb)
                            {
                                tableModel.NumberOfPoint = maxNumberOfPointsFromTxb;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues the message on the application dispatcher at data-binding priority instead of
        /// showing it inside the running property callback, so the panel appears after the current
        /// coercion or change handling returns. The four values fill the localised message format
        /// in parameter order: minimum, maximum, entered or previous count, and applied count.
        /// </summary>
        private void DisplayMessageNumberOfPointsChanged(int minPoints, int maxPoints, int baseValue, int actualValue)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                                                       new System.Action(
                                                           () =>
                                                           {
                                                               var title = Resources.InvalidNumberOfPointsTitle;
                                                               var mes =
                                                                   Resources.
                                                                       InvalidNumberOfPointsAndChangeValueMessage;
                                                               var finalMes = string.Format(mes, minPoints, maxPoints,
                                                                                         baseValue, actualValue);
                                                               MessagePanel.ShowErrorMessagePanelMainApplication(title, finalMes, MessageBoxButtons.OK);
                                                           }));

        }
    }
}
