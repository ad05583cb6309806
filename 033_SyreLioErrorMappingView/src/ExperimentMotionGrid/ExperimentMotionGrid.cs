/*
 * Draws a labelled grid and animates a red path across it as a position changes. Setting XHeaders
 * or YHeaders resets all drawing state and rebuilds the rows, columns, borders and labels. Setting
 * CurrentPosition converts the point to column and row indices and draws one or two lines from the
 * last indices to the new ones, forming an L. Each line grows over one second inside a Storyboard;
 * the storyboards of later moves wait in a queue and start one after another from the Completed
 * handler, while Busy tells whether one is playing. XInterval and YInterval have no change
 * callback, so they only take effect at the next header or position change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace SyreLio.ErrorMapping.View.ExperimentMotionGrid
{
    public class ExperimentMotionGrid : Grid
    {
        #region Dependency Properties

        /// <summary>
        /// Both header properties share the Register callback, so replacing either collection
        /// rebuilds the whole grid; only assigning a new collection triggers this, not adding items
        /// to the existing one.
        /// </summary>
        public static readonly DependencyProperty YHeadersProperty = DependencyProperty.Register(
            "YHeaders",
            typeof(ObservableCollection<double>),
            typeof(ExperimentMotionGrid),
            new UIPropertyMetadata(null, Register));

        public static readonly DependencyProperty XHeadersProperty = DependencyProperty.Register(
            "XHeaders",
            typeof(ObservableCollection<double>),
            typeof(ExperimentMotionGrid),
            new UIPropertyMetadata(null, Register));

        public static readonly DependencyProperty XIntervalProperty = DependencyProperty.Register(
            "XInterval",
            typeof(double),
            typeof(ExperimentMotionGrid),
            new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty YIntervalProperty = DependencyProperty.Register(
            "YInterval",
            typeof(double),
            typeof(ExperimentMotionGrid),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Each new point runs DrawOnGrid; setting the same value again does not, since the
        /// callback fires only on a change.
        /// </summary>
        public static readonly DependencyProperty CurrentPositionProperty = DependencyProperty.Register(
            "CurrentPosition",
            typeof(Point),
            typeof(ExperimentMotionGrid),
            new UIPropertyMetadata(new Point(0,0), DrawOnGrid));
        #endregion

        /// <summary>
        /// Points default style lookup at this type, so a style keyed by ExperimentMotionGrid
        /// applies to it.
        /// </summary>
        static ExperimentMotionGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExperimentMotionGrid), new FrameworkPropertyMetadata(typeof(ExperimentMotionGrid)));
        }

        #region Properties

        public ObservableCollection<double> YHeaders
        {
            set { SetValue(YHeadersProperty, value); }
            get { return (ObservableCollection<double>)GetValue(YHeadersProperty); }
        }

        public ObservableCollection<double> XHeaders
        {
            set { SetValue(XHeadersProperty, value); }
            get { return (ObservableCollection<double>)GetValue(XHeadersProperty); }
        }

        public double XInterval
        {
            set { SetValue(XIntervalProperty, value); }
            get { return (double)GetValue(XIntervalProperty); }
        }

        public double YInterval
        {
            set { SetValue(YIntervalProperty, value); }
            get { return (double)GetValue(YIntervalProperty); }
        }

        public Point CurrentPosition
        {
            set { SetValue(CurrentPositionProperty, value); }
            get { return (Point)GetValue(CurrentPositionProperty); }
        }
        #endregion

        #region Fields

        public int LastCol;//last position in grid
        public int LastRow;
        public bool IsDrawLine;//is the next line draw is row or col
        public bool Busy;// is the grid busy on sd animation
        public Queue<Storyboard> boards = new Queue<Storyboard>();//queue of sd animation
        public Storyboard board = new Storyboard();//sd animation
        /// <summary>
        /// These hold the first header value truncated to int; it is divided by the interval and
        /// subtracted from each position to turn it into an index.
        /// </summary>
        public int GridStartPositonRows;// the start position of the rows grid
        public int GridStartPositonCols;// the start position of the cols grid
        #endregion

        public ExperimentMotionGrid()
        {
            // Placeholder layout until the first header change; UpdateGrid clears and replaces
            // these definitions.
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50) });
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });

            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50) });
        }

        /// <summary>
        /// Init runs first so the old lines, children and queued animations are gone before the new
        /// layout is built.
        /// </summary>
        private void Update()
        {
            Init();
            UpdateGrid(XHeaders, YHeaders);
        }

        /// <summary>
        /// void function that start all the veriables
        /// </summary>
        private void Init()
        {
            LastCol = 0;
            LastRow = 0;
            IsDrawLine = false;
            Busy = false;

            // Stops the queued storyboards and detaches the handler, so old storyboards no longer
            // drive the queue once the grid is rebuilt.
            foreach (Storyboard storyboard in boards)
            {
                storyboard.Stop();
                storyboard.Completed -= board_Completed;

            }
            board.Completed -= board_Completed;
            boards = new Queue<Storyboard>();
            board = new Storyboard();

            GridStartPositonRows = 0;
            GridStartPositonCols = 0;

            Children.Clear();
        }

        /// <summary>
        /// Draws the grid 
        /// </summary>
        /// <param name="x">x header values</param>
        /// <param name="y">y header values</param>
        private void UpdateGrid(ObservableCollection<double> x, ObservableCollection<double> y)
        {
            //clears the grid
            ColumnDefinitions.Clear();


            //cols start 
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30) });
            // Column 0 is the 30-wide label column for y values, and each x header adds one
            // 30-wide column. Example: 3 x headers give 4 columns.
            if (x != null)
            {
                for (int i = 0; i < x.Count; i++)
                {
                    ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30) });
                }
            }
            RowDefinitions.Clear();


            //rows start 
            if (y != null)
            {
                for (int i = 0; i < y.Count; i++)
                {
                    RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });
                }
            }

            // At least one data row exists even with no y headers, and the extra row added next
            // holds the x labels at the bottom. Example: 2 y headers give 3 rows.
            if (RowDefinitions.Count == 0)
                RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });

            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });

            #region Cols Grid Creation
            if (x != null && x.Count > 0)
            {
                GridStartPositonCols = (int)x[0];

                for (int i = 0; i < x.Count; i++)
                {
                    Border col = new Border() { BorderBrush = Brushes.Black, BorderThickness = new Thickness(2, 0, 0, 2) };
                    Grid.SetColumn(col, i + 1);
                    // Borders span every row except the bottom label row, with at least one row.
                    // Their left and bottom edges of 2 draw the vertical grid line and the
                    // baseline.
                    if (RowDefinitions.Count - 1 <= 0)
                    {
                        Grid.SetRowSpan(col, 1);
                    }
                    else
                    {
                        Grid.SetRowSpan(col, RowDefinitions.Count - 1);
                    }
                    TextBlock text = new TextBlock() { Text = x[i].ToString(), VerticalAlignment = VerticalAlignment.Top };
                    Grid.SetColumn(text, i + 1);
                    // X labels go in the last row, under their own column.
                    Grid.SetRow(text, RowDefinitions.Count - 1);
                    Children.Add(text);
                    Children.Add(col);
                }
                // calclautes the position of the last point in the grid
                if (x.Count != 0 && (int)XInterval != 0)
                {
                    // GridStartPositonCols was just set to (int)x[0], so both terms are equal and
                    // LastCol becomes 0; the path therefore starts at the first column.
                    LastCol = (int)x[0] / Math.Abs((int)XInterval) - GridStartPositonCols / Math.Abs((int)XInterval);
                }
            }
            #endregion

            #region Rows Grid Creation
            // Row lines and y labels need at least two y headers and a non-null x list; otherwise
            // GridStartPositonRows and LastRow stay 0.
            if (y != null && y.Count > 1 && x != null)
            {
                GridStartPositonRows = (int)y[0];

                for (int i = 0; i < y.Count; i++)
                {
                    // The first header row gets no top border, and every other row gets a 2-wide
                    // top edge across all data columns.
                    Border row = new Border() { BorderBrush = Brushes.Black, BorderThickness = (i == 0) ? new Thickness(0) : new Thickness(0, 2, 0, 0) };
                    Grid.SetRow(row, i);
                    Grid.SetColumn(row, 1);
                    Grid.SetColumnSpan(row, ColumnDefinitions.Count - 1);

                    TextBlock text = new TextBlock() { Text = y[i].ToString(), VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right };
                    // Labels are placed bottom-up. With 3 y headers (4 rows), y[0] lands in row 2
                    // and y[2] in row 0. No column is set, so they sit in column 0.
                    Grid.SetRow(text, RowDefinitions.Count - 2 - i);

                    Children.Add(row);
                    Children.Add(text);
                }
                // calclautes the position of the last point in the grid
                if (y.Count != 0 && (int)YInterval != 0)
                {
                    // As with LastCol, both terms match, so LastRow is 0.
                    LastRow = (int)y[0] / Math.Abs((int)YInterval) - GridStartPositonRows / Math.Abs((int)YInterval);
                }
            }
            #endregion
        }

        private void DrawOnGrid()
        {
            // A fresh storyboard for each move collects that move's one or two animations.
            board = new Storyboard(); // create new sd
            board.Completed += board_Completed;// add sd complete event
                                               // get the position of the last key down
            int y = -1;
            int x = -1;
            // Each term is divided separately with integer division. Example: Y 130, start 100 and
            // interval 10 give 13 - 10 = 3. A zero interval leaves the index at -1, skips the
            // range check and draws nothing along that axis.
            if ((int)YInterval != 0)
                y = (int)CurrentPosition.Y / Math.Abs((int)YInterval) - GridStartPositonRows / Math.Abs((int)YInterval);
            if ((int)XInterval != 0)
                x = (int)CurrentPosition.X / Math.Abs((int)XInterval) - GridStartPositonCols / Math.Abs((int)XInterval);

            // The range uses the full definition counts, label row and label column included; an
            // out-of-range point shows a message and leaves LastCol and LastRow unchanged.
            if (YInterval != 0 && (y < 0 || y >= RowDefinitions.Count) || XInterval != 0 && (x < 0 || x >= ColumnDefinitions.Count))
            {
                MessageBox.Show(Properties.Resources.InvalidLocationMessage);
                return;
            }

            // IsDrawLine records whether the last segment drawn was vertical, and each move starts
            // along the other axis. When it is false, the vertical leg runs first and the
            // horizontal leg follows on the new row; when it is true, the order is reversed.
            if (!IsDrawLine)
            {
                if (y != LastRow && y >= 0)
                {
                    // LastCol still holds the old column here, so the vertical leg stands at the
                    // starting column; LastRow is updated before the horizontal leg, so that leg
                    // lies on the new row.
                    Line line = DrawColumn(LastRow, y, (y > LastRow), LastCol, RowDefinitions.Count);
                    Children.Add(line);
                    LineAnimation(line, false);
                    LastRow = y;
                    IsDrawLine = true;
                }

                if (x != LastCol && x >= 0)
                {
                    Line line = DrawRow(LastCol, x, (x > LastCol), LastRow, RowDefinitions.Count);
                    Children.Add(line);
                    LineAnimation(line, true);
                    LastCol = x;
                    IsDrawLine = false;
                }
            }
            else
            {
                if (x != LastCol && x >= 0)
                {

                    // LastRow still holds the old row here; LastCol is updated before the vertical
                    // leg, so that leg stands at the new column.
                    Line line = DrawRow(LastCol, x, (x > LastCol), LastRow, RowDefinitions.Count);
                    Children.Add(line);
                    LineAnimation(line, true);
                    LastCol = x;
                    IsDrawLine = false;

                }

                if (y != LastRow && y >= 0)
                {
                    Line line = DrawColumn(LastRow, y, (y > LastRow), LastCol, RowDefinitions.Count);
                    Children.Add(line);
                    LineAnimation(line, false);
                    LastRow = y;
                    IsDrawLine = true;
                }

            }
            //if we are inside the loop add the sd to the quee
            if (!Busy)
            {
                board.Begin();
                Busy = true;
            }
            else
            {
                boards.Enqueue(board);
            }
        }

        /// <summary>
        /// when sd is complead get the next sd from the quee to draw the next line
        /// </summary>
        void board_Completed(object sender, EventArgs e)
        {
            // Chains the queue: each completion starts the next waiting storyboard, and Busy
            // clears only when the queue is empty.
            if (boards.Count > 0)
            {
                boards.Dequeue().Begin();
            }
            else
            {
                Busy = false;
            }
        }

        #region Lines Drawing Fucntions

        /// <summary>
        /// Builds a vertical line that fills the spanned rows of one column, scaled to zero height
        /// so that LineAnimation can grow it.
        /// </summary>
        private Line DrawColumn(int start, int end, bool isUp, int column, int rowsCount)
        {
            Line line = new Line()
            {
                Stroke = Brushes.Red,
                StrokeThickness = 4,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Stretch = Stretch.Fill,
                X1 = 0,
                X2 = 0,
                Y1 = 0,
                Y2 = 1,
                RenderTransform = new ScaleTransform(1, 0)
            };

            // With the origin at the bottom, the line grows upward when moving to a higher index;
            // otherwise it grows down from the top.
            if (isUp)
                line.RenderTransformOrigin = new Point(0, 1);

            // Indices count up from the bottom: index r maps to grid row rowsCount-1-r, so the top
            // of the span comes from the larger index. Example: rowsCount 5, start 1 and end 3
            // give row 1 with a span of 2.
            if (start > end)
            {
                Grid.SetRow(line, rowsCount - 1 - start);
            }
            else
            {
                Grid.SetRow(line, rowsCount - 1 - end);
            }
            Grid.SetRowSpan(line, Math.Abs(start - end));
            Grid.SetColumn(line, column + 1);
            return line;
        }

        /// <summary>
        /// Builds a horizontal line that fills the spanned columns, scaled to zero width until it
        /// is animated.
        /// </summary>
        private Line DrawRow(int start, int end, bool isUp, int row, int rowsCount)
        {
            Line line = new Line()
            {
                Stroke = Brushes.Red,
                StrokeThickness = 4,
                VerticalAlignment = VerticalAlignment.Top,
                Stretch = Stretch.Fill,
                X1 = 0,
                X2 = 1,
                Y1 = 0,
                Y2 = 0,
                RenderTransform = new ScaleTransform(0, 1),
            };

            // Moving to a lower column index puts the origin at the right edge, so the line grows
            // leftward.
            if (!isUp)
                line.RenderTransformOrigin = new Point(1, 0);

            // Row 0 is drawn on the bottom edge of the lowest data row rather than inside the
            // label row. Other rows map to grid row rowsCount-1-row at its top edge. Example:
            // rowsCount 5 and row 2 give grid row 2.
            if (row == 0)
            {
                line.VerticalAlignment = VerticalAlignment.Bottom;
                Grid.SetRow(line, rowsCount - 2 - row);
            }
            else
                Grid.SetRow(line, rowsCount - 1 - row);

            // Columns are offset by 1 for the label column and start from the smaller index.
            // Example: start 3 and end 1 give column 2 with a span of 2.
            if (start < end)
            {
                Grid.SetColumn(line, start + 1);
            }
            else
            {
                Grid.SetColumn(line, end + 1);
            }
            Grid.SetColumnSpan(line, Math.Abs(start - end));
            return line;
        }

        /// <summary>
        /// Each animation scales from 0 to 1 over one second, and its BeginTime equals the number
        /// of animations already in the board, so the second leg of a move starts one second after
        /// the first.
        /// </summary>
        private void LineAnimation(Line line, bool isX)
        {
            DoubleAnimation dblAnima = new DoubleAnimation(1, TimeSpan.FromSeconds(1));
            dblAnima.BeginTime = TimeSpan.FromSeconds(board.Children.Count);
            board.Children.Add(dblAnima);
            Storyboard.SetTarget(dblAnima, line);
            if (isX)
                Storyboard.SetTargetProperty(dblAnima, new PropertyPath("RenderTransform.(ScaleTransform.ScaleX)"));
            else
                Storyboard.SetTargetProperty(dblAnima, new PropertyPath("RenderTransform.(ScaleTransform.ScaleY)"));
        }
        #endregion

        /// <summary>
        /// This is the change callback for both header properties.
        /// </summary>
        private static void Register(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ExperimentMotionGrid t = d as ExperimentMotionGrid;
            if (t == null)
                return;

            t.Update();
        }
        /// <summary>
        /// This is the change callback for CurrentPosition; it shares its name with the instance
        /// method and differs only in signature.
        /// </summary>
        private static void DrawOnGrid(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ExperimentMotionGrid t = d as ExperimentMotionGrid;
            if (t == null)
                return;

            t.DrawOnGrid();
        }
    }
}
