using System.Drawing;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Kinds of item handled in a view file.
    /// </summary>
    public enum WorkState
    {
        Vw,
        Vector,
        Arrow,
        Text,
        VectorX,
    }

    /// <summary>
    /// Setting keys in a view file. Entries take their numbers from their order, so inserting or
    /// reordering them changes those numbers.
    /// </summary>
    public enum VWstrings
    {
        None,
        Title,
        BoxColor,
        BkColor,
        GridColor,
        Left,
        Up,
        Width,
        Height,
        /// <summary>
        /// To view data vectors signed by name (Yt) or by numerical index
        /// </summary>
        View_method,
        /// <summary>
        /// X axis Wrap around
        /// </summary>
        WrapX,
        /// <summary>
        /// Y axis Wrap around
        /// </summary>
        WrapY,
        Grid,
        LabelX,
        LabelY,
        Box,
        Xstart_indx,
        Xend_indx,
        /// <summary>
        /// Y vector scaling mode
        /// </summary>
        Ymode,
        /// <summary>
        /// X vector scaling mode, 1- From value , 2- size
        /// </summary>
        Xmode,
        /// <summary>
        /// From value, minimum y vector value
        /// </summary>
        Ymin,
        /// <summary>
        /// From value, maximum y vector value
        /// </summary>
        Ymax,
        /// <summary>
        /// Data vector name - Y axis
        /// </summary>
        VectorName,
        LineType,
        Line_width,
        Head,
        X0,
        Y0,
        X1,
        Y1,
        Text,
        Font,
        FONTheight,
        TEXTstyle,
        Color,
        /// <summary>
        /// Data vector name - X axis
        /// </summary>
        Vector_X_name,
        Vector_Y_name,
        Events_def,
        Trigger_def,
        Controller_type,
        Text_comment,
        Project_name,
        Company,
        User_name,
        Subject,
        Last_modified_Time,
        Last_modified_by,
        Creation_date,
        Src_application,
        Have_grid
    }

    public struct DisplaySignalBaseData
    {
        public int Display_No;
        /// <summary>
        /// View numeric number starting from 0
        /// </summary>
        public int X_No;
        public int Y_No;
        public string X_Unit;
        public string Y_Unit;
        public Color Color;
        /// <summary>
        /// Line Style
        /// </summary>
        public LineStyleGallerex Style;
        public LineWidth Width;
    }
}
