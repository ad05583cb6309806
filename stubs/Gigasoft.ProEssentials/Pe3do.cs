// Stand-in for the ProEssentials 3D chart control (Gigasoft.ProEssentials): a plain Windows Forms
// control that keeps every setting and data array given to it, grouped as Chart3DControl reaches
// them; it draws nothing beyond its background.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Gigasoft.ProEssentials.Enums;

namespace Gigasoft.ProEssentials
{
    public class Pe3do : Control
    {
        private static readonly Dictionary<int, WeakReference<Pe3do>> Handles = new Dictionary<int, WeakReference<Pe3do>>();
        private static int _lastHandle;

        public Pe3do()
        {
            lock (Handles)
            {
                PeSpecial = new PeSpecial(++_lastHandle);
                Handles[PeSpecial.HObject] = new WeakReference<Pe3do>(this);
            }
            PeFunction = new PeFunction(this);
            ResetProperties();
        }

        public PeUserInterface PeUserInterface { get; private set; }
        public PePlot PePlot { get; private set; }
        public PeLegend PeLegend { get; private set; }
        public PeConfigure PeConfigure { get; private set; }
        public PeFont PeFont { get; private set; }
        public PeColor PeColor { get; private set; }
        public PeString PeString { get; private set; }
        public PeGrid PeGrid { get; private set; }
        public PeData PeData { get; private set; }
        public PeFunction PeFunction { get; }
        public PeSpecial PeSpecial { get; }

        /// <summary>Array properties set through Api.PEvsetW, by property number.</summary>
        internal Dictionary<int, float[]> Arrays { get; } = new Dictionary<int, float[]>();

        internal static Pe3do FromHandle(int hObject)
        {
            Pe3do chart = null;
            lock (Handles)
            {
                if (!Handles.TryGetValue(hObject, out var reference) || !reference.TryGetTarget(out chart))
                    throw new ArgumentException("No chart has the handle " + hObject + ".", nameof(hObject));
            }
            return chart;
        }

        /// <summary>Back to the defaults: every setting and data array is dropped; the handle stays.</summary>
        internal void ResetProperties()
        {
            PeUserInterface = new PeUserInterface();
            PePlot = new PePlot();
            PeLegend = new PeLegend();
            PeConfigure = new PeConfigure();
            PeFont = new PeFont();
            PeColor = new PeColor();
            PeString = new PeString();
            PeGrid = new PeGrid();
            PeData = new PeData();
            Arrays.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            lock (Handles) Handles.Remove(PeSpecial.HObject);
            base.Dispose(disposing);
        }
    }

    public class PeUserInterface
    {
        public PeScrollbar Scrollbar { get; } = new PeScrollbar();
        public PeAllow Allow { get; } = new PeAllow();
    }

    public class PeScrollbar
    {
        public bool MouseDraggingX { get; set; }
        public bool MouseDraggingY { get; set; }
        public int ViewingHeight { get; set; }
        public int DegreeOfRotation { get; set; }
    }

    public class PeAllow
    {
        public bool FocalRect { get; set; }
    }

    public class PePlot
    {
        public ThreeDGraphPlottingMethod Method { get; set; }
        public bool MarkDataPoints { get; set; }
        public PePlotOption Option { get; } = new PePlotOption();
    }

    public class PePlotOption
    {
        public bool AddSkirts { get; set; }
        public bool DegreePrompting { get; set; }
        public ShadingStyle ShadingStyle { get; set; }
        public ManualScaleControl ManualContourScaleControl { get; set; }
        public double ManualContourMin { get; set; }
        public double ManualContourMax { get; set; }
        public double ManualContourLine { get; set; }
    }

    public class PeLegend
    {
        public LegendLocation Location { get; set; }
        public bool ContourStyle { get; set; }
    }

