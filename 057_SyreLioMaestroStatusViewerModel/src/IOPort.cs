/*
 * Tracks three error counters for one port and raises PropertyChanged only when a counter's value
 * actually changes. Reset zeroes them through the setters, so only counters that were nonzero
 * notify listeners.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SyreLio.MaestroStatusViewer.Model
{
	public class IOPort : INotifyPropertyChanged
	{
		private uint _rxErrors;

		private uint _lostLinks;

		private uint _invalidFrames;

		public uint RxErrors
		{
			get
			{
				return _rxErrors;
			}
			set
			{
				// Equal values return silently, so setting an unchanged count again fires no
				// event.
				if (_rxErrors != value)
				{
					_rxErrors = value;
					OnPropertyChanged("RxErrors");
				}
			}
		}

		public uint LostLinks
		{
			get
			{
				return _lostLinks;
			}
			set
			{
				if (_lostLinks != value)
				{
					_lostLinks = value;
					OnPropertyChanged("LostLinks");
				}
			}
		}

		public uint InvalidFrames
		{
			get
			{
				return _invalidFrames;
			}
			set
			{
				if (_invalidFrames != value)
				{
					_invalidFrames = value;
					OnPropertyChanged("InvalidFrames");
				}
			}
		}

		public void Reset()
		{
			RxErrors = 0u;
			LostLinks = 0u;
			InvalidFrames = 0u;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The local copy keeps a handler that is unsubscribed between the null check and the
			// call from causing a null dereference.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
