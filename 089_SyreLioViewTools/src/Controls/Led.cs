/*
 * Draws a round indicator light on a WinForms panel: an ellipse filled with the current colour,
 * with a bitmap stretched over the whole control on top of it. One timer drives two effects that
 * can run together. Colour blinking swaps between StatusColor and BlinkColor. Element blinking
 * swaps the control's size between a stored base size and that size times ElementMultiplySize.
 * Each tick flips the phase flags and invalidates, and OnPaint then applies the size and draws.
 * OnResize keeps the control square.
 */
namespace SyreLio.View.Tools.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class Led : Panel
    {
        /// <summary>
        /// Colour actually painted. It equals StatusColor except while colour blinking is in its
        /// BlinkColor phase.
        /// </summary>
        private Color _draw_color;

        private Color _status_color;

        private Color _marker_color;

        private Timer _timer;

        /// <summary>
        /// Colour-blink phase: true means the last tick switched to BlinkColor.
        /// </summary>
        private bool _blinked;

        private IContainer components;

        public int NumLed { get; set; }

        public Color marker_color
        {
            get
            {
                return _marker_color;
            }
        }

        #region ctor

        public Led()
        {
            _draw_color = Color.Lime;
            _status_color = Color.Lime;
            _marker_color = Color.Red;
            this.BlinkColor = Color.Transparent;
            _blinked = false;
            _timer = new Timer();
            _timer.Interval = 500;
            _timer.Enabled = false;
            _timer.Tick += new EventHandler(OnTimerTick);
            _blinkedElement = false;
            _elementMultiplySize = 1.2;
            // Captured before InitializeComponent sets 38×38, so it holds the panel's earlier
            // size. BlinkElement captures it again when element blinking is switched on.
            _oldSize = this.Size;

            // Double buffering with all painting in WM_PAINT keeps the timed repaints from
            // flickering. SupportsTransparentBackColor allows the Transparent BackColor set below.
            SetStyle(ControlStyles.UserPaint |
                    ControlStyles.SupportsTransparentBackColor |
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.DoubleBuffer, true);

            UpdateStyles();
           
            InitializeComponent();

            this.BackColor = Color.Transparent;            
        }

        #endregion ctor


        private void OnTimerTick(object sender, EventArgs e)
        {
            if (_blink)
            {
                _blinked = !_blinked;
                _draw_color = _blinked ? this.BlinkColor : this.StatusColor;
            }

            if (_blinkElement)
            {
                _blinkedElement = !_blinkedElement;
            }

            Invalidate();
        }

        #region - properties -

        #region StatusColor

        private bool _blink;

        public Color StatusColor
        {
            get
            {
                return _status_color;
            }
            set
            {
                // The draw colour is reset at once, so a new status shows immediately even in the
                // middle of a blink.
                _draw_color = value;
                _status_color = value;
                Invalidate();
            }
        }

        #endregion StatusColor

        #region Blink

        public bool Blink
        {
            get
            {
                return _timer.Enabled;
            }
            set
            {
                _blink = value;

                // The timer is shared, so it stops only when both effects are off.
                if (_blink || _blinkElement)
                {
                    _timer.Enabled = true;
                }
                else
                {
                    _timer.Enabled = false;
                }
            }
        }

        #endregion

        #region BlinkRate

        /// <summary>
        /// Interval in milliseconds of the shared timer, so it sets the pace of both blink effects.
        /// </summary>
        public int BlinkRate
        {
            get
            {

                return _timer.Interval;

            }
            set
            {

                _timer.Interval = value;

            }
        }

        #endregion BlinkRate

        #region BlinkColor

        public Color BlinkColor { get; set; }

        #endregion BlinkColor

        #region BlinkElement

        private bool _blinkElement;
        private bool _blinkedElement;
        private double _elementMultiplySize;
        private Size _oldSize;

        public bool BlinkElement
        {
            get
            {
                return _blinkElement;
            }
            set
            {
                var old = _blinkElement;
                _blinkElement = value;
                if (_blink || _blinkElement)
                {
                    _timer.Enabled = true;
                }
                else
                {
                    _timer.Enabled = false;
                }

                // The current size is stored as the base only on an off-to-on change, so setting
                // true twice does not store an already scaled size.
                if (_blinkElement && !old)
                {
                    _oldSize = this.Size;
                }

                // On an on-to-off change the base size is restored, undoing any scaling left by
                // the last phase.
                if (!_blinkElement)
                {
                    if (old)
                    {
                        this.Size = _oldSize;
                    }
                }
            }
        }

        #endregion

        #region ElementMultiplySize

        /// <summary>
        /// Scale applied to the base size in the scaled phase. With the default 1.2, a 38×38 base
        /// becomes 45×45, since (int)(38 × 1.2) = (int)45.6.
        /// </summary>
        public double ElementMultiplySize
        {
            get
            {
                return _elementMultiplySize;
            }
            set
            {
                _elementMultiplySize = value;
            }
        }

        #endregion

        #endregion - properties -

        #region - overrides -

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }

        protected override void OnResize(EventArgs eventargs)
        {
            // Shrinks the longer side to match the shorter one, so 50×30 becomes 30×30. Setting
            // Size re-enters OnResize, which then sees equal sides and changes nothing.
            if (Size.Width != Size.Height)
            {
                if (Size.Width < Size.Height)
                {
                    this.Size = new Size(Size.Width, Size.Width);
                    Invalidate();
                }
                else
                {
                    this.Size = new System.Drawing.Size(Size.Height, Size.Height);
                    Invalidate();
                }
            }
            base.OnResize(eventargs);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = Rectangle.Empty;

            if (_blinkElement)
            {
                // Size is set from the base on every paint, so it alternates between the base and
                // the scaled size as the tick flips _blinkedElement.
                var height = _oldSize.Height;
                var width = _oldSize.Width;
                if (_blinkedElement)
                {
                    height = (int)(_oldSize.Height * _elementMultiplySize);
                    width = (int)(_oldSize.Width * _elementMultiplySize);
                }
                var newSize = new System.Drawing.Size(width, height);
                this.Size = newSize;
                DrawResize(e, rect);
            }
            else
            {
                DrawResize(e, rect);
            }
        }

        private void DrawResize(PaintEventArgs e, Rectangle rect)
        {
            // The bitmap fills the whole control. The ellipse covers only the part given by rect2
            // in bitmap pixels, scaled to the control.
            Rectangle rect1 = new Rectangle(0, 0, Size.Width, Size.Height);
            Bitmap bitmap = Properties.Resources.LED_indicator_2;
            Rectangle rect2 = new Rectangle(6, 5, 25, 27);

            rect = NewRectangle(rect, bitmap, rect2, Size);

            // The ellipse is filled first so the bitmap is drawn over it.
            e.Graphics.FillEllipse(new SolidBrush(_draw_color), rect);
            e.Graphics.DrawImage(bitmap, rect1);
        }

        /// <summary>
        /// Maps a rectangle from bitmap pixels to the control's size. X and width scale by control
        /// width over bitmap width, and y and height scale the same way by height. Each value is
        /// rounded by adding 0.5 and truncating. For a 38×38 bitmap and a 76×76 control,
        /// (6,5,25,27) becomes (12,10,50,54). The incoming rect is ignored; only the returned value
        /// counts.
        /// </summary>
        public static Rectangle NewRectangle(Rectangle rect, Bitmap bitmap, Rectangle rectColor, Size thisSize)
        {
            //current size image
            double bitmapW = bitmap.Size.Width;
            double bitmapH = bitmap.Size.Height;

            //rect which wants to draw
            double rectX = rectColor.X;
            double rectY = rectColor.Y;
            double rectW = rectColor.Width;
            double rectH = rectColor.Height;

            //current control size
            double thisSizeW = thisSize.Width;
            double thisSizeH = thisSize.Height;

            //new rectangle
            var x = (int)(thisSizeW * rectX / bitmapW + 0.5);
            var y = (int)(thisSizeH * rectY / bitmapH + 0.5);
            var width = (int)(thisSizeW * rectW / bitmapW + 0.5);
            var height = (int)(thisSizeH * rectH / bitmapH + 0.5);

            rect = new Rectangle(x, y, width, height);
            return rect;
        }

        protected override void Dispose(bool disposing)
        {
            _timer.Enabled = false; // System.Windows.Forms.Timer.Dispose(bool) does not dispose timer immediately...

            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #endregion - overrides -

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Led
            // 
            this.Size = new System.Drawing.Size(38, 38);
            this.ResumeLayout(false);

        }
    }
}
