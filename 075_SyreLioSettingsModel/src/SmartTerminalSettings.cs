/*
 * Keeps two smart-terminal flags, serialized as XML attributes, and raises each flag's change
 * event only when its value really changes; turning ShowCommand off also clears ShowAxis.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model
{
	[Serializable]
	public class SmartTerminalSettings : CategoryItem, ICloneable
	{
		public SmartTerminalSettings() : base("SmartTerminal")
		{
		}

		private bool _showAxis;

		[XmlAttribute]
		public bool ShowAxis
		{
			get { return _showAxis; }
			set
			{
				if (value != _showAxis)
				{
					_showAxis = value;
				    ShowAxis_Changed?.Invoke(this, new EventArgs());
				}
			}
		}

		public event EventHandler ShowAxis_Changed;


		private bool _showCommand = true;

		[XmlAttribute]
		public bool ShowCommand
		{
			get { return _showCommand; }
			set
			{
				if (value != _showCommand)
				{
					_showCommand = value;
				    ShowCommand_Changed?.Invoke(this, new EventArgs());

				    // The field is written directly, so ShowAxis_Changed is not raised for this
				    // change.
				    if (!_showCommand)
					{
						_showAxis = false;
					}
				}
			}
		}
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone shares the event subscribers.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		public event EventHandler ShowCommand_Changed;
	}
}
