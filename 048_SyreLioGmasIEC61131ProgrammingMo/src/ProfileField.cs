/*
 * Parses one declaration line into a named field: the name before the first colon, the type text
 * between that colon and the first semicolon, and a description taken from the first (* ... *)
 * comment. VarType and VarDefValue then split the stored type text at ':=' into a type and a
 * default value. GetFieldDescriptions joins the stored description lines into one string.
 */
using System;
using System.Xml.Serialization;
using SyreLio.Core.Base.Elements;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class ProfileField : NamedElement
    {
        public ProfileField(string name, string type, string[] description, bool isConst = false)
            : base(name)
        {
            FieldType = type;
            FieldDescription = description;
            FieldConst = isConst;
        }

        /// <summary>
        /// Each parser scans the same line on its own, and the line must contain a colon, because
        /// FindFieldName takes the text before it. Example: 'Speed : REAL := 1.5; (* m/s *)' gives
        /// name 'Speed', type 'REAL := 1.5' and description ['m/s'].
        /// </summary>
        public ProfileField(string line, bool isConst = false)
            : this(FindFieldName(line), FindFieldType(line), FindFieldDescription(line), isConst)
        {}

        public static string[] FindFieldDescription(string line)
        {
            var first = line.IndexOf("(*", StringComparison.InvariantCultureIgnoreCase);
            var last = line.IndexOf("*)", StringComparison.InvariantCultureIgnoreCase);
            // Without both markers the description is an array holding one empty string, not an
            // empty array.
            if (first == -1 || last == -1) return new [] { "" };
            line = line.Substring(first + 2, last - first - 2);
            line = line.Trim();
            // A multi-line comment becomes one entry per CRLF-separated line, with blank lines
            // dropped and each entry trimmed.
            var lines = line.Split(new [] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (var i = 0; i < lines.Length; i++)
                lines[i] = lines[i].Trim();
            return lines;
        }

        public static string FindFieldType(string line)
        {
            var first = line.IndexOf(':');
            var last = line.IndexOf(';');
            // A line lacking either the colon or the semicolon gets an empty type.
            if (first == -1 || last == -1) return String.Empty;
            line = line.Substring(first + 1, last - first - 1);
            return line.Trim();
        }
                
        public static string FindFieldName(string line)
        {
            var first = line.IndexOf(':');
            line = line.Substring(0, first);
            return line.Trim();
        }
       
        public string FieldType { get; set; }
        
        public string[] FieldDescription { get; set; }
                
        public bool FieldConst { get; set; }
                
        public string VarType
        {
            get
            {
                if (String.IsNullOrEmpty(FieldType)) return String.Empty;
                // For the type 'REAL := 1.5' this yields 'REAL'; a type without ':=' is returned
                // whole.
                var ind = FieldType.IndexOf(":=", StringComparison.InvariantCultureIgnoreCase);
                if (ind == -1) return FieldType;
                return FieldType.Substring(0, ind).Trim();
            }
        }

        public string VarDefValue
        {
            get
            {
                if (String.IsNullOrEmpty(FieldType)) return String.Empty;
                var ind = FieldType.IndexOf(":=", StringComparison.InvariantCultureIgnoreCase);
                // Without ':=' a type whose text starts with STRING defaults to two single quotes,
                // and any other type has no default.
                if (ind == -1)
                    return FieldType.IndexOf("STRING", StringComparison.InvariantCultureIgnoreCase) == 0 ? "''" : String.Empty;
                return FieldType.Substring(ind + 2).Trim();
            }
        }

        /// <summary>
        /// A num of zero joins every description; a positive num keeps only the first num entries.
        /// Example: ['a','b','c'] with num 2 gives 'a; b'.
        /// </summary>
        public string GetFieldDescriptions(uint num = 0)
        {
            var descriptions = String.Empty;
            if (FieldDescription == null || FieldDescription.Length == 0) return descriptions;
            var remaining = num;
            foreach (var desc in FieldDescription)
            {
                if (num > 0)
                {
                    if (remaining == 0) break;
                    remaining--;
                }
                descriptions = String.IsNullOrEmpty(descriptions) ? desc : String.Format("{0}; {1}", descriptions, desc);
            }
            return descriptions;
        }
    }
}
