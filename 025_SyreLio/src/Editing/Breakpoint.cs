/*
 * Describes a breakpoint by file name, line number, enabled flag and border color, and supports
 * match tests and copying. Neither CompareTo gives an ordering. Both return 0 on a match and 1
 * otherwise. The object overload also requires the same enabled state, while the (file, line)
 * overload ignores it. The line number can be set only through the constructors and through
 * Clone's access to the private field. The marker color is a single static value shared by all
 * instances.
 */
using System;
using System.Drawing;

namespace SyreLio.Editing
{
    public class Breakpoint : IComparable, ICloneable
    {
        /// <summary>
        /// Used only by Clone. Until Clone fills them in, the file name stays null, the line stays
        /// 0 and the breakpoint is disabled.
        /// </summary>
        private Breakpoint()
        {
            border = Color.Black;
        }

        public Breakpoint(string file,int fline)
        {
            border = Color.Black;
            fileName = file;
            line = fline;
            // The two-argument constructor always creates an enabled breakpoint.
            Enabled = true;

        }

        public Breakpoint(string file, int fline, bool enable)
        {
            border = Color.Black;
            fileName = file;
            line = fline;
            Enabled = enable;
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // The cast throws when obj is not a Breakpoint.
            Breakpoint o = (Breakpoint)obj;
            if (o.Line == this.Line && o.fileName == this.fileName && o.Enabled == this.Enabled)
                return 0;
            else
                return 1;

        }

        public int CompareTo(string file, int line)
        {
            // Matches a disabled breakpoint as well, since the enabled state is not compared.
            if (line == this.Line && file == this.fileName)
                return 0;
            else
                return 1;

        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The copy keeps the border, file, line and enabled state.
            Breakpoint bp = new Breakpoint()
                                {
                                    BorderColor = this.BorderColor, 
                                    fileName = this.fileName, 
                                    line = this.Line,
                                    Enabled = this.Enabled
                               };
            return bp;
        }

        #endregion



        //Une couleur pour le marker
        public static Color BreakpointColor
        {
            get { return Breakpoint._breakpointColor; }
        }
        /// <summary>
        /// Has no setter, so every breakpoint reports the same color.
        /// </summary>
        private static Color _breakpointColor = Color.Brown;

        private Color border;
                
        public Color BorderColor
        {
            get { return border; }
            set { border = value; }
        }

        private int line;

        public int Line
        {
            // Read-only from outside, so moving a breakpoint means creating a new one.
            get { return line; }
        }

        private bool enabled;

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        private string filename;

        public string fileName
        {
            get { return filename; }
            set { filename = value; }
        }
        
    }
}
