/*
 * Maps a named enumeration from XML for XmlSerializer. RootEnum holds a Name and a flat, repeated
 * list of Start entries, and each entry carries one numeric value, its define text and its help,
 * group, view, edit and grade strings. Both types are anonymous schema types, so XML reaches them
 * only through the element that contains them.
 */
namespace DraleLix.Drive.EASComponents.Personality
{
	using System.Xml.Serialization;

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootEnum {
    
		private string nameField;
    
		private RootEnumStart[] startField;

		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}

		/// <summary>
		/// Because this is XmlElement and not XmlArray, each entry is a sibling Start element
		/// directly under this one, with no wrapper; document order is kept and duplicates are not
		/// merged.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Start")]
		public RootEnumStart[] Start {
			get {
				return this.startField;
			}
			set {
				this.startField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootEnumStart {
    
		private byte valueField;
    
		private string defineField;
    
		private string helpField;
    
		private string groupField;
    
		private string viewField;
    
		private string editField;
    
		private string gradeField;

		/// <summary>
		/// A byte, so text outside 0–255 makes deserialization fail, and an absent Value element
		/// leaves 0.
		/// </summary>
		public byte Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}

		public string Define {
			get {
				return this.defineField;
			}
			set {
				this.defineField = value;
			}
		}

		public string Help {
			get {
				return this.helpField;
			}
			set {
				this.helpField = value;
			}
		}

		public string Group {
			get {
				return this.groupField;
			}
			set {
				this.groupField = value;
			}
		}

		public string View {
			get {
				return this.viewField;
			}
			set {
				this.viewField = value;
			}
		}

		public string Edit {
			get {
				return this.editField;
			}
			set {
				this.editField = value;
			}
		}

		public string Grade {
			get {
				return this.gradeField;
			}
			set {
				this.gradeField = value;
			}
		}
	}
}
