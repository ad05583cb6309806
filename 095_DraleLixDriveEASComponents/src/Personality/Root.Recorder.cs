/*
 * Maps the recorder section of the XML for XmlSerializer. RootRecorder holds three value, define
 * and description lookup lists (data types, display types and flags), a scaling-factor table and
 * the list of recordable signals. Each signal points into the factor table by a byte index, and a
 * caller resolves that index against Factors.Start. The classes only carry the parsed data and do
 * not check counts or indexes.
 */
namespace DraleLix.Drive.EASComponents.Personality
{
	using System.Xml.Serialization;

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootRecorder {
    
		private RootRecorderStart[] dataTypeField;
    
		private RootRecorderStart1[] displayTypeField;
    
		private RootRecorderStart2[] flagsField;
    
		private RootRecorderFactors factorsField;
    
		private RootRecorderStart3[] recorderSignalsField;

		/// <summary>
		/// Wrapper DataType with repeated Start items; the three lookup lists share the element
		/// name Start but bind to separate classes through their wrapper property.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItemAttribute("Start", IsNullable=false)]
		public RootRecorderStart[] DataType {
			get {
				return this.dataTypeField;
			}
			set {
				this.dataTypeField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("Start", IsNullable=false)]
		public RootRecorderStart1[] DisplayType {
			get {
				return this.displayTypeField;
			}
			set {
				this.displayTypeField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("Start", IsNullable=false)]
		public RootRecorderStart2[] Flags {
			get {
				return this.flagsField;
			}
			set {
				this.flagsField = value;
			}
		}

		/// <summary>
		/// A single nested element rather than a list; when it is absent the property stays null.
		/// </summary>
		public RootRecorderFactors Factors {
			get {
				return this.factorsField;
			}
			set {
				this.factorsField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("Start", IsNullable=false)]
		public RootRecorderStart3[] RecorderSignals {
			get {
				return this.recorderSignalsField;
			}
			set {
				this.recorderSignalsField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootRecorderStart {
    
		private string valueField;
    
		private string defineField;
    
		private string descriptionField;

		public string Value {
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

		public string Description {
			get {
				return this.descriptionField;
			}
			set {
				this.descriptionField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootRecorderStart1 {
    
		private string valueField;
    
		private string defineField;
    
		private string descriptionField;

		public string Value {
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

		public string Description {
			get {
				return this.descriptionField;
			}
			set {
				this.descriptionField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootRecorderStart2 {
    
		private string valueField;
    
		private string defineField;
    
		private string descriptionField;

		public string Value {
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

		public string Description {
			get {
				return this.descriptionField;
			}
			set {
				this.descriptionField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootRecorderFactors {
    
		private byte numFactorsField;
    
		private RootRecorderFactorsStart[] startField;

		/// <summary>
		/// A count stored beside the Start list; deserialization does not compare it with
		/// Start.Length, so a caller wanting consistency must check both.
		/// </summary>
		public byte NumFactors {
			get {
				return this.numFactorsField;
			}
			set {
				this.numFactorsField = value;
			}
		}

		/// <summary>
		/// Repeated Start elements directly under Factors, with no wrapper.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Start")]
		public RootRecorderFactorsStart[] Start {
			get {
				return this.startField;
			}
			set {
				this.startField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootRecorderFactorsStart {
    
		private decimal valueField;
    
		private string descriptionField;

		/// <summary>
		/// A decimal, parsed by the serializer in invariant form, so the XML must use a dot
		/// separator: "0.001" reads as 0.001, while "0,001" fails.
		/// </summary>
		public decimal Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}

		public string Description {
			get {
				return this.descriptionField;
			}
			set {
				this.descriptionField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootRecorderStart3 {
    
		private ushort indexField;
    
		private string nameField;
    
		private string levelField;
    
		private string groupField;
    
		private string flagsField;
    
		private byte factorIndexField;
    
		private string variableField;

		/// <summary>
		/// A ushort, 0 to 65535, and not required to be unique or sorted.
		/// </summary>
		public ushort Index {
			get {
				return this.indexField;
			}
			set {
				this.indexField = value;
			}
		}

		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}

		public string Level {
			get {
				return this.levelField;
			}
			set {
				this.levelField = value;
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

		public string Flags {
			get {
				return this.flagsField;
			}
			set {
				this.flagsField = value;
			}
		}

		/// <summary>
		/// A byte index into Factors.Start: a value of 2 means the third factor entry. No range
		/// check is made here, so a caller must guard against an index past the end.
		/// </summary>
		public byte FactorIndex {
			get {
				return this.factorIndexField;
			}
			set {
				this.factorIndexField = value;
			}
		}

		/// <summary>
		/// Variable is kept as raw text, with no lookup.
		/// </summary>
		public string Variable {
			get {
				return this.variableField;
			}
			set {
				this.variableField = value;
			}
		}
	}
}
