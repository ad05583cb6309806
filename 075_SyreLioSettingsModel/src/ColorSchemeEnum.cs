/*
 * Colour schemes, written to XML as "1", "2" and "3" instead of their names.
 */
using System.Xml.Serialization;

namespace SyreLio.Settings.Model
{
	[System.Serializable]
	public enum ColorSchemeEnum
	{
		[XmlEnum("1")]
		Black,
		[XmlEnum("2")]
		Blue,
		[XmlEnum("3")]
		Silver
	}
}
