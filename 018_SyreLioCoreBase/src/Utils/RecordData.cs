/*
 * Plain data for one recorded signal: display slot, drive and signal parameters, name, colour,
 * result samples and visibility, with helpers that read the colour as a name or as an ARGB int.
 */
using System.Drawing;

namespace SyreLio.Core.Base.Utils
{
    public class RecordData
    {       
        public int DisplayNumber { get; set; }
        public SignalParametr SignalParametr { get; set; }        
        public string SignalName { get; set; }
        public Color SignalColor { get; set; }
        public double[] Rezult { get; set; }
        public bool Visible { get; set; }

        /// <summary>
        /// New records start visible with a fresh SignalParametr.
        /// </summary>
        public RecordData()
        {
           SignalParametr = new SignalParametr();
           Visible = true;
        }

        public string NameColor()
        {
            // Color.Name gives a known colour's name and otherwise its ARGB value in hex.
            return SignalColor.Name;
        }

        public int RgbColor()
        {
            return SignalColor.ToArgb();            
        }
    }

    public class SignalParametr
    {
        public SignalParametr()
        {
            SignalLineWidth = 2; 
            SignalLineStyle = 1;
            DriveName = string.Empty;
            DriveID = 0;
            SignalType = 1;
        }

        public string DriveName { get; set; }
        public int DriveID { get; set; }
        public int SignalType { get; set; }
        public int SignalNumber { get; set; }
        public int SignalLineStyle { get; set; }
        public int SignalLineWidth { get; set; }
    }
}
