/*
 * Wraps a System.Diagnostics.Stopwatch created on the first Start, adding a description and ways
 * to report the elapsed time. Reads before any Start give zero, and the trace methods write the
 * description, the elapsed milliseconds and the word milliseconds to an ITraceProcessor or to the
 * Trace listeners.
 */
using System.Diagnostics;
using SyreLio.Core.Base.Errors;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Core.Base.Utils
{
	public class StopwatchWrapper
	{
		public Stopwatch Stopwatch { get; protected set; }
		
		public StopwatchWrapper()
		{
			Stopwatch = null;
		}


		public StopwatchWrapper(string description)
			: this()
		{
			Description = description;
		}


		public StopwatchWrapper(string description, bool startImmediately)
			: this(description)
		{
			if (startImmediately)
			{
				Start();
			}
		}


		public void Start()
		{
			if (Stopwatch == null)
			{
				Stopwatch = Stopwatch.StartNew();
			}
			else
			{
                // A later Start drops the previous elapsed time and counts from zero.
                Stopwatch.Reset();
                Stopwatch.Start();
			}
		}


		public void Stop()
		{
			if (!IsRunning)
			{
				return;
			}

			Stopwatch.Stop();
		}


		/// <summary>
		/// Returns elapsed milliseconds only when it was running; if already stopped it returns 0,
		/// not the stored time.
		/// </summary>
		public double StopEx()
		{
			if (!IsRunning)
			{
				return 0;
			}

			Stopwatch.Stop();

			return ElapsedMilliseconds;
		}


		public void StopAndTrace(ITraceProcessor traceProcessor)
		{
			Stop();
			Trace(traceProcessor);
		}

		public void StopAndTrace()
		{
			Stop();
			Trace();
		}

		public void Trace(ITraceProcessor traceProcessor)
		{
			// A null processor means nothing is written.
			if (traceProcessor == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(Description))
			{
				traceProcessor.WriteMessage(StringHelper.ToString(ElapsedMilliseconds) + " milliseconds");
			}
			else
			{
				traceProcessor.WriteMessage(Description + " " + StringHelper.ToString(ElapsedMilliseconds) + " milliseconds");
			}
		}

		public void Trace()
		{
			if (string.IsNullOrEmpty(Description))
			{
				// System.Diagnostics.Trace is written in full because the method's own name Trace
				// would otherwise be found first.
				System.Diagnostics.Trace.WriteLine(StringHelper.ToString(ElapsedMilliseconds) + " milliseconds");
			}
			else
			{
				System.Diagnostics.Trace.WriteLine(Description + " " + StringHelper.ToString(ElapsedMilliseconds) + " milliseconds");
			}
		}

		public bool IsRunning
		{
			get { return Stopwatch != null && Stopwatch.IsRunning; }
		}

		public System.TimeSpan Elapsed
		{
			get
			{
				if (Stopwatch != null)
				{
					return Stopwatch.Elapsed;
				}

				return System.TimeSpan.Zero;
			}
		}


		public double ElapsedMilliseconds
		{
			get { return Elapsed != System.TimeSpan.Zero ? Elapsed.TotalMilliseconds : 0; }
		}


		public double ElapsedSeconds
		{
			get { return Elapsed != System.TimeSpan.Zero ? Elapsed.TotalSeconds : 0; }
		}


		public double ElapsedMinutes
		{
			get { return Elapsed != System.TimeSpan.Zero ? Elapsed.TotalMinutes : 0; }
		}

		public string Description { get; set; }
	}
}
