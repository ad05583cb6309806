using System.Xml;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// The entry value of the recordvector.
    /// </summary>
    public class RecordVector
    {
        /// <summary>
        /// Gets the number.
        /// </summary>
        /// <value>The number.</value>
        public int Number { get; private set; }

        /// <summary>
        /// Gets the type of the vector.
        /// </summary>
        /// <value>The type of the vector.</value>
        public int VectorType { get; private set; }

        /// <summary>
        /// Gets the size of the vector.
        /// </summary>
        /// <value>The size of the vector.</value>
        public int VectorSize { get; private set; }

        /// <summary>
        /// Tries to Get the name of the vector.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the name group.
        /// </summary>
        /// <value>The name group.</value>
        public string NameGroup { get; set; }

        /// <summary>
        /// Gets or sets the name user.
        /// </summary>
        /// <value>The name user.</value>
        public string NameUser { get; set; }

        /// <summary>
        /// Gets or sets the name unit.
        /// </summary>
        /// <value>The name unit.</value>
        public string NameUnit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [in axes].
        /// </summary>
        /// <value><c>true</c> if [in axes]; otherwise, <c>false</c>.</value>
        public bool InAxes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [in group].
        /// </summary>
        /// <value><c>true</c> if [in group]; otherwise, <c>false</c>.</value>
        public bool InGroup { get; set; }

        /// <summary>
        /// Gets or sets the in io.
        /// </summary>
        /// <value>The in io.</value>
        public int InIO { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordVector" /> class.
        /// </summary>
        /// <param name="number">The number.</param>
        /// <param name="type">The type.</param>
        /// <param name="size">The size.</param>
        /// <param name="name">The name.</param>
        public RecordVector(int number, int type, int size, string name)
        {
            Number = number;
            VectorType = type;
            VectorSize = size;
            Name = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordVector" /> class.
        /// </summary>
        public RecordVector()
            : this(0, 0, 8, string.Empty)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordVector" /> class.
        /// </summary>
        /// <param name="xmlchildnode">The XmlChildnode.</param>
        public RecordVector(XmlNode xmlchildnode)
            : this()
        {
            // Number, Type, Size and the Name child are required; a missing one throws instead of
            // falling back to a default.
            Number = StringHelper.ParseInt32(xmlchildnode.Attributes.GetNamedItem("Number").Value);
            string type = xmlchildnode.Attributes.GetNamedItem("Type").Value;
            // Both numeric codes and type words are accepted; any other value leaves VectorType at
            // the default 0 from the parameterless constructor.
            switch (type)
            {
                case "0":
                case "int":
                    VectorType = 0;
                    break;
                case "1":
                case "float":
                    VectorType = 1;
                    break;
                case "2":
                case "long":
                    VectorType = 2;
                    break;
            }

            // Size overwrites the default of 8 set by the parameterless constructor.
            VectorSize = StringHelper.ParseInt32(xmlchildnode.Attributes.GetNamedItem("Size").Value);

            Name = xmlchildnode.SelectSingleNode("Name").InnerText;

            XmlNode xmlGroup = xmlchildnode.SelectSingleNode("NameGroup");
            NameGroup = xmlGroup != null ? xmlGroup.InnerText : string.Empty;

            XmlNode xmlUser = xmlchildnode.SelectSingleNode("NameUser");
            NameUser = xmlUser != null ? xmlUser.InnerText : string.Empty;

            XmlNode xmlUnit = xmlchildnode.Attributes.GetNamedItem("unit");
            NameUnit = xmlUnit != null ? xmlUnit.Value : string.Empty;

            XmlNode xmlAxes = xmlchildnode.Attributes.GetNamedItem("In_Axes");
            // A missing In_Axes attribute counts as true.
            type = xmlAxes != null ? xmlAxes.Value : "True";
            bool parsed;
            StringHelper.TryParseBool(type, out parsed);
            InAxes = parsed;


            XmlNode xmlGroup2 = xmlchildnode.Attributes.GetNamedItem("In_Group");
            // A missing In_Group attribute counts as true as well.
            type = xmlGroup2 != null ? xmlGroup2.Value : "True";
            StringHelper.TryParseBool(type, out parsed);
            InGroup = parsed;

            XmlNode xmlIO = xmlchildnode.Attributes.GetNamedItem("In_IO");
            // A missing In_IO attribute counts as 0.
            type = xmlIO != null ? xmlIO.Value : "0";
            int intResult;
            StringHelper.TryParseInt32(type, out intResult);
            InIO = intResult;
        }

        /// <summary>
        ///  Converts the RecordVector to a XmlNode.
        /// </summary>
        /// <param name="xmldocument">The XmlDocument.</param>
        public XmlNode ToXml(XmlDocument xmldocument)
        {
            var xmlnode = xmldocument.CreateNode(XmlNodeType.Element, "Vector", string.Empty);

            // Number
            var attrib = xmldocument.CreateAttribute("Number");
            attrib.Value = StringHelper.ToString(Number);
            if (xmlnode.Attributes != null)
                xmlnode.Attributes.Append(attrib);

            // Type
            var attribtype = xmldocument.CreateAttribute("Type");
            // Type is always written as its number, which the reader accepts alongside the words.
            attribtype.Value = StringHelper.ToString(VectorType);
            if (xmlnode.Attributes != null)
                xmlnode.Attributes.Append(attribtype);

            // Size
            var attribsize = xmldocument.CreateAttribute("Size");
            attribsize.Value = StringHelper.ToString(VectorSize);
            if (xmlnode.Attributes != null)
                xmlnode.Attributes.Append(attribsize);

            // Name
            XmlNode childname = xmldocument.CreateNode(XmlNodeType.Element, "Name", string.Empty);
            childname.InnerText = Name;
            xmlnode.AppendChild(childname);

            // Group Name
            XmlNode childgroupname = xmldocument.CreateNode(XmlNodeType.Element, "NameGroup", string.Empty);
            childgroupname.InnerText = NameGroup;
            xmlnode.AppendChild(childgroupname);

            // User Name
            XmlNode childusername = xmldocument.CreateNode(XmlNodeType.Element, "NameUser", string.Empty);
            childusername.InnerText = NameUser;
            xmlnode.AppendChild(childusername);

            // Unit and flags
            var attribunit = xmldocument.CreateAttribute("unit");
            attribunit.Value = NameUnit ?? string.Empty;
            var attribaxes = xmldocument.CreateAttribute("In_Axes");
            attribaxes.Value = InAxes.ToString();
            var attribgroup = xmldocument.CreateAttribute("In_Group");
            attribgroup.Value = InGroup.ToString();
            var attribio = xmldocument.CreateAttribute("In_IO");
            attribio.Value = StringHelper.ToString(InIO);
            if (xmlnode.Attributes != null)
            {
                xmlnode.Attributes.Append(attribunit);
                xmlnode.Attributes.Append(attribaxes);
                xmlnode.Attributes.Append(attribgroup);
                xmlnode.Attributes.Append(attribio);
            }


            return xmlnode;
        }
    }
}
