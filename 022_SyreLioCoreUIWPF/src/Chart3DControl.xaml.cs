/*
 * A WPF user control that wraps a 3D surface chart and keeps it in step with bindable properties:
 * axis names, row, column and point counts, and X, Y and Z value arrays. Replacing ZValues or
 * changing the collection it holds triggers a full rebuild: the chart is reset and restyled, the
 * data arrays are written, and contour levels are recomputed from the Z range. A change to an axis
 * name only relabels, recomputes contours and repaints. The user's rotation and viewing height
 * survive a rebuild. Colour helpers convert between HSL and a small RGB struct to build the subset
 * palette.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;

namespace SyreLio.Core.UI.WPF
{
    using System.Drawing;
    using System.Windows;
    using Gigasoft.ProEssentials;

    public partial class Chart3DControl: UserControl
    {
        /// <summary>
        /// Identifiers passed as the second argument of Api.PEvsetW in UpdateData to select the
        /// target for the X, Y and Z arrays.
        /// </summary>
        private const int XValuesArrayItem = 2135;
        private const int YValuesArrayItem = 2900;
        private const int ZValuesArrayItem = 2140;

        public string MainTitle
        {
            get { return (string)GetValue(MainTitleProperty); }
            set { SetValue(MainTitleProperty, value); }
        }
        public string AxisNameX
        {
            get { return (string)GetValue(AxisNameXProperty); }
            set { SetValue(AxisNameXProperty, value); }
        }
        public string AxisNameY
        {
            get { return (string)GetValue(AxisNameYProperty); }
            set { SetValue(AxisNameYProperty, value); }
        }
        public string AxisNameZ
        {
            get { return (string)GetValue(AxisNameZProperty); }
            set { SetValue(AxisNameZProperty, value); }
        }
        public int PointCount
        {
            get { return (int)GetValue(PointCountProperty); }
            set { SetValue(PointCountProperty, value); }
        }
        public int RowCount
        {
            get { return (int)GetValue(RowCountProperty); }
            set { SetValue(RowCountProperty, value); }
        }
        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }
        /// <summary>
        /// The setter stores the value only when it is a float[]; any other IList&lt;float&gt; is
        /// stored as null, and the getter reads it back the same way.
        /// </summary>
        public IList<float> XValues
        {
            get { return GetValue(XValuesProperty) as float[]; }
            set { SetValue(XValuesProperty, value as float[]); }
        }
        public IList<float> YValues
        {
            get { return GetValue(YValuesProperty) as float[]; }
            set { SetValue(YValuesProperty, value as float[]); }
        }
        /// <summary>
        /// The only data property with a change callback. Assigning a new collection, or adding,
        /// removing or replacing items in it, rebuilds the chart.
        /// </summary>
        public ObservableCollection<float> ZValues
        {
            get { return GetValue(ZValuesProperty) as ObservableCollection<float>; }
            set { SetValue(ZValuesProperty, value); }
        }


        /// <summary>
        /// MainTitle has no change callback. The chart picks it up only when Init runs, which
        /// happens at construction and on every data rebuild through Reinit.
        /// </summary>
        public static readonly DependencyProperty MainTitleProperty = DependencyProperty.Register("MainTitle", typeof(string), typeof(Chart3DControl), new PropertyMetadata(null));
        /// <summary>
        /// All three axis names share AxisNameChanged, so an edit relabels the chart without
        /// resetting it or rewriting data.
        /// </summary>
        public static readonly DependencyProperty AxisNameXProperty = DependencyProperty.Register("AxisNameX", typeof(string), typeof(Chart3DControl), new FrameworkPropertyMetadata("Axis X", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, AxisNameChanged));
        public static readonly DependencyProperty AxisNameYProperty = DependencyProperty.Register("AxisNameY", typeof(string), typeof(Chart3DControl), new FrameworkPropertyMetadata("Axis Y", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, AxisNameChanged));
        public static readonly DependencyProperty AxisNameZProperty = DependencyProperty.Register("AxisNameZ", typeof(string), typeof(Chart3DControl), new FrameworkPropertyMetadata("Axis Z", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, AxisNameChanged));
        /// <summary>
        /// The counts have no change callbacks. A new value takes effect on the next UpdateChart:
        /// RowCount becomes the subset count, ColumnCount the point count, and PointCount caps how
        /// many values of each array are written.
        /// </summary>
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register("PointCount", typeof(int), typeof(Chart3DControl), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty RowCountProperty = DependencyProperty.Register("RowCount", typeof(int), typeof(Chart3DControl), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ColumnCountProperty = DependencyProperty.Register("ColumnCount", typeof(int), typeof(Chart3DControl), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty XValuesProperty = DependencyProperty.Register("XValues", typeof(float[]), typeof(Chart3DControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty YValuesProperty = DependencyProperty.Register("YValues", typeof(float[]), typeof(Chart3DControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ZValuesProperty = DependencyProperty.Register("ZValues", typeof(IList<float>), typeof(Chart3DControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZValuesChanged));
        /// <summary>
        /// Compares the old and new values as objects. A changed label leads to UpdateChart with
        /// updateData false: no reset and no data write, only the counts, labels, contour range and
        /// a repaint.
        /// </summary>
        private static void AxisNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                var chart = d as Chart3DControl;
                chart.UpdateChart(updateData: false);
            }
        }
        /// <summary>
        /// Moves the CollectionChanged handler from the old collection to the new one so that edits
        /// to a discarded collection no longer redraw this chart.
        /// </summary>
        private static void OnZValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Chart3DControl chart = d as Chart3DControl;
            var oldValues = e.OldValue as ObservableCollection<float>;
            if (oldValues != null)
            {
                oldValues.CollectionChanged -= chart.ZValues_CollectionChanged;
            }
            if (chart.ZValues != null)
            {
                // Removing the handler before adding it keeps it attached at most once, even if
                // the same collection is assigned again.
                chart.ZValues.CollectionChanged -= chart.ZValues_CollectionChanged;
                chart.ZValues.CollectionChanged += chart.ZValues_CollectionChanged;
            }
            // Runs with both flags at their defaults, so this is a full rebuild even when the new
            // value is null.
            chart.UpdateChart();
        }

        public Chart3DControl()
        {
            this.InitializeComponent();
            // Disposes the chart when the process exits.
            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
            // Init returns without effect while _pe3dChart is null, so it must run after
            // InitializeComponent.
            this.Init();
        }

        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            try
            {
                // Any exception during disposal at shutdown is swallowed.
                if (_pe3dChart != null && !_pe3dChart.IsDisposed)
                {
                    _pe3dChart.Dispose();
                }
            }
            catch{}
        }

        void ZValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateChart();
        }

        /// <summary>
        /// Applies every fixed setting to the chart after a library reset. Reinit calls it again on
        /// each data rebuild, so anything set here overrides earlier runtime changes unless Reinit
        /// saves and restores it.
        /// </summary>
        private void Init()
        {
            if (_pe3dChart == null) return;

            // Reset runs first so the settings below start from the library's defaults and are not
            // layered on the previous configuration.
            this.Reset();

            // Allow Mouse rotation of graph

            _pe3dChart.PeUserInterface.Scrollbar.MouseDraggingX = true;
            _pe3dChart.PeUserInterface.Scrollbar.MouseDraggingY = true;
            _pe3dChart.PePlot.Method = Gigasoft.ProEssentials.Enums.ThreeDGraphPlottingMethod.Four;
            _pe3dChart.PePlot.MarkDataPoints = true;
            _pe3dChart.PeLegend.Location = Gigasoft.ProEssentials.Enums.LegendLocation.Left;
            _pe3dChart.PeLegend.ContourStyle = true;
            _pe3dChart.PeConfigure.RenderEngine = Gigasoft.ProEssentials.Enums.RenderEngine.Hybrid;
            _pe3dChart.PeConfigure.AntiAliasText = true;
            _pe3dChart.PePlot.Option.AddSkirts = false;
            _pe3dChart.PeFont.Fixed = true;

            _pe3dChart.PeColor.BitmapGradientMode = true;
            _pe3dChart.PeColor.QuickStyle = Gigasoft.ProEssentials.Enums.QuickStyle.None;
            _pe3dChart.PeColor.Text = Color.Black;
            _pe3dChart.PeString.MainTitle = MainTitle;
            _pe3dChart.PeString.SubTitle = "";
            _pe3dChart.PeGrid.Option.AxisNumericFormatX = Gigasoft.ProEssentials.Enums.AxisNumericFormat.FixedPoint;
            _pe3dChart.PeGrid.Option.AxisNumericFormatY = Gigasoft.ProEssentials.Enums.AxisNumericFormat.FixedPoint;
            _pe3dChart.PeGrid.Option.AxisNumericFormatZ = Gigasoft.ProEssentials.Enums.AxisNumericFormat.FixedPoint;
            _pe3dChart.PePlot.Option.DegreePrompting = false;
            _pe3dChart.PeColor.XZBackColor = Color.Empty;
            _pe3dChart.PeColor.YBackColor = Color.Empty;
            // These starting view angles are restored by Reinit after a rebuild, so they apply
            // only until the user rotates the chart.
            _pe3dChart.PeUserInterface.Scrollbar.ViewingHeight = 38;
            _pe3dChart.PeUserInterface.Scrollbar.DegreeOfRotation = 220;

            _pe3dChart.PeFont.FontSize = Gigasoft.ProEssentials.Enums.FontSize.Medium;

            // Turn OFF Prepare Images
            _pe3dChart.PeConfigure.PrepareImages = false;
            _pe3dChart.PeConfigure.CacheBmp = true;
            _pe3dChart.PeUserInterface.Allow.FocalRect = false;

            _pe3dChart.PePlot.Option.ShadingStyle = Gigasoft.ProEssentials.Enums.ShadingStyle.Flat;

            _pe3dChart.PeColor.BarBorderColor = Color.FromArgb(0, 0, 0);
            _pe3dChart.PeColor.GraphBackground = Color.FromArgb(229, 229, 229);
            _pe3dChart.PeColor.GridLineColor = Color.Black;

            List<ColorRGB> colorList = RainBow();

            // Subset colours are taken from the rainbow in reverse, so subset 0 gets the last and
            // highest-hue entry. Any index past the rainbow's length gets colorList[0].
            for (int i = 0; i < _pe3dChart.PeColor.SubsetColors.Length() - 1; ++i)
            {
                if (i >= colorList.Count)
                {
                    _pe3dChart.PeColor.SubsetColors[i] = colorList[0];
                }
                else
                {
                    _pe3dChart.PeColor.SubsetColors[i] = colorList[colorList.Count - 1 - i];
                }
            }
            _pe3dChart.PeColor.SubsetColors[32000] = Color.FromArgb(198, 0, 0);
            _pe3dChart.PeColor.SubsetColors[32001] = Color.FromArgb(0, 148, 0);

            _pe3dChart.PeConfigure.ImageAdjustLeft = 100;
            _pe3dChart.PeConfigure.ImageAdjustRight = 100;
            _pe3dChart.PeConfigure.ImageAdjustBottom = 100;
            _pe3dChart.PeConfigure.TextShadows = Gigasoft.ProEssentials.Enums.TextShadows.Shadows;
            _pe3dChart.PeFont.MainTitle.Bold = true;
            _pe3dChart.PeFont.SubTitle.Bold = true;
            _pe3dChart.PeFont.Label.Bold = true;
        }

        private void Reset()
        {
            _pe3dChart.PeFunction.Reset();
        }

        /// <summary>
        /// With updateData set, Reinit resets and restyles the chart before the subset and point
        /// counts are set, because the reset would otherwise undo them. Data is written after the
        /// counts. UpdateManualContour always runs last and ends in Refresh, so every call
        /// repaints.
        /// </summary>
        private void UpdateChart(bool updateAxes = true, bool updateData = true)
        {
            if (updateData)
            {
                this.Reinit();
            }

            // Each count is assigned only when it differs from the chart's current value.
            if (_pe3dChart.PeData.Subsets != RowCount)
            {
                _pe3dChart.PeData.Subsets = RowCount;
            }

            if (_pe3dChart.PeData.Points != ColumnCount)
            {
                _pe3dChart.PeData.Points = ColumnCount;
            }

            if (updateAxes)
            {
                UpdateAxes();
            }

            if (updateData)
            {
                UpdateData();
            }

            UpdateManualContour();
        }

        /// <summary>
        /// Each array is skipped when it is null or empty, so the chart keeps the values it already
        /// had for that array.
        /// </summary>
        private void UpdateData()
        {
            if (this.XValues != null && this.XValues.Count > 0)
            {
                try
                {
                    // PointCount, capped at XValues.Count, sets how many values are passed to the chart.
                    // A failing set is ignored, so the chart keeps whatever values it had for that
                    // array.
                    Api.PEvsetW(_pe3dChart.PeSpecial.HObject, XValuesArrayItem, this.XValues.ToArray(), Math.Min(this.PointCount, this.XValues.Count));
                }
                catch (Exception)
                {
                }
            }
            if (this.YValues != null && this.YValues.Count > 0)
            {
                try
                {
                    Api.PEvsetW(_pe3dChart.PeSpecial.HObject, YValuesArrayItem, this.YValues.ToArray(), Math.Min(this.PointCount, this.YValues.Count));
                }
                catch (Exception)
                {
                }
            }
            if (this.ZValues != null && this.ZValues.Count > 0)
            {
                try
                {
                    // ToArray copies the collection at this moment, so later edits arrive only
                    // through another CollectionChanged-driven rebuild.
                    Api.PEvsetW(_pe3dChart.PeSpecial.HObject, ZValuesArrayItem, this.ZValues.ToArray(), Math.Min(this.PointCount, this.ZValues.Count));
                }
                catch (Exception)
                {
                }
            }
            // Rebuilds the 3D polygons from the arrays that were just written.
            Api.PEreconstruct3dpolygons(_pe3dChart.PeSpecial.HObject);
        }

        private void UpdateAxes()
        {
            _pe3dChart.PeString.XAxisLabel = this.AxisNameX;
            _pe3dChart.PeString.YAxisLabel = this.AxisNameY;
            _pe3dChart.PeString.ZAxisLabel = this.AxisNameZ;
        }

        /// <summary>
        /// Sets fixed contour levels from the Z range, with roughly 20 bands. For example, Z from
        /// 10 to 110 gives delta 100, a step of Math.Round(100 / 20, 2) = 5, and levels from 10 to
        /// 110.
        /// </summary>
        private void UpdateManualContour()
        {
            double max = 0.0f;
            double min = 0.0f;
            if (ZValues != null && ZValues.Count > 0)
            {
                max = ZValues.Max();
                min = ZValues.Min();
            }

            double delta = (max - min);
            double roundValue = Math.Round(delta / 20.0, 2, MidpointRounding.AwayFromZero);

            // A narrow range is widened to a span of exactly 20 with a step of 1. For example, Z
            // from 3 to 8 gives min 3, max 23 and step 1. A null or empty ZValues gives 0 to 20
            // with step 1.
            if (delta < 20.0)
            {
                max += 20.0 - delta;
                roundValue = 1.0;
            }

            _pe3dChart.PePlot.Option.ManualContourScaleControl = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinMax;
            _pe3dChart.PePlot.Option.ManualContourMin = min;
            _pe3dChart.PePlot.Option.ManualContourMax = max;
            _pe3dChart.PePlot.Option.ManualContourLine = roundValue;
            // Repeats the legend and render settings from Init before the repaint.
            _pe3dChart.PeLegend.Location = Gigasoft.ProEssentials.Enums.LegendLocation.Left;
            _pe3dChart.PeLegend.ContourStyle = true;
            _pe3dChart.PeConfigure.RenderEngine = Gigasoft.ProEssentials.Enums.RenderEngine.Hybrid;
            _pe3dChart.PeConfigure.AntiAliasText = true;
            this.Refresh();
        }

        #region Helpers
        /// <summary>
        /// Reinitializes the chart and resets its cached image so that changed settings and data
        /// show. It then invalidates both the chart and this control.
        /// </summary>
        private void Refresh()
        {
            _pe3dChart.PeFunction.Reinitialize();
            _pe3dChart.PeFunction.ReinitializeResetImage();

            _pe3dChart.Invalidate();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Init restores the default viewing height (38) and rotation (220). These lines read the
        /// current angles first and write them back afterwards, so a mouse-rotated view survives a
        /// data update.
        /// </summary>
        private void Reinit()
        {
            int viewingHeight = _pe3dChart.PeUserInterface.Scrollbar.ViewingHeight;
            int degreeOfRotation = _pe3dChart.PeUserInterface.Scrollbar.DegreeOfRotation;

            this.Init();

            _pe3dChart.PeUserInterface.Scrollbar.ViewingHeight = viewingHeight;
            _pe3dChart.PeUserInterface.Scrollbar.DegreeOfRotation = degreeOfRotation;
        }

        /// <summary>
        /// Steps the hue from 0 up to below 0.7 in increments of density, with saturation and
        /// lightness both 0.5. The default step gives about 20 colours running from red through to
        /// blue.
        /// </summary>
        private List<ColorRGB> RainBow(double density = 0.035)
        {
            var colorList = new List<ColorRGB>();
            for (double h = 0.0; h < 0.7; h += density)
            {
                colorList.Add(this.HSL2RGB(h, 0.5, 0.5));
            }

            return colorList;
        }

        /// <summary>
        /// Converts HSL in [0,1] to bytes. For h=0 and s=l=0.5: v=0.75, m=0.25, and sextant 0 gives
        /// r=0.75, g=b=0.25, which rounds to (191, 64, 64).
        /// </summary>
        private ColorRGB HSL2RGB(double h, double sl, double l)
        {
            //! HSL (Hue, Saturation, Luminosity) are doubles, between 0 and 1
            double v;
            double r = l;
            double g = l;
            double b = l;
            var rgb = new ColorRGB();

            // v is the largest channel value and m (below) the smallest. When v is 0, all channels
            // stay at l.
            v = (l <= 0.5) ? (l * (1.0 + sl)) : (l + sl - l * sl);
            if (v > 0)
            {
                double m;
                double sv;
                double fract, vsf, mid1, mid2, sextant;
                m = l + l - v;
                sv = (v - m) / v;
                h *= 6.0;
                // The whole part of h*6 picks one of six hue sectors, and fract is the position
                // within it. The rainbow passes hues below 0.7, so only sectors 0 to 4 are reached
                // from there.
                sextant = (int)h;
                fract = h - sextant;
                vsf = v * sv * fract;
                mid1 = m + vsf;
                mid2 = v - vsf;
                switch ((int)sextant)
                {
                    case 0:
                        r = v;
                        g = mid1;
                        b = m;
                        break;
                    case 1:
                        r = mid2;
                        g = v;
                        b = m;
                        break;
                    case 2:
                        r = m;
                        g = v;
                        b = mid1;
                        break;
                    case 3:
                        r = m;
                        g = mid2;
                        b = v;
                        break;
                    case 4:
                        r = mid1;
                        g = m;
                        b = v;
                        break;
                    case 5:
                        r = v;
                        g = m;
                        b = mid2;
                        break;
                }
            }
            // Convert.ToByte rounds to the nearest integer, so 63.75 becomes 64 rather than being
            // truncated.
            rgb.R = Convert.ToByte(r * 255.0);
            rgb.G = Convert.ToByte(g * 255.0);
            rgb.B = Convert.ToByte(b * 255.0);
            return rgb;
        }

        /// <summary>
        /// Reverses HSL2RGB using the channel maximum v and minimum m. Pure green gives h=1/3, s=1,
        /// l=0.5. Pure red gives h=1.0, not 0, because the red branch yields 5 + 1 = 6 before the
        /// division.
        /// </summary>
        private void RGB2HSL(ColorRGB rgb, out double h, out double s, out double l)
        {
            //! HSL (Hue, Saturation, Luminosity) are doubles, between 0 and 1

            double r = (double)rgb.R / 255.0;
            double g = (double)rgb.G / 255.0;
            double b = (double)rgb.B / 255.0;
            h = 0.0;
            s = 0.0;
            l = 0.0;
            double v = Math.Max(r, g);
            v = Math.Max(v, b);
            double m = Math.Min(r, g);
            m = Math.Min(m, b);
            l = (m + v) / 2.0;
            // Black returns all zeros here, and a grey (v equal to m) returns with h=0 and s=0
            // below, before any division by vm.
            if (l <= 0.0) return;

            double vm = v - m;
            s = vm;
            if (s > 0.0)
            {
                s /= (l <= 0.5) ? (v + m) : (2.0 - v - m);
            }
            else
            {
                return;
            }
            double r2 = (v - r) / vm;
            double g2 = (v - g) / vm;
            double b2 = (v - b) / vm;
            // The hue sector is chosen by which channel holds the maximum, and the offset within
            // it by which channel holds the minimum.
            if (r == v)
            {
                h = (g == m ? 5.0 + b2 : 1.0 - g2);
            }
            else if (g == v)
            {
                h = (b == m ? 1.0 + r2 : 3.0 - b2);
            }
            else
            {
                h = (r == m ? 3.0 + g2 : 5.0 - r2);
            }
            h /= 6.0;
        }
        #endregion
    }

    /// <summary>
    /// An alpha-free RGB triple that converts to and from System.Drawing.Color, which lets it be
    /// assigned directly into the chart's colour slots.
    /// </summary>
    public struct ColorRGB
    {
        public byte R;
        public byte G;
        public byte B;
        public ColorRGB(System.Drawing.Color value)
        {
            this.R = value.R;
            this.G = value.G;
            this.B = value.B;
        }
        public static implicit operator System.Drawing.Color(ColorRGB rgb)
        {
            // The three-argument FromArgb makes the colour fully opaque, and the conversion from
            // Color drops alpha.
            return System.Drawing.Color.FromArgb(rgb.R, rgb.G, rgb.B);
        }
        public static explicit operator ColorRGB(System.Drawing.Color c)
        {
            return new ColorRGB(c);
        }
    }
}
