/*
 * Contract for objects that build their own XmlElement inside a given XmlDocument.
 */
namespace SyreLio.Tools.Model.FunctionBlock
{
    public interface IXmlEnable
    {
        System.Xml.XmlElement GetXmlNode(System.Xml.XmlDocument doc);
    }
}
