/*
 * Keeps a chart cursor and its bound values in step in both directions. A change of CursorXValue
 * or CursorYValue is copied into CursorPosition. A change of CursorPosition or IsChartDataUpToDate
 * moves the cursor on the chart with SetDataPosition, then refreshes RelativePosition from the
 * cursor. The shared isOnChanged flag stops these updates from triggering one another. When
 * ConnectRiders is on, the cursor also follows a MainRider's PositionChanged events.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.View.Behaviors
{
    public class NICursorBehavior : Behavior<NationalInstruments.Controls.Cursor>
    {
        /// <summary>
        /// True while a sync method is writing properties. The change callbacks raised by those
        /// writes see it and return, so value and position updates cannot recurse into each other.
        /// </summary>
        private bool isOnChanged;

        #region dependency properties

        public double CursorXValue
        {
            get { return (double)GetValue(CursorXValueProperty); }
            set { SetValue(CursorXValueProperty, value); }
        }

        public double CursorYValue
        {
            get { return (double)GetValue(CursorYValueProperty); }
            set { SetValue(CursorYValueProperty, value); }
        }

        public System.Windows.Point CursorPosition
        {
            get { return (System.Windows.Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public System.Windows.Point RelativePosition
        {
            get { return (System.Windows.Point)GetValue(RelativePositionProperty); }
            set { SetValue(RelativePositionProperty, value); }
        }

        public RiderData MainRider
        {
            get { return (RiderData)GetValue(MainRiderProperty); }
            set { SetValue(MainRiderProperty, value); }
        }
        public bool ConnectRiders
        {
            get { return (bool)GetValue(ConnectRidersProperty); }
            set { SetValue(ConnectRidersProperty, value); }
        }

        public bool IsChartDataUpToDate
        {
            get { return (bool)GetValue(IsChartDataUpToDateProperty); }
            set { SetValue(IsChartDataUpToDateProperty, value); }
        }

        /// <summary>
        /// Both value properties share one callback, so changing X or Y alone rebuilds the whole
        /// position from the current pair.
        /// </summary>
        public static readonly DependencyProperty CursorXValueProperty = DependencyProperty.Register(
            "CursorXValue",
            typeof(double),
            typeof(NICursorBehavior),
            new PropertyMetadata(0.0, OnCursorValueChanged)
            );

        public static readonly DependencyProperty CursorYValueProperty = DependencyProperty.Register(
            "CursorYValue",
            typeof(double),
            typeof(NICursorBehavior),
            new PropertyMetadata(0.0, OnCursorValueChanged)
            );

        /// <summary>
        /// Two-way by default, so positions written by the behavior flow back to the bound source
        /// without setting Mode in XAML.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "CursorPosition",
            typeof(System.Windows.Point),
            typeof(NICursorBehavior),
            new FrameworkPropertyMetadata(new System.Windows.Point(), OnPositionChanged) { BindsTwoWayByDefault = true }
            );


        /// <summary>
        /// Has no change callback. Only the behavior writes it, from GetRelativePosition after each
        /// move, for bindings to read.
        /// </summary>
        public static readonly DependencyProperty RelativePositionProperty = DependencyProperty.Register(
            "RelativePosition",
            typeof(System.Windows.Point),
            typeof(NICursorBehavior),
            new PropertyMetadata(new System.Windows.Point())
            );

        public static readonly DependencyProperty MainRiderProperty = DependencyProperty.Register(
            "MainRider",
            typeof(RiderData),
            typeof(NICursorBehavior),
            new PropertyMetadata(null, OnMainRiderChanged)
            );

        public static readonly DependencyProperty ConnectRidersProperty = DependencyProperty.Register(
            "ConnectRiders",
            typeof(bool),
            typeof(NICursorBehavior),
            new PropertyMetadata(false, OnConnectRiders_changed)
            );
        /// <summary>
        /// Both sync methods do nothing while this is false. When it turns true, the stored
        /// CursorPosition is applied to the chart, so a position set before the data arrived takes
        /// effect then.
        /// </summary>
        public static readonly DependencyProperty IsChartDataUpToDateProperty = DependencyProperty.Register(
            "IsChartDataUpToDate",
            typeof(bool),
            typeof(NICursorBehavior),
            new PropertyMetadata(false, IsChartDataUpToDate_changed)
            );

        private static void IsChartDataUpToDate_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cursorBehavior = d as NICursorBehavior;
            if (cursorBehavior == null)
            {
                return;
            }
            cursorBehavior.SetValueByPosition();
        }

        static void OnCursorValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var behavior = sender as NICursorBehavior;
            if (behavior == null)
            {
                return;
            }

            behavior.SetPositionByValue();
        }

        private void SetPositionByValue()
        {
            // Skips while another sync is running, while chart data is stale, or while the cursor
            // has no data context.
            if (isOnChanged || !IsChartDataUpToDate || (AssociatedObject.DataContext == null))
            {
                return;
            }

            isOnChanged = true;
            var newPosition = new System.Windows.Point(CursorXValue, CursorYValue);

            // Setting CursorPosition raises OnPositionChanged, which reaches SetValueByPosition
            // and returns because isOnChanged is still set. Example: values 2.5 and 10 give
            // CursorPosition (2.5, 10), and this path does not call SetDataPosition.
            CursorPosition = newPosition;
            if (AssociatedObject != null)
            {
                RelativePosition = AssociatedObject.GetRelativePosition();
            }
            isOnChanged = false;
        }

        private static void OnPositionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var behavior = sender as NICursorBehavior;
            if ((behavior == null) || (behavior.AssociatedObject == null))
            {
                return;
            }

            behavior.SetValueByPosition();
        }

        private void SetValueByPosition()
        {
            if (isOnChanged || !IsChartDataUpToDate || (AssociatedObject.DataContext == null))
            {
                return;
            }

            isOnChanged = true;
            var newPosition = new double[] { CursorPosition.X, CursorPosition.Y };

            // The cursor is moved in data coordinates first, and the relative position is read
            // afterwards so it matches the new place.
            AssociatedObject.SetDataPosition(newPosition);
            RelativePosition = AssociatedObject.GetRelativePosition();

            isOnChanged = false;
        }

        private static void OnMainRiderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NICursorBehavior cursorBehavior = d as NICursorBehavior;

            // The old rider is unsubscribed first. The call below then subscribes the new
            // MainRider if following is enabled, or otherwise removes the handler from the old
            // rider again.
            RiderData oldRider = e.OldValue as RiderData;
            if (oldRider != null)
            {
                oldRider.PositionChanged -= cursorBehavior.MainRider_PositionChanged;
            }
            RegisterUnRegisterMainRiderPositionChanged(cursorBehavior, oldRider);

        }

        private static void OnConnectRiders_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NICursorBehavior cursorBehavior = d as NICursorBehavior;

            // Passing the current MainRider means that turning ConnectRiders off unsubscribes from
            // that rider.
            RegisterUnRegisterMainRiderPositionChanged(cursorBehavior, cursorBehavior.MainRider);
        }

        private static void RegisterUnRegisterMainRiderPositionChanged(NICursorBehavior cursorBehavior, RiderData mainRider)
        {
            // A cursor whose data context is the main rider itself is not subscribed, so it does
            // not follow its own moves.
            if (cursorBehavior.ConnectRiders && (cursorBehavior.MainRider != null) && (cursorBehavior.MainRider != cursorBehavior.AssociatedObject.DataContext))
            {
                cursorBehavior.MainRider.PositionChanged += cursorBehavior.MainRider_PositionChanged;
            }
            else if (mainRider != null)
            {
                mainRider.PositionChanged -= cursorBehavior.MainRider_PositionChanged;
            }
        }

        private void MainRider_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            // The flag stays set for the whole update, so the CursorPosition write below is not
            // pushed back through SetValueByPosition.
            isOnChanged = true;

            var newValue = new double[] { MainRider.Position.X, MainRider.Position.Y };

            // Moves the cursor to the main rider's X and Y with the HorizontalDimension search
            // option.
            AssociatedObject.SetDataPosition(newValue, SearchDimensions.HorizontalDimension);
            RelativePosition = AssociatedObject.GetRelativePosition();

            // CursorPosition is rebuilt from the current CursorXValue and CursorYValue, not from
            // the rider's position.
            CursorPosition = new System.Windows.Point(CursorXValue, CursorYValue);

            isOnChanged = false; 
        }

        #endregion dependency properties

        protected override void OnAttached()
        {
            base.OnAttached();
            //In order to fix Chart's cursor menu 
            AssociatedObject.PreviewMouseRightButtonDown += AssociatedObject_PreviewMouseRightButtonDown;

            // Picks up a MainRider and ConnectRiders already set before the behavior was attached.
            RegisterUnRegisterMainRiderPositionChanged(this, MainRider);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseRightButtonDown -= AssociatedObject_PreviewMouseRightButtonDown;

            if (MainRider != null)
            {
                MainRider.PositionChanged -= MainRider_PositionChanged;
            }
        }

        void AssociatedObject_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the cursor's ContextMenu on the preview event, before the press reaches the
            // chart. This requires a ContextMenu to be assigned.
            AssociatedObject.ContextMenu.IsOpen = true;
        }
    }
}
