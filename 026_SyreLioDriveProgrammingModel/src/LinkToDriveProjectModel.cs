/*
 * A serializable link to a drive project that stores its numeric ID, name and file path as XML
 * attributes. CreateProject fills in all three, while LoadProject sets only the path.
 */
using System;
using System.Windows;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.UI;
using SyreLio.Core.Programs;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SyreLio.Core.Base.Interfaces;

namespace SyreLio.DriveProgramming.Model
{
    [Serializable]
    public class LinkToDriveProjectModel
    {
        private long _projID;
        private string _name;
        private string _path;

        public static LinkToDriveProjectModel CreateProject(long projectID, string projectName, string projectPath)
        {
            LinkToDriveProjectModel newProject = new LinkToDriveProjectModel(projectPath);

            newProject.ProjectID = projectID;
            newProject.ProjectName = projectName;

            return newProject;
        }

        /// <summary>
        /// Returns null when no file exists at the path. Otherwise only ProjectPath is set, so the
        /// ID and name stay at 0 and null until assigned.
        /// </summary>
        public static LinkToDriveProjectModel LoadProject(string projectPath)
        {
            if (!File.Exists(projectPath))
            {
                return null;
            }

            return new LinkToDriveProjectModel(projectPath);
        }

        /// <summary>
        /// Leaves every field at its default; XmlSerializer needs a public parameterless
        /// constructor to create instances.
        /// </summary>
        public LinkToDriveProjectModel()
        {
        }

        /// <summary>
        /// Private, so only CreateProject and LoadProject can build an instance from a path.
        /// </summary>
        private LinkToDriveProjectModel(string path)
        {
            ProjectPath = path;
        }

        [XmlAttribute]
        public long ProjectID
        {
            get
            {
                return _projID;
            }

            set
            {
                _projID = value;
            }
        }

        [XmlAttribute]
        public string ProjectName
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        [XmlAttribute]
        public string ProjectPath
        {
            get
            {
                return _path;
            }

            set
            {
                _path = value;
            }
        }
    }
}
