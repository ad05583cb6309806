/*
 * Maps the error catalogue of the XML for XmlSerializer into typed arrays. RootErrors groups four
 * lists: error codes, abort codes and exception codes are each a wrapper element of repeated Start
 * items, and extended errors are a wrapper of EE items that each hold their own repeated Start
 * items. The three Start classes share one XML element name, so the property that holds an item
 * decides which class it becomes. The types only carry data and neither check nor link codes
 * across lists.
 */
namespace DraleLix.Drive.EASComponents.Personality
{
	using System.Xml.Serialization;

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootErrors {
    
		private RootErrorsStart[] errorCodesField;
    
		private RootErrorsStart1[] abortCodesField;
    
		private RootErrorsStart2[] exceptionCodesField;
    
		private RootErrorsEE[] extendedErrorsField;

		/// <summary>
		/// The XmlArrayItem wrapper means the XML reads ErrorCodes containing Start elements.
		/// IsNullable=false makes the serializer skip null entries instead of writing them as nil.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItemAttribute("Start", IsNullable=false)]
		public RootErrorsStart[] ErrorCodes {
			get {
				return this.errorCodesField;
			}
			set {
				this.errorCodesField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("Start", IsNullable=false)]
		public RootErrorsStart1[] AbortCodes {
			get {
				return this.abortCodesField;
			}
			set {
				this.abortCodesField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("Start", IsNullable=false)]
		public RootErrorsStart2[] ExceptionCodes {
			get {
				return this.exceptionCodesField;
			}
			set {
				this.exceptionCodesField = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("EE", IsNullable=false)]
		public RootErrorsEE[] ExtendedErrors {
			get {
				return this.extendedErrorsField;
			}
			set {
				this.extendedErrorsField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootErrorsStart {
    
		private byte valueField;
    
		private string defineField;
    
		private string descriptionField;
    
		private string resolutionField;
    
		private string errorRefCmdField;

		/// <summary>
		/// A byte here, so error codes must parse as 0–255, unlike abort and exception codes, whose
		/// Value is kept as raw text.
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

		public string Description {
			get {
				return this.descriptionField;
			}
			set {
				this.descriptionField = value;
			}
		}

		public string Resolution {
			get {
				return this.resolutionField;
			}
			set {
				this.resolutionField = value;
			}
		}

		public string ErrorRefCmd {
			get {
				return this.errorRefCmdField;
			}
			set {
				this.errorRefCmdField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootErrorsStart1 {
    
		private string valueField;
    
		private string defineField;
    
		private string descriptionField;
    
		private string resolutionField;
    
		private string errorRefCmdField;

		/// <summary>
		/// Kept as a string, so the text is stored exactly as written and any numeric reading is
		/// left to the code that uses it.
		/// </summary>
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

		public string Resolution {
			get {
				return this.resolutionField;
			}
			set {
				this.resolutionField = value;
			}
		}

		public string ErrorRefCmd {
			get {
				return this.errorRefCmdField;
			}
			set {
				this.errorRefCmdField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootErrorsStart2 {
    
		private string valueField;
    
		private string defineField;
    
		/// <summary>
		/// Title is the one field that exception codes have and the other two code lists lack.
		/// </summary>
		private string titleField;
    
		private string descriptionField;
    
		private string resolutionField;
    
		private string errorRefCmdField;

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

		public string Title {
			get {
				return this.titleField;
			}
			set {
				this.titleField = value;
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

		public string Resolution {
			get {
				return this.resolutionField;
			}
			set {
				this.resolutionField = value;
			}
		}

		public string ErrorRefCmd {
			get {
				return this.errorRefCmdField;
			}
			set {
				this.errorRefCmdField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootErrorsEE {
    
		private byte indexField;
    
		private RootErrorsEEStart[] startField;

		/// <summary>
		/// Index is a byte: text outside 0–255 fails to deserialize, and nothing here keeps it
		/// unique across EE entries.
		/// </summary>
		public byte Index {
			get {
				return this.indexField;
			}
			set {
				this.indexField = value;
			}
		}

		/// <summary>
		/// Repeated Start elements directly under each EE element, with no wrapper.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Start")]
		public RootErrorsEEStart[] Start {
			get {
				return this.startField;
			}
			set {
				this.startField = value;
			}
		}
	}

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class RootErrorsEEStart {
    
		private string[] itemsField;
    
		private ItemsChoiceType[] itemsElementNameField;

		/// <summary>
		/// An XML choice: each child may be any of the five listed element names, in any order and
		/// any count. Items[i] holds the text and ItemsElementName[i] records which name it came
		/// from, so the two arrays are parallel and must have equal length when serialized.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Description", typeof(string))]
		[System.Xml.Serialization.XmlElementAttribute("Define", typeof(string))]
		[System.Xml.Serialization.XmlElementAttribute("ErrorRefCmd", typeof(string))]
		[System.Xml.Serialization.XmlElementAttribute("Resolution", typeof(string))]
		[System.Xml.Serialization.XmlElementAttribute("Value", typeof(string))]
		[System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
		public string[] Items {
			get {
				return this.itemsField;
			}
			set {
				this.itemsField = value;
			}
		}

		/// <summary>
		/// XmlIgnore keeps this out of the XML itself; the serializer fills and reads it only as
		/// the companion of Items.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public ItemsChoiceType[] ItemsElementName {
			get {
				return this.itemsElementNameField;
			}
			set {
				this.itemsElementNameField = value;
			}
		}
	}
}
