using System.Linq;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Helper.XML;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// The libraries a project depends on, by name with their folders, as the project file lists
    /// them. A library that is itself one of the loaded projects brings its own libraries along.
    /// </summary>
    public class ProjectDependencies
    {
        private readonly SerializableDictionary<string, string> libraries = new SerializableDictionary<string, string>();

        /// <summary>
        /// No libraries yet: the project's folder may not be set when this is built.
        /// </summary>
        public ProjectDependencies(ProjectModel project)
        {
            Project = project;
        }

        /// <summary>
        /// Reads the libraries from the project file in the project's folder.
        /// </summary>
        public ProjectDependencies(ProjectModel project, ProjectsCollection projects)
            : this(project)
        {
            if (project == null)
            {
                return;
            }

            var libs = ProjectModel.GetLibraries(project.Folder);
            if (libs == null)
            {
                return;
            }

            foreach (var lib in libs)
            {
                libraries.Add(lib.Key, lib.Value);
            }

            if (projects == null)
            {
                return;
            }

            foreach (var libraryProject in projects.Values.Where(p => p != project && p.Dependencies != null && libs.Values.Any(folder => FileHelper.IsSameFolders(folder, p.Folder))))
            {
                foreach (var lib in libraryProject.Dependencies.libraries.Where(lib => !libraries.ContainsKey(lib.Key)))
                {
                    libraries.Add(lib.Key, lib.Value);
                }
            }
        }

        public ProjectModel Project { get; private set; }

        public void Clear()
        {
            libraries.Clear();
        }

        /// <summary>
        /// True when the folder is the project's own folder or the folder of one of its libraries.
        /// </summary>
        public bool DependingFrom(string folder)
        {
            return (Project != null && FileHelper.IsSameFolders(Project.Folder, folder))
                || libraries.Values.Any(library => FileHelper.IsSameFolders(library, folder));
        }

        /// <summary>
        /// The project needs no build when neither it nor any of its libraries does.
        /// </summary>
        public bool ProjectWithDependenciesIsUpToDate()
        {
            return ProjectModel.UpToDate(Project.Folder) && libraries.Values.All(ProjectModel.UpToDate);
        }

        /// <summary>
        /// A copy of the libraries: name, folder.
        /// </summary>
        public SerializableDictionary<string, string> ToDictionary()
        {
            return new SerializableDictionary<string, string>(libraries);
        }
    }
}
