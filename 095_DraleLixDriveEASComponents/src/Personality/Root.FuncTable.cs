/*
 * Maps the XML function-table entries for XmlSerializer. Three classes describe entries with
 * flags, setter and getter names, a sub-index count and a description, and they differ mainly in
 * the numeric type of SubIndexes. The third adds a command, an enum reference and the help, group,
 * view and edit display strings. The fourth is a plain command and value pair. None of them holds
 * logic; which class an entry becomes depends on the property that contains it.
 */
namespace DraleLix.Drive.EASComponents.Personality
{
	using System.Xml.Serialization;

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootFuncTableStart {
    
		private string flagsField;
    
		private string setFuncField;
    
		private string getFuncField;
    
		/// <summary>
		/// Signed byte: this variant accepts -128 to 127, so a count written as 200 fails to
		/// deserialize here but fits RootFuncTableStart1.
		/// </summary>
		private sbyte subIndexesField;
    
		private string descriptionField;

		/// <summary>
		/// Flags, SetFunc and GetFunc stay strings, so any bit parsing or function lookup happens
		/// in whatever code reads these objects.
		/// </summary>
		public string Flags {
			get {
				return this.flagsField;
			}
			set {
				this.flagsField = value;
			}
		}

		public string SetFunc {
			get {
				return this.setFuncField;
			}
			set {
				this.setFuncField = value;
			}
		}

		public string GetFunc {
			get {
				return this.getFuncField;
			}
			set {
				this.getFuncField = value;
			}
		}

		public sbyte SubIndexes {
			get {
				return this.subIndexesField;
			}
			set {
				this.subIndexesField = value;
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
	public class RootFuncTableStart1 {
    
		private string flagsField;
    
		private string setFuncField;
    
		private string getFuncField;
    
		/// <summary>
		/// Unsigned byte, 0 to 255; a missing element leaves 0.
		/// </summary>
		private byte subIndexesField;
    
		private string descriptionField;

		public string Flags {
			get {
				return this.flagsField;
			}
			set {
				this.flagsField = value;
			}
		}

		public string SetFunc {
			get {
				return this.setFuncField;
			}
			set {
				this.setFuncField = value;
			}
		}

		public string GetFunc {
			get {
				return this.getFuncField;
			}
			set {
				this.getFuncField = value;
			}
		}

		public byte SubIndexes {
			get {
				return this.subIndexesField;
			}
			set {
				this.subIndexesField = value;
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
	public class RootFuncTableStart2 {
    
		private string commandField;
    
		private string flagsField;
    
		private string setFuncField;
    
		private string getFuncField;
    
		/// <summary>
		/// ushort, 0 to 65535, the widest SubIndexes of the three entry shapes; an element written
		/// as 300 fits here but not in the byte variants.
		/// </summary>
		private ushort subIndexesField;
    
		private string enumField;
    
		private string helpField;
    
		private string groupField;
    
		private string viewField;
    
		private string editField;

		public string Command {
			get {
				return this.commandField;
			}
			set {
				this.commandField = value;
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

		public string SetFunc {
			get {
				return this.setFuncField;
			}
			set {
				this.setFuncField = value;
			}
		}

		public string GetFunc {
			get {
				return this.getFuncField;
			}
			set {
				this.getFuncField = value;
			}
		}

		public ushort SubIndexes {
			get {
				return this.subIndexesField;
			}
			set {
				this.subIndexesField = value;
			}
		}

		/// <summary>
		/// Enum stays a string, so nothing here resolves it to a RootEnum.
		/// </summary>
		public string Enum {
			get {
				return this.enumField;
			}
			set {
				this.enumField = value;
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
	}

	/// <summary>
	/// Only a command name and its value, both raw text with no conversion.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootFuncTableStart3 {
    
		private string commandField;
    
		private string valueField;

		public string Command {
			get {
				return this.commandField;
			}
			set {
				this.commandField = value;
			}
		}

		public string Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
	}
}
