using System;
using System.IO;
using SyreLio.Core.UI;
using SyreLio.Core.Programs;
using System.Xml.Serialization;
using SyreLio.Core.Base.Interfaces;

namespace SyreLio.DriveProgramming.Model
{
	/// <summary>
	/// Persisted as XML attributes. The parameterless constructor is used by XmlSerializer and
	/// defaults to line 0, an empty path and the Hit status.
	/// </summary>
	[Serializable]
	public class Breakpoint
	{
	    private int _line;
	    private string _file;
	    private BreakpointStatus _status;

	    [XmlAttribute]
		public int Line
		{
			get
			{
			    return _line;
			}

			set
			{
			    _line = value;
			}
		}

	    [XmlAttribute]
		public string Path
		{
			get
			{
			    return _file;
			}

			set
			{
			    _file = value;
			}
		}

	    [XmlAttribute]
		public BreakpointStatus Status
		{
			get
			{
			    return _status;
			}

			set
			{
			    _status = value;
			}
		}

		public Breakpoint()
		{
			_line = 0;
			_file = string.Empty;
			_status = BreakpointStatus.Hit;
		}

		/// <summary>
		/// A breakpoint just set by the user; it stays pending until the debugger takes it.
		/// </summary>
		public Breakpoint(int line, string path) : this(line, path, BreakpointStatus.Pending)
		{
		}

		public Breakpoint(int line, string path, BreakpointStatus status)
		{
			_line = line;
			_file = path;
			_status = status;
		}

		/// <summary>
		/// Checks if the breakpoint is valid
		/// #note we don;t check if the line already hit, because this function is used for
		/// 	reading the breakpoint file and the program that relates to this brp is still running
		/// </summary>
		/// <param name="brp">The breakpoint to check</param>
		/// <returns></returns>
		public static bool IsValid(Breakpoint brp)
		{
			if (brp.Line < 0) return false;

			if (!File.Exists(brp._file)) return false;

			return true;
		}

	}
}
