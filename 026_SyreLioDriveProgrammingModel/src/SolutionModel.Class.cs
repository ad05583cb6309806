using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using global::Common.Logging;
using SyreLio.Core.Programs;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// The drive programming solution: the list of drive projects the user works on, which one of
    /// them is active, and the file (in a settings folder) that keeps the project paths between
    /// sessions. Project changes are forwarded as solution events.
    /// </summary>
    public partial class SolutionModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SolutionModel));

        private readonly List<DriveProjectModel> _projectList = new List<DriveProjectModel>();
        private readonly List<string> _invalidPathes = new List<string>();
        private DriveProjectModel _activeProject;
        private string _folder;

        public event ChangeActive OnChangeActive;
        public event ProjectAdded OnProjectAdded;
        public event ProjectRemoved OnProjectRemoved;
        public event ProjectChanged OnProjectChanged;
        public event SolutionLoaded OnSolutionLoaded;
        public event ProgramStatusChanged OnProgramStatusChanged;

        public IList<DriveProjectModel> ProjectList
        {
            get { return _projectList; }
        }

        /// <summary>
        /// Paths of the projects in the solution, in list order.
        /// </summary>
        public List<string> ProjectPaths
        {
            get { return _projectList.Select(p => p.ProjectPath).Where(p => !string.IsNullOrEmpty(p)).ToList(); }
        }

        /// <summary>
        /// Project paths of the last load that could not be read.
        /// </summary>
        public List<string> InvalidPathes
        {
            get { return _invalidPathes; }
        }

        public DriveProjectModel ActiveProject
        {
            get { return _activeProject; }
            set
            {
                if (_activeProject == value)
                    return;
                _activeProject = value;
                if (OnChangeActive != null)
                    OnChangeActive(value);
            }
        }

        public DriveProjectModel GetProjectByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            return _projectList.FirstOrDefault(p => p.ProjectName == name);
        }

        public DriveProjectModel GetProjectByPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            return _projectList.FirstOrDefault(p => string.Equals(p.ProjectPath, path, StringComparison.OrdinalIgnoreCase));
        }

        public bool AddProject(DriveProjectModel project)
        {
            if (project == null || _projectList.Contains(project))
                return false;
            _projectList.Add(project);
            project.OnProjectChanged += Project_OnProjectChanged;
            if (OnProjectAdded != null)
                OnProjectAdded(project);
            return true;
        }

        public bool RemoveProject(DriveProjectModel project)
        {
            if (project == null || !_projectList.Remove(project))
                return false;
            project.OnProjectChanged -= Project_OnProjectChanged;
            if (_activeProject == project)
                ActiveProject = null;
            if (OnProjectRemoved != null)
                OnProjectRemoved(project);
            return true;
        }

        public void InvokeProjectChangeEvent(TypeOfChanges type, DriveProjectModel model)
        {
            if (OnProjectChanged != null)
                OnProjectChanged(type, model);
        }

        public void InvokeProgramStatusChanged(DriveProjectModel model, string path, bool active)
        {
            if (OnProgramStatusChanged != null)
                OnProgramStatusChanged(model, path, active);
        }

        private void Project_OnProjectChanged(TypeOfChanges type, DriveProjectModel model)
        {
            InvokeProjectChangeEvent(type, model);
        }

        private static string GetFilePath(string folder)
        {
            return Path.Combine(folder, ModelStrings.strSolutionModel + ".xml");
        }

        /// <summary>
        /// Reads the solution file in the folder and loads every project it names. Paths that
        /// can't be read go to InvalidPathes. A missing file gives an empty solution.
        /// </summary>
        public void LoadModel(string folder)
        {
            _folder = folder;
            foreach (DriveProjectModel project in _projectList.ToList())
                RemoveProject(project);
            _invalidPathes.Clear();

            string file = GetFilePath(folder);
            if (File.Exists(file))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                XmlNodeList pathNodes = doc.SelectNodes("/" + ModelStrings.strSolutionModel + "/" + ModelStrings.strProjectPaths + "/" + ModelStrings.strPath);
                foreach (XmlNode node in pathNodes)
                {
                    string path = node.InnerText;
                    DriveProjectModel project = File.Exists(path) ? DriveProjectModel.LoadDriveProjectModel(path) : null;
                    if (project != null)
                    {
                        project.ProjectPath = path;
                        AddProject(project);
                    }
                    else
                    {
                        log.Warn(string.Format("Project '{0}' can not be loaded", path));
                        _invalidPathes.Add(path);
                    }
                }
            }

            if (OnSolutionLoaded != null)
                OnSolutionLoaded(this);
        }

        /// <summary>
        /// Writes the project paths to the solution file of the folder last loaded, and saves every
        /// project that has changes.
        /// </summary>
        public bool SaveModel()
        {
            if (string.IsNullOrEmpty(_folder))
                return false;
            try
            {
                foreach (DriveProjectModel project in _projectList)
                {
                    if (project.IsDirty)
                        project.SaveModel();
                }

                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement(ModelStrings.strSolutionModel);
                doc.AppendChild(root);
                XmlElement paths = doc.CreateElement(ModelStrings.strProjectPaths);
                root.AppendChild(paths);
                foreach (string path in ProjectPaths)
                {
                    XmlElement item = doc.CreateElement(ModelStrings.strPath);
                    item.InnerText = path;
                    paths.AppendChild(item);
                }
                Directory.CreateDirectory(_folder);
                doc.Save(GetFilePath(_folder));
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
                return false;
            }
        }
    }
}
