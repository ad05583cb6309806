/*
 * Settings category for file and folder locations, each written as an XML attribute. Every
 * property is a plain field wrapper except DSPCompiler, whose setter makes the path end in exactly
 * one backslash. Three fields start with built-in defaults that hold until a value is assigned.
 * Clone makes a memberwise copy; since all fields are strings, the copy's fields can be changed
 * independently.
 */
using System;
using System.Xml.Serialization;
using SyreLio.Core.Base;

namespace SyreLio.Settings.Model
{
    [Serializable]
    public class FileLocationsSettings : CategoryItem, ICloneable
    {
        private string _defaultWorkspace;
        private string _scriptsDirectory;
        private string _scriptsFile;
        private string _dSPCompiler = @"C:\Program Files\SyreLio\Gallerex Application Studio\dspcompiler\";
        private string _driveProgramLanguageDefinition = @"c:\Program Files\SyreLio\Gallerex Application Studio\settings\lang_SimpleIQ.xml";
        private string _updateAndNewsPage = "http://www.vendor.example";

        public FileLocationsSettings()
            : base("FileLocations")
        {
        }

        [XmlAttribute]
        public string DefaultWorkspace
        {
            get { return _defaultWorkspace; }
            set { _defaultWorkspace = value; }
        }

        [XmlAttribute]
        public string DSPCompiler
        {
            get
            {
                return _dSPCompiler;
            }
            // The value must not be null, because ToCharArray would throw NullReferenceException;
            // an empty string stays empty.
            set
            {
                _dSPCompiler = value;
                char[] sChr = _dSPCompiler.ToCharArray();
                // A path without a trailing backslash gets one, so "C:\dsp" becomes "C:\dsp\"; the
                // early return skips the trimming below.
                if (sChr.Length > 0 && sChr[sChr.Length - 1] != '\\')
                {
                    _dSPCompiler += @"\";
                    return;
                }

                // Trailing runs of backslashes are cut to one: for "ab" followed by three
                // backslashes, the loop sets len to 4, then 3, stops at 'b', and keeps "ab\".
                int len = sChr.Length;
                for (int i = sChr.Length - 1; i > 0; i--)
                {
                    if (sChr[i] == '\\' && sChr[i - 1] == '\\')
                    {
                        len = i;
                        continue;
                    }
                    break;
                }

                _dSPCompiler = new string(sChr, 0, len);

            }
        }

        [XmlAttribute]
        public string DriveProgramLanguageDefinition
        {
            get
            {
                return _driveProgramLanguageDefinition;
            }
            set
            {
                _driveProgramLanguageDefinition = value;
            }
        }

        [XmlAttribute]
        public string UpdateAndNewsPage
        {
            get
            {
                return _updateAndNewsPage;
            }
            set
            {
                _updateAndNewsPage = value;
            }
        }

        [XmlAttribute]
        public string ScriptsDirectory
        {
            get { return _scriptsDirectory; }
            set { _scriptsDirectory = value; }
        }

        [XmlAttribute]
        public string ScriptsFile
        {
            get { return _scriptsFile; }
            set { _scriptsFile = value; }
        }

        /// <summary>
        /// MemberwiseClone also copies the CategoryItem base fields.
        /// </summary>
        public object Clone()
        {
            return (FileLocationsSettings)this.MemberwiseClone();
        }
    }
}
