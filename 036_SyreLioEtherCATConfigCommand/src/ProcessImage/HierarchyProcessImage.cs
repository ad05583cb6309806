/*
 * Represents one node in a bindable tree of process-image entries, holding an entry's index,
 * subindex, type, bit size and offsets as plain properties, with child nodes kept in Children.
 * Value, NewValue, GmasImageNew and Alias raise PropertyChanged on every set so bound views
 * refresh. Alias filters its input before storing it, and reads Header while doing so.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using Common.Logging;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.ProcessImage
{
	public class HierarchyProcessImage : INotifyPropertyChanged
	{
		private bool _gGmasImageNew;
		private string svalue;
		private string @alias;
		public string Header { get; set; }
		public long Index { get; set; }
		public int SubIndex { get; set; }
		public string Type { get; set; }
		public string BitSize { get; set; }
		public string PiOffset { get; set; }
		public string InOutput { get; set; }
		public string VarOffset { get; set; }
		public bool GmasImageNew
		{
			get { return _gGmasImageNew; }
			set
			{
				_gGmasImageNew = value;
				OnPropertyChanged("GmasImageNew");
			}
		}

		public string Value
		{
			get { return svalue; }
			set
			{
				svalue = value;
				OnPropertyChanged("Value");
			}
		}

		public string Alias
		{
			get { return @alias; }
			set
			{
				// Alignment entries never carry an alias: whatever is assigned is discarded and
				// the alias is cleared.
				if (Header.Contains("_Alignment"))
				{
					@alias = string.Empty;
				}
				else
				{
					//max num of chars (no &     = 34)
					var newAlias = value;
					// A 40-character value keeps only its first 34 characters.
					if (newAlias.Length > 34)
					{
						newAlias = newAlias.Substring(0, 34);
					}
		
					// An empty value, or one containing '&' or a character invalid in file names,
					// leaves the previous alias unchanged, yet PropertyChanged still fires below.
					if (!newAlias.Equals(string.Empty))
					{

						var invalidChars = Path.GetInvalidFileNameChars();
						var index = newAlias.IndexOf('&');
						var index2 = newAlias.IndexOfAny(invalidChars);
						if (index2 == -1 && index == -1)
						{
							@alias = newAlias;
						}
					}
				}
				OnPropertyChanged("Alias");
			}
		}

		public IList Children { get; set; }

		public EtherCATConfigToolModel EtherCATToolModel { get; set; }

		private string _newValue;
		public string NewValue
		{
			get { return _newValue; }
			set
			{
				_newValue = value;
				OnPropertyChanged("NewValue");
			}
		}

		public HierarchyProcessImage()
		{
			Header = string.Empty;
			Index = 0x00000000;
			SubIndex = 0x00;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Exceptions thrown by handlers are logged and swallowed, so a failing subscriber does not
		/// abort the setter that raised the event.
		/// </summary>
		private void OnPropertyChanged(string name)
		{
			try
			{
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs(name));
				}
			}
			catch (Exception exception)
			{
				Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), exception);
			}
		}
		private static readonly ILog Log = LogManager.GetLogger(typeof(HierarchyProcessImage));
	}
}
