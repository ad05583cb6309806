/*
 * Draws an 18-pixel-wide AvalonEdit margin that puts a 16×16 icon beside each visible line that
 * has an indicator, and raises OnMarginClick with the document line number of a left-clicked line.
 * The indicators come from a dictionary handed over through InitIndicators and keyed by document
 * line number. That dictionary is kept by reference, so changes the caller makes appear at the
 * next repaint. Repaints follow the attached TextView's VisualLinesChanged event, which
 * OnTextViewChanged moves from the old view to the new one. InitIndicators must run before the
 * first render, because rendering looks up every visible line in the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Logging;
using SyreLio.Core.Base.Interfaces;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;
using MarginClick = SyreLio.Core.Base.Interfaces.MarginClick;

namespace SyreLio.DriveProgramming.Editing.Avelon
{
    /// <summary>
    ///     This class draw the breakpoint indicator
    /// </summary>
    public class IndicationBarMargin : AbstractMargin
    {
        /// <summary>
        /// Used only to record image URIs that fail to load.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(IndicationBarMargin));
        public event MarginClick OnMarginClick;
        /// <summary>
        /// Keyed by 1-based document line number; lines without an entry draw no icon.
        /// </summary>
        private Dictionary<int, IndicatorType> _indicators;

        public IndicationBarMargin()
        {
        }

        /// <summary>
        /// Moving the handler from the old view to the new one stops a detached view from still
        /// triggering repaints of this margin.
        /// </summary>
        protected override void OnTextViewChanged(TextView oldTextView, TextView newTextView)
        {
            if (oldTextView != null)
            {
                oldTextView.VisualLinesChanged -= OnRedrawRequested;
            }
            base.OnTextViewChanged(oldTextView, newTextView);
            if (newTextView != null)
            {
                newTextView.VisualLinesChanged += OnRedrawRequested;
            }
            InvalidateVisual();
        }

        /// <summary>
        /// When the visual lines are not valid, OnRender would draw only the background, so the
        /// repaint is skipped.
        /// </summary>
        private void OnRedrawRequested(object sender, EventArgs e)
        {
            if ((TextView != null) && TextView.VisualLinesValid)
            {
                InvalidateVisual();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Width 18 leaves 2 pixels beside the 16-pixel icons; height 0 lets the hosting panel
            // decide the height.
            return new Size(18, 0d);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var textView = TextView;
            var size1 = RenderSize;
            var brush1 = new BrushConverter().ConvertFrom("#FFE2E2E2") as SolidColorBrush;
            // The background is filled before the validity check, so the margin is shaded even
            // when no icons can be placed.
            drawingContext.DrawRectangle(brush1, null, new Rect(size1));
            if ((textView == null) || !textView.VisualLinesValid)
            {
                return;
            }
            var foreground = (Brush)GetValue(System.Windows.Controls.Control.ForegroundProperty);
            foreach (var line in textView.VisualLines)
            {
                var lineNumber = line.FirstDocumentLine.LineNumber;
                var indicator = GetIndicatorForLine(lineNumber);
                if (indicator != IndicatorType.None)
                {
                    // Only the first text line of a wrapped visual line is used, so the icon sits
                    // at the top of the wrapped block.
                    var y = line.GetTextLineVisualYPosition(line.TextLines[0], VisualYPosition.TextTop);
                    // Subtracting VerticalOffset turns document coordinates into margin
                    // coordinates; a line whose top is at 320 with an offset of 300 gets its icon
                    // at y = 20.
                    drawingContext.DrawImage(GetImage(indicator), new Rect(0.0d, y - textView.VerticalOffset, 16d, 16d));
                }
            }
        }

        /// <summary>
        ///     Return proper image source for given indicator type.
        /// </summary>
        /// <param name="indicator">Indicator type/</param>
        /// <returns>Proper image source.</returns>
        private ImageSource GetImage(IndicatorType indicator)
        {
            // The calling assembly's name becomes the component part of the pack URI, so the icon
            // files are looked up in that assembly's Resources folder.
            var ass = Assembly.GetCallingAssembly();
            string uri;
            if (indicator == IndicatorType.Arrow)
                uri = string.Format("pack://application:,,,/{0};component/Resources/BreakpointArrow.ico", ass.GetName().Name);
            else if (indicator == IndicatorType.ErrorArrow)
                uri = string.Format("pack://application:,,,/{0};component/Resources/BreakpointDarkRed&Arrow.ico", ass.GetName().Name);
            else if (indicator == IndicatorType.Error)
                uri = string.Format("pack://application:,,,/{0};component/Resources/BreakpointDarkRed.ico", ass.GetName().Name);
            else if (indicator == IndicatorType.DisabledError)
                uri = string.Format("pack://application:,,,/{0};component/Resources/BreakpointGray.ico", ass.GetName().Name);
            else
                return null;

            // A new BitmapImage is built on every call, which means once per indicated line on
            // each render; a URI that fails to load is logged and yields null.
            try
            {
                return new BitmapImage(new Uri(uri, UriKind.Absolute));
            }
            catch (Exception ex)
            {
                log.Error($"URI not valid '{uri}'\n{ex.ToString()}");
                return null;
            }
        }

        /// <summary>
        ///     Return Indicator for a give line number.
        /// </summary>
        /// <param name="lineNumber"></param>
        /// <returns></returns>
        public IndicatorType GetIndicatorForLine(int lineNumber)
        {
            // Missing lines yield None, which OnRender treats as "draw nothing".
            var indicator = IndicatorType.None;
            if (_indicators.ContainsKey(lineNumber))
            {
                indicator = _indicators[lineNumber];
            }
            return indicator;
        }

        /// <summary>
        /// Must be called before the margin renders or GetIndicatorForLine is called.
        /// </summary>
        internal void InitIndicators(Dictionary<int, IndicatorType> indicators)
        {
            _indicators = indicators;
        }

        /// <summary>
        ///     MouseDown event handler.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var point = e.GetPosition(TextView);
                point.X = 0d;
                // Clamping Y to the range 0 to ActualHeight maps clicks just above or below the
                // view to the first or last visible line. For example, Y = -5 becomes 0, and with
                // a VerticalOffset of 300 the lookup happens at 300.
                point.Y = Math.Max(Math.Min(point.Y, TextView.ActualHeight), 0d);
                point.Y += TextView.VerticalOffset;
                var visualLine = TextView.GetVisualLineFromVisualTop(point.Y);
                if ((visualLine != null) && (OnMarginClick != null))
                {
                    this.OnMarginClick(visualLine.FirstDocumentLine.LineNumber);
                }
                // The click is marked handled even when no line was hit or nobody is subscribed.
                e.Handled = true;
            }
        }
    }
}