    public class PeConfigure
    {
        public RenderEngine RenderEngine { get; set; }
        public bool AntiAliasText { get; set; }
        public bool PrepareImages { get; set; }
        public bool CacheBmp { get; set; }
        public int ImageAdjustLeft { get; set; }
        public int ImageAdjustRight { get; set; }
        public int ImageAdjustBottom { get; set; }
        public TextShadows TextShadows { get; set; }
    }

    public class PeFont
    {
        public bool Fixed { get; set; }
        public Enums.FontSize FontSize { get; set; }
        public PeFontStyle MainTitle { get; } = new PeFontStyle();
        public PeFontStyle SubTitle { get; } = new PeFontStyle();
        public PeFontStyle Label { get; } = new PeFontStyle();
    }

    public class PeFontStyle
    {
        public bool Bold { get; set; }
    }

    public class PeColor
    {
        public bool BitmapGradientMode { get; set; }
        public QuickStyle QuickStyle { get; set; }
        public Color Text { get; set; }
        public Color XZBackColor { get; set; }
        public Color YBackColor { get; set; }
        public Color BarBorderColor { get; set; }
        public Color GraphBackground { get; set; }
        public Color GridLineColor { get; set; }
        public PeColorArray SubsetColors { get; } = new PeColorArray();
    }

    /// <summary>A color per subset; it grows to the highest index set, unset entries being Color.Empty.</summary>
    public class PeColorArray
    {
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();

        public Color this[int index]
        {
            get
            {
                if (index < 0) throw new ArgumentOutOfRangeException(nameof(index));
                return _colors.TryGetValue(index, out var color) ? color : Color.Empty;
            }
            set
            {
                if (index < 0) throw new ArgumentOutOfRangeException(nameof(index));
                _colors[index] = value;
            }
        }

        public int Length()
        {
            return _colors.Count == 0 ? 0 : _colors.Keys.Max() + 1;
        }
    }

    public class PeString
    {
        public string MainTitle { get; set; }
        public string SubTitle { get; set; }
        public string XAxisLabel { get; set; }
        public string YAxisLabel { get; set; }
        public string ZAxisLabel { get; set; }
    }

    public class PeGrid
    {
        public PeGridOption Option { get; } = new PeGridOption();
    }

    public class PeGridOption
    {
        public AxisNumericFormat AxisNumericFormatX { get; set; }
        public AxisNumericFormat AxisNumericFormatY { get; set; }
        public AxisNumericFormat AxisNumericFormatZ { get; set; }
    }

    /// <summary>Grid size: Subsets rows of Points values each.</summary>
    public class PeData
    {
        public int Subsets { get; set; }
        public int Points { get; set; }
    }

    public class PeFunction
    {
        private readonly Pe3do _chart;

        internal PeFunction(Pe3do chart)
        {
            _chart = chart;
        }

        public void Reset()
        {
            _chart.ResetProperties();
            _chart.Invalidate();
        }

        public void Reinitialize()
        {
            _chart.Invalidate();
        }

        public void ReinitializeResetImage()
        {
            _chart.Invalidate();
        }
    }

    public class PeSpecial
    {
        internal PeSpecial(int hObject)
        {
            HObject = hObject;
        }

        /// <summary>The chart's handle for the Api calls.</summary>
        public int HObject { get; }
    }

    /// <summary>The library's flat entry points, addressing a chart by its handle.</summary>
    public static class Api
    {
        /// <summary>Keeps the first count values as the chart's array property; throws when the data is shorter.</summary>
        public static int PEvsetW(int hObject, int property, float[] data, int count)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (count < 0 || count > data.Length) throw new ArgumentOutOfRangeException(nameof(count), count, "0 <= count <= data length " + data.Length);
            var chart = Pe3do.FromHandle(hObject);
            chart.Arrays[property] = data.Take(count).ToArray();
            return count;
        }

        /// <summary>Rebuilds the 3D surface from the arrays set; here that is a redraw of the control.</summary>
        public static int PEreconstruct3dpolygons(int hObject)
        {
            Pe3do.FromHandle(hObject).Invalidate();
            return 1;
        }
    }
}
