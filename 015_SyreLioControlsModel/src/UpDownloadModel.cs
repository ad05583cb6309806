/*
 * Base model for up/download tools that reports progress and status to listeners. Progress changes
 * go out through the UpdateProgressParam event and property-change notifications. Each Status
 * assignment raises the one parameterless event that matches the new status. SetParam bundles a
 * description, a progress value and an end flag into a single report.
 */
using SyreLio.Tools.Model;

namespace SyreLio.Controls.Model
{
	public delegate void SetProgress(string description, int progress, bool end);

	public delegate void SetStatus();

	public class UpDownloadModel : ToolModel
	{
		private int _progress;
		private string _description;
		private UpDownloadStaus _status;

		public event SetProgress UpdateProgressParam;

		public event SetStatus StatusStart;

		public event SetStatus StatusProgress;

		public event SetStatus StatusSuccess;

		public event SetStatus StatusFailure;

		public event SetStatus StatusExit;

		public event SetStatus StatusCanceled;

		public int Progress
		{
			get
			{
				return _progress;
			}
			set
			{
				_progress = value;
				// Fires on every assignment, even when the value is unchanged, and passes the
				// current Description and End.
				if (UpdateProgressParam != null)
				{
					UpdateProgressParam(Description, _progress, End);
				}

				OnPropertyChanged("Progress");
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				if (_description != value)
				{
					_description = value;
					OnPropertyChanged("Description");
				}
			}
		}

		public bool End { get; set; }

		public void SetParam(string desc, int progress, bool end)
		{
			// Description and End are set before Progress because the Progress setter raises the
			// report. In the reverse order, listeners would get the old text and the old flag.
			Description = desc;
			End = end;
			Progress = progress;
		}

		/// <summary>
		/// Reports a stage and its progress without touching End.
		/// </summary>
		public void SetParam(string desc, int progress)
		{
			SetParam(desc, progress, End);
		}

		public UpDownloadStaus Status
		{
			get
			{
				return _status;
			}
			set
			{
				// The new status is not compared with the previous one, so setting Status to Start
				// twice raises StatusStart twice.
				_status = value;
				switch (_status)
				{
					case UpDownloadStaus.Start:
						if (StatusStart != null)
						{
							this.StatusStart();
						}

						break;
					case UpDownloadStaus.Progress:
						if (StatusProgress != null)
						{
							this.StatusProgress();
						}

						break;
					case UpDownloadStaus.Success:
						if (StatusSuccess != null)
						{
							this.StatusSuccess();
						}

						break;
					case UpDownloadStaus.Failure:
						if (this.StatusFailure != null)
						{
							this.StatusFailure();
						}

						break;
					case UpDownloadStaus.Exit:
						if (this.StatusExit != null)
						{
							this.StatusExit();
						}

						break;
					case UpDownloadStaus.Canceled:
						if (this.StatusCanceled != null)
						{
							this.StatusCanceled();
						}

						break;
				}
			}
		}

		public Target.Model.TargetModel Target { get; set; }

		public string Path { get; set; }
	}
}
