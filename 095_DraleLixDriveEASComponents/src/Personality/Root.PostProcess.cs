/*
 * Maps the post-processing section of the XML for XmlSerializer. RootPostProcess holds two wrapper
 * lists of Command elements, pre-axis and axis, plus a post-axis element typed as object, so its
 * content is not bound to a class. Both command classes have the same shape: a string, an index
 * range held as two bytes, and a default, minimum, maximum and description kept as text.
 * Processing these commands is done elsewhere.
 */
namespace DraleLix.Drive.EASComponents.Personality
{
	using System.Xml.Serialization;

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootPostProcess {
    
		private RootPostProcessCommand[] preAxisField;
    
		private RootPostProcessCommand1[] axisField;
    
		private object postAxisField;

		/// <summary>
		/// Wrapper element PreAxis holding repeated Command children; null entries are not written
		/// back.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItemAttribute("Command", IsNullable=false)]
		public RootPostProcessCommand[] PreAxis {
			get {
				return this.preAxisField;
			}
			set {
				this.preAxisField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("Command", IsNullable=false)]
		public RootPostProcessCommand1[] Axis {
			get {
				return this.axisField;
			}
			set {
				this.axisField = value;
			}
		}

		/// <summary>
		/// Typed as object, so the serializer keeps whatever it finds here without mapping it onto
		/// a typed class, and callers must inspect its runtime type.
		/// </summary>
		public object PostAxis {
			get {
				return this.postAxisField;
			}
			set {
				this.postAxisField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootPostProcessCommand {
    
		private string stringField;
    
		private byte indexStartField;
    
		private byte indexEndField;
    
		private string defaultField;
    
		private string minField;
    
		private string maxField;
    
		private string descriptionField;

		public string String {
			get {
				return this.stringField;
			}
			set {
				this.stringField = value;
			}
		}

		/// <summary>
		/// IndexStart and IndexEnd are separate bytes, each 0–255; nothing here requires IndexStart
		/// to be at most IndexEnd.
		/// </summary>
		public byte IndexStart {
			get {
				return this.indexStartField;
			}
			set {
				this.indexStartField = value;
			}
		}

		public byte IndexEnd {
			get {
				return this.indexEndField;
			}
			set {
				this.indexEndField = value;
			}
		}

		/// <summary>
		/// Default, Min and Max are strings, so comparing them as numbers needs an explicit
		/// conversion by the caller.
		/// </summary>
		public string Default {
			get {
				return this.defaultField;
			}
			set {
				this.defaultField = value;
			}
		}

		public string Min {
			get {
				return this.minField;
			}
			set {
				this.minField = value;
			}
		}

		public string Max {
			get {
				return this.maxField;
			}
			set {
				this.maxField = value;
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
	public class RootPostProcessCommand1 {
    
		private string stringField;
    
		private byte indexStartField;
    
		private byte indexEndField;
    
		private string defaultField;
    
		private string minField;
    
		private string maxField;
    
		private string descriptionField;

		public string String {
			get {
				return this.stringField;
			}
			set {
				this.stringField = value;
			}
		}

		public byte IndexStart {
			get {
				return this.indexStartField;
			}
			set {
				this.indexStartField = value;
			}
		}

		public byte IndexEnd {
			get {
				return this.indexEndField;
			}
			set {
				this.indexEndField = value;
			}
		}

		public string Default {
			get {
				return this.defaultField;
			}
			set {
				this.defaultField = value;
			}
		}

		public string Min {
			get {
				return this.minField;
			}
			set {
				this.minField = value;
			}
		}

		public string Max {
			get {
				return this.maxField;
			}
			set {
				this.maxField = value;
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
}
