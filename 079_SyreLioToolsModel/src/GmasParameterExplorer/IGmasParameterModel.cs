/*
 * Parameter scopes (Global, Axis, Group), plus contracts for producing an XmlNode and for a chain
 * of parent containers.
 */
using System.Xml;

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    public enum GmasParameterType
    {
        Global,
        Axis,
        Group
    }

    public interface IXmlEnable
    {
        XmlNode GetXmlNode(XmlDocument doc);
    }

    public interface IParentContainer
    {
        IParentContainer Parent { get; set; }
    }

   
}
