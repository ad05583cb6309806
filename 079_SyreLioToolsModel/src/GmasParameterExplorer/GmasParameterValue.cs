/*
 * Models one stored GMAS parameter value and its XML form: a register parameter is one element
 * with a VAL attribute, and an array parameter is one element with SIZE plus VAL0…VALn attributes.
 * Each value carries Correctness flags that record whether it was valid and whether it was absent
 * from the data or from the personality. ResourceParametersSet reads and writes lists of these
 * through the static FromXmlNode methods and the GetXmlNode overrides. It decides what to write
 * from the flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    public abstract class GmasParameterValue : IXmlEnable
    {
        /// <summary>
        /// Bit flags, so a value can carry several states at once, such as AbsentInData together
        /// with WrongValue.
        /// </summary>
        [Flags]
        public enum Correctness
        {
            Correct = 0x01,
            WrongValue = 0x2,
            AbsentInPersonality = 0x4,
            AbsentInData = 0x8
        }

        /// <summary>
        /// True when the two values share any bit. For example, AbsentInData|WrongValue tested
        /// against WrongValue gives true.
        /// </summary>
        public static bool IsCorrectnesAlso(Correctness correctness, Correctness value)
        {
            return (correctness & value) > 0;
        }

        /// <summary>
        /// Traced cases: present and valid gives Correct, present and invalid gives WrongValue,
        /// absent and valid gives AbsentInData, absent and invalid gives AbsentInData|WrongValue.
        /// Correct is always dropped once WrongValue is added.
        /// </summary>
        public static Correctness GetCorrectness(bool isAbsentinData, bool isValid)
        {
            Correctness correctness = Correctness.Correct;
            if (isAbsentinData)
            {
                correctness = Correctness.AbsentInData;
            }
            if (isValid)
            {
                correctness &= ~Correctness.WrongValue;
            }
            else
            {
                correctness = (correctness & ~Correctness.Correct) | Correctness.WrongValue;
            }
            return correctness;
        }


        protected GmasParameterValue(string parameterName)
        {
            ParameterName = parameterName;
        }

        /// <summary>
        /// The element is named after ParameterName, so that name must be a legal XML element name
        /// or CreateElement throws an XmlException.
        /// </summary>
        public virtual XmlNode GetXmlNode(XmlDocument doc)
        {
            XmlElement node = doc.CreateElement(ParameterName);

            return node;
        }

        public string ParameterName { get; private set; }
        public string Resource { get; set; }
        public string Group { get; set; }
        public Correctness ValueCorrectness { get; set; }
    }

    public class GmasRegParameterValue : GmasParameterValue
    {
        public GmasRegParameterValue(string parameterName, string value)
            : base(parameterName)
        {
            Value = value;
        }

        public string Value { get; set; }

        public override XmlNode GetXmlNode(System.Xml.XmlDocument doc)
        {


                XmlElement node = doc.CreateElement(ParameterName);

                XmlAttribute attr = doc.CreateAttribute("VAL");
                attr.Value = Value;
                node.Attributes.Append(attr);

                return node;
    
            }

        public static GmasRegParameterValue FromXmlNode(XmlNode node)
        {
            // The node must carry a VAL attribute or indexing it yields null and the call throws.
            // Only the name and value are restored; Resource, Group and ValueCorrectness are left
            // for the caller.
            GmasRegParameterValue reg = new GmasRegParameterValue(node.Name, node.Attributes["VAL"].InnerText);

            return reg;
        }

    }

    public class GmasArrParameterValue : GmasParameterValue
    {
        /// <summary>
        /// Matches letters followed by a bracketed decimal number anywhere in the string, ignoring
        /// case, such as "Pos[3]".
        /// </summary>
        private static Regex indexedCommandPattern = new Regex("[a-z]+\\[[0-9]+\\]", RegexOptions.IgnoreCase);

        List<string> data;

        public GmasArrParameterValue(string parameterName, int size = 0)
            : base(parameterName)
        {
            Size = size;
        }

        /// <summary>
        /// Setting Size replaces the backing list with a new empty one, so earlier entries are
        /// discarded and the indexer throws until values are added. Only FromXmlNode adds them.
        /// </summary>
        int size;
        public int Size
        {
            get { return size; }
            private set
            {
                size = value;
                data = new List<string>(size);
            }
        }

        public override XmlNode GetXmlNode(System.Xml.XmlDocument doc)
        {
            XmlNode node = base.GetXmlNode(doc);

                XmlAttribute attr = doc.CreateAttribute("SIZE");
                attr.Value = this.Size.ToString();
                node.Attributes.Append(attr);

                // Writes VAL0 to VAL{Size-1}, so the list must hold at least Size entries or
                // this[i] throws.
                for (int i = 0; i < Size; i++)
                {
                    string attrName = "VAL" + i;
                    attr = doc.CreateAttribute(attrName);
                    attr.Value = this[i].ToString();

                    node.Attributes.Append(attr);
                }

                return node;
     
            }

        public static GmasArrParameterValue FromXmlNode(XmlNode node)
        {
            string strIndex = string.Empty;
            GmasArrParameterValue vals = new GmasArrParameterValue(node.Name);

            XmlAttribute attrSize = node.Attributes["SIZE"];
            int size = 0;
            // If SIZE does not parse, Size stays 0 and no values are read. The caller must ensure
            // SIZE exists, since attrSize is dereferenced directly.
            if (int.TryParse(attrSize.InnerText, out size))
            {
                vals.Size = size;
            }

            for (int i = 0; i < vals.Size; i++)
            {
                strIndex = "VAL";
                string attrName = strIndex + i;
                XmlNode attr = node.Attributes[attrName];
                // A missing VALi is skipped and later values shift down. For example, SIZE 3 with
                // only VAL0 "a" and VAL2 "c" gives the list ["a","c"], and this[1] returns "c".
                if (attr != null)
                {
                    vals.data.Add(attr.InnerText);
                }
            }

            return vals;
        }

        public string this[int index]
        {
            get { return data[index]; }
            set { data[index] = value; }
        }

        /// <summary>
        /// Takes the text after the first '[' and trims trailing ']'. For example, "Pos[12]" gives
        /// ind 4, then "12]", then "12", then 12. No match or an unparsable remainder, such as
        /// "a[1]b" leaving "1]b", gives 0.
        /// </summary>
        public static int ExtractIndex(string parameterName)
        {
            int ind = parameterName.IndexOf('[') + 1;
            int intInd = 0;
            Match indCommand = indexedCommandPattern.Match(parameterName);
            if (indCommand.Success)
            {
                string indAsString = parameterName.Substring(ind);
                indAsString = indAsString.TrimEnd(new char[] { ']' });

                int.TryParse(indAsString, out intInd);
            }

            return intInd;
        }
        public static bool HasIndex(string parameterName)
        {
            Match indCommand = indexedCommandPattern.Match(parameterName);

            return indCommand.Success;
        }
    }


}
