/*
 * Wraps a drive project XML file and tells whether it uses the DriveProjectModel format. For the
 * older layout it pulls out the program file path and the breakpoint lines. The constructor
 * records the file path and derives the project name. IsNewVersion does all the reading and fills
 * ProgramPath and BreakPointList as side effects, so both stay empty until it has been read.
 */
using System.Collections.Generic;
using System.IO;

using System.Xml;
using SyreLio.Core.XML;
using SyreLio.Common.Interfaces;


namespace SyreLio.DriveProgramming.Model
{
    public class DriveProjectModelXmlWrapper : XmlDocumentWrapper
    {
        /// <summary>
        /// Kept as given to the constructor and used only to resolve a relative program path.
        /// </summary>
        string _projectPath = null;
        List<string> brpList = null;

        protected override System.Xml.XmlElement CreateXmlRoot()
        {
            return null;
        }

        /// <summary>
        /// ProjectName is the file name without its extension, so "plant/motor.xml" gives "motor".
        /// </summary>
        public DriveProjectModelXmlWrapper(string path)
            : base(path)
        {
            _projectPath = path;

            this.ProjectName = System.IO.Path.GetFileNameWithoutExtension(path);
            brpList = new List<string>();
        }


        /// <summary>
        /// True only when the root element is DriveProjectModel; every other document yields false,
        /// and the scan only fills ProgramPath and brpList. brpList is not cleared first, so each
        /// read appends the Line values again.
        /// </summary>
        public bool IsNewVersion
        {
            get
            {
                if (this.DocumentElement.Name == "DriveProjectModel")
                {
                    return true;
                }
                else
                {
                    foreach(XmlNode nd in this.GetElementsByTagName("Programs"))
                    {
                        // Only the first Program child of each Programs element is examined.
                        XmlNode prgNode = nd.SelectSingleNode("Program");
                        if (prgNode != null)
                        {
                            foreach (XmlAttribute attr in prgNode.Attributes)
                            {
                                if (attr.Name == "Path")
                                {
                                    // An empty Path sets ProgramPath to empty and ends the scan,
                                    // so later Programs elements are not read.
                                    if (string.IsNullOrEmpty(attr.Value))
                                    {
                                        ProgramPath = string.Empty;
                                        return false;
                                    }

                                    if (System.IO.Path.IsPathRooted(attr.Value))
                                    {
                                        ProgramPath = attr.Value;
                                    }
                                    else
                                    {
                                        // A relative path is resolved against the project file's folder.
                                        ProgramPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(_projectPath)), attr.Value));
                                    }

                                    // Each child of the Program that carries a Line attribute adds
                                    // its text, so children with Line="12" and Line="40" add "12"
                                    // and "40".
                                    foreach (XmlNode childNode in prgNode.ChildNodes)
                                    {
                                        // Text and comment nodes have no attribute collection.
                                        if (childNode.Attributes == null) continue;
                                        foreach (XmlAttribute xatr in childNode.Attributes)
                                        {
                                            if (xatr.Name == "Line")
                                            {
                                                brpList.Add(xatr.Value);
                                            }
                                        }
                                    }                  
                                }                                
                            }
                        }
                    }
                }
                return false;
              
            }
        }
        
        public string ProgramPath { get; set; }
        public string ProjectName { get; set; }

        public List<string> BreakPointList
        {
            get { return brpList; }
        }


    }
}
