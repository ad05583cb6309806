/*
 * Groups the register and array parameter values of one named resource and converts them to and
 * from a RESOURCES element. That element holds MMC_PARAMETERS, which in turn holds REG_PARAMETERS
 * and ARR_PARAMETERS. On writing, the ValueCorrectness flags of each value are checked against
 * SaveOptions to decide whether it is written. On reading, child nodes are sorted into the two
 * lists by whether they carry VAL or SIZE, and each is tagged with the resource name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    public class ResourceParametersSet : IXmlEnable
    {
        public ResourceParametersSet()
        {
            // Both lists start empty, so a fresh set serializes with empty parameter sections
            // instead of failing.
            ArrParameters = new List<GmasParameterValue>();
            RegParameters = new List<GmasParameterValue>();
        }

        public Options SaveOptions { get; set; }


        public string Name { get; set; }
        public string Type { get; set; }

        public bool IsMMC_PARAMETERSToLoad { get; set; }

        public IList<GmasParameterValue> RegParameters { get; set; }
        public IList<GmasParameterValue> ArrParameters { get; set; }

        public XmlNode GetXmlNode(System.Xml.XmlDocument doc)
        {
            XmlElement parent = doc.CreateElement("RESOURCES");

            XmlAttribute attr = doc.CreateAttribute("NAME");
            attr.Value = Name;
            parent.Attributes.Append(attr);

            attr = doc.CreateAttribute("TYPE");
            attr.Value = Type;
            parent.Attributes.Append(attr);

            XmlElement node = doc.CreateElement("MMC_PARAMETERS");
            // The attribute is written only when true, and FromXmlNode reads it back as true only
            // for the exact text "1".
            if (IsMMC_PARAMETERSToLoad)
            {
                XmlAttribute fileToLoadAttr = doc.CreateAttribute("IsToLoad");
                fileToLoadAttr.Value = "1";
                node.Attributes.Append(fileToLoadAttr);
            }

            XmlElement regParams = doc.CreateElement("REG_PARAMETERS");
            // A null RegParameters yields an empty REG_PARAMETERS element. ArrParameters has no
            // such check and must not be null.
            if (RegParameters != null)
            {
                foreach (GmasParameterValue reg in RegParameters)
                {
                    // A value that is exactly Correct is always written and does not touch
                    // SaveOptions. Any other value is written when one of its flags is enabled in
                    // SaveOptions: AbsentInData|WrongValue is written if either
                    // SaveDefectParameters or SaveAbsentParametersofData is set. A value of 0
                    // matches no case and is skipped.
                    if (reg.ValueCorrectness == GmasParameterValue.Correctness.Correct ||
                        ((GmasParameterValue.IsCorrectnesAlso(reg.ValueCorrectness, GmasParameterValue.Correctness.WrongValue) && SaveOptions.SaveDefectParameters)
                    || (GmasParameterValue.IsCorrectnesAlso(reg.ValueCorrectness, GmasParameterValue.Correctness.AbsentInData) && SaveOptions.SaveAbsentParametersofData)
                    || (GmasParameterValue.IsCorrectnesAlso(reg.ValueCorrectness, GmasParameterValue.Correctness.AbsentInPersonality) && SaveOptions.SaveAbsentParametersofPersonality)))
                    {
                        XmlNode regParam = reg.GetXmlNode(doc);

                        regParams.AppendChild(regParam);
                    }
                }
            }

            node.AppendChild(regParams);

            XmlElement arrParams = doc.CreateElement("ARR_PARAMETERS");
            foreach (GmasParameterValue arr in ArrParameters)
            {
                // Same rule as for register parameters.
                if (arr.ValueCorrectness == GmasParameterValue.Correctness.Correct
                    || ((GmasParameterValue.IsCorrectnesAlso(arr.ValueCorrectness, GmasParameterValue.Correctness.WrongValue) && SaveOptions.SaveDefectParameters)
                    || (GmasParameterValue.IsCorrectnesAlso(arr.ValueCorrectness, GmasParameterValue.Correctness.AbsentInData) && SaveOptions.SaveAbsentParametersofData)
                    || (GmasParameterValue.IsCorrectnesAlso(arr.ValueCorrectness, GmasParameterValue.Correctness.AbsentInPersonality) && SaveOptions.SaveAbsentParametersofPersonality)))
                {
                    XmlNode arrParam = arr.GetXmlNode(doc);
                    arrParams.AppendChild(arrParam);
                }
            }

            node.AppendChild(arrParams);

            parent.AppendChild(node);


            return parent;
        }

        public static ResourceParametersSet FromXmlNode(XmlNode node)
        {
            ResourceParametersSet resources = new ResourceParametersSet();

            // NAME, TYPE and an MMC_PARAMETERS child are required; if any is missing the read
            // throws a NullReferenceException.
            resources.Name = node.Attributes["NAME"].InnerText;
            resources.Type = node.Attributes["TYPE"].InnerText;

            XmlNode paramsNode = node.SelectSingleNode("MMC_PARAMETERS");
            resources.IsMMC_PARAMETERSToLoad = (paramsNode.Attributes["IsToLoad"] != null && paramsNode.Attributes["IsToLoad"].InnerText == "1") ? true : false;

            // A missing REG_PARAMETERS or ARR_PARAMETERS section gives an empty list.
            XmlNode regParamsNode = paramsNode.SelectSingleNode("REG_PARAMETERS");
            resources.RegParameters = ReadRegParametersList(regParamsNode, resources.Name);

            XmlNode arrParamsNode = paramsNode.SelectSingleNode("ARR_PARAMETERS");
            resources.ArrParameters = ReadArrParametersList(arrParamsNode, resources.Name);

            return resources;
        }

        static IList<GmasParameterValue> ReadRegParametersList(XmlNode nodeList, string resourceName)
        {
            IList<GmasParameterValue> regParams = new List<GmasParameterValue>();

            if (nodeList != null)
            {
                foreach (XmlNode node in nodeList.ChildNodes)
                {
                    // Text and comment children have no attributes, and elements without VAL are
                    // skipped.
                    if (node.Attributes != null && node.Attributes["VAL"] != null)
                    {
                        GmasParameterValue regParam = GmasRegParameterValue.FromXmlNode(node);
                        // Only Resource is filled here; Group and ValueCorrectness keep their
                        // defaults.
                        regParam.Resource = resourceName;
                        regParams.Add(regParam);
                    }
                }
            }

            return regParams;
        }

        static IList<GmasParameterValue> ReadArrParametersList(XmlNode nodeList, string resourceName)
        {
            IList<GmasParameterValue> arrParams = new List<GmasParameterValue>();
            if (nodeList != null)
            {
                foreach (XmlNode node in nodeList.ChildNodes)
                {
                    // The SIZE attribute is what marks a child as an array parameter.
                    if (node.Attributes != null && node.Attributes["SIZE"] != null)
                    {
                        GmasParameterValue arrParam = GmasArrParameterValue.FromXmlNode(node);
                        arrParam.Resource = resourceName;
                        arrParams.Add(arrParam);
                    }
                }
            }

            return arrParams;
        }
    }

}
