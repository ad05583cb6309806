/*
 * Log levels from Trace = 1 to Fatal = 6; XML carries each as its number in text, e.g. Warn as
 * "4".
 */
using System.Xml.Serialization;

namespace SyreLio.Settings.Model
{
	[System.Serializable]
	public enum LogLevelEnum
	{
		[XmlEnum("1")]
		Trace = 1,
		[XmlEnum("2")]
		Debug = 2,
		[XmlEnum("3")]
		Info = 3,
		[XmlEnum("4")]
		Warn = 4,
		[XmlEnum("5")]
		Error = 5,
		[XmlEnum("6")]
		Fatal = 6
	}
}
