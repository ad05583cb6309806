/*
 * String constants for the output compare page: the fld_ entries and several others are spaced
 * display labels, and the rest are written as identifiers.
 */
using System;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    public static class OutputCompareStrings
    {
        public const string Mode = "Mode";
        public const string fld_SensorSelection = "Sensor selection";
        public const string fld_OutputSelection = "Digital output selection";
        public const string fld_OutputLogic = "Digital output logic";
        public const string fld_StartAbsolutePosition = "Start Absolute Position";
        public const string fld_DeltaPosition = "Delta Position";
        public const string fld_PulseDuration = "Pulse Duration";
        public const string fld_NumberOfDesiredPulses = "Number of Desired Pulses";
        public const string fld_SelectTable = "Select Table";
        public const string fld_StartIndex = "Start Index";
        public const string fld_EndIndex = "End Index";
        public const string fld_ConvertTable = "Convert Table";
        public const string Direction = "Direction";
        /// <summary>
        /// Index, Pos1 and Pos2 match TableEntry property names, and Pos1 and Pos2 are exactly the
        /// names RaisUpdatePos passes to TableEntryChanged.
        /// </summary>
        public const string Index = "Index";
        public const string Pos = "Pos";
        public const string Pos1 = "Pos1";
        public const string Pos2 = "Pos2";
        public const string PosOn = "Pos On";
        public const string PosOff = "Pos Off";
        /// <summary>
        /// These have no spaces; OutputSelection matches the channel property that
        /// OutputSelectionValidationAttribute compares.
        /// </summary>
        public const string TableItems = "TableItems";
        public const string IsTableMode = "IsTableMode";
        public const string ModeStatus = "ModeStatus";
        public const string OutputSelection = "OutputSelection";
    }
}
