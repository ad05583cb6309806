/*
 * Represents a graphic stored in a project database under a numeric GraphicID. Its name comes from
 * the database, and its path is the project folder joined with that name. Comment is read from or
 * written to the database on every access rather than kept locally. Copying within one project
 * goes through ProjectModel.CopyGraphic. Copying across projects creates a new database entry and
 * copies the graphic file while the destination project is closed. Static helpers add or strip the
 * ".gra" extension and probe the database for a free name. Equality uses the project and the name,
 * ignoring case.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Model.Properties;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Graphic component implementation.
    /// </summary>
    public class GraphicModel : ComponentModel, IEditorContextOwner
    {
        /// <summary>
        /// Held weakly, so this graphic does not keep its project-tree folder alive.
        /// </summary>
        private WeakReference weakRefFolder;

        /// <summary>
        /// Ctor. The name is retrieved from the database and the Path is built from the project folder.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="graphicID"></param>
        public GraphicModel(ProjectModel project, uint graphicID)
            : base(GetFileNameFromDatabase(project.DatabaseClient, project.DatabaseProject, graphicID), project)
        {
            LayoutType = AuxiliariesLayoutType.ShowFirst | AuxiliariesLayoutType.ShowSecond;
            GraphicID = graphicID;
            Folder = project.Folder;
            // Path is built once here; RefreshFromDatabase changes Name but leaves Path unchanged.
            Path = System.IO.Path.Combine(Folder, Name);
        }

        public bool RefreshFromDatabase()
        {
            // A zero pointer from the database gives a null name, making this return false.
            Name = GetFileNameFromDatabase(DatabaseClient, DatabaseProject, GraphicID);

            return !string.IsNullOrEmpty(Name);
        }

        /// <summary>
        /// Copy this graphic to a different name in Database
        /// </summary>
        /// <param name="destinationName">new graphic Name</param>
        /// <param name="comment"></param>
        /// <param name="saveProject">automatically save project in Database</param>
        /// <returns>new graphic</returns>
        public GraphicModel CopyGraphic(string destinationName, string comment = "", bool saveProject = false)
        {
            ProjectModel project = Project;

            // Returns null when the graphic has no project.
            return project != null ? project.CopyGraphic(Name, destinationName, comment, saveProject) : null;
        }

        /// <summary>
        /// Copy sourceGraphic to destinationProject, generating new name
        /// </summary>
        /// <param name="destinationProject"></param>
        /// <param name="sourceGraphic"></param>
        /// <returns>the new graphic that created or null if action failed</returns>
        public static GraphicModel CopyGraphic(ProjectModel destinationProject, GraphicModel sourceGraphic)
        {
            if (destinationProject == null || sourceGraphic == null)
            {
                return null;
            }

            // The free name is worked out against the destination project's database.
            string newName = PrepareNewName(destinationProject.DatabaseClient, destinationProject.DatabaseProject, sourceGraphic.Name);

            if (destinationProject == sourceGraphic.Project)
            {
                // Within the same project the comment is carried over and the project is saved.
                return sourceGraphic.CopyGraphic(newName, sourceGraphic.Comment, true);
            }

            // Across projects the graphic is created with an empty comment, and only its file
            // content is copied afterwards.
            GraphicModel destinationGraphic = destinationProject.AddNewGraphic(newName, "", true);

            if (destinationGraphic == null)
            {
                return null;
            }

            string newGraphicImageWriePathh = destinationGraphic.Path;

            // To copy a file we need the project to be closed
            var handle = destinationProject.Handle;
            // The handle is kept so that the finally block can reopen the project even if
            // File.Copy throws; the exception still propagates to the caller.
            destinationProject.CloseProject();
            try
            {
                // Overwrite is enabled so the copy replaces any file already present at the new
                // graphic's path.
                File.Copy(sourceGraphic.Path, newGraphicImageWriePathh, true);
            }
            finally
            {
                destinationProject.OpenProject(handle);
            }

            // The graphic is looked up again by name after the project is reopened.
            return destinationProject.GetGraphic(newName);
        }

        public static implicit operator uint(GraphicModel graphic)
        {
            // Lets a graphic be passed where a database ID is expected; null converts to 0.
            return graphic == null ? 0 : graphic.GraphicID;
        }

        #region Properties

        public uint GraphicID { get; set; }

        public override string Path { get; set; }

        public string Folder { get; set; }

        public string Comment
        {
            // Each get and set is a database call; nothing is cached.
            get { return ProjectModel.GetComment(DatabaseClient, DatabaseProject, GraphicID, CommentType.Long); }
            set { ProjectModel.SetComment(DatabaseClient, DatabaseProject, GraphicID, value, CommentType.Long); }
        }

        public FolderModel ProjectTreeFolder
        {
            get 
            {
                if (weakRefFolder == null || !weakRefFolder.IsAlive)
                {
                    // Null when no folder was set or the folder has already been collected.
                    return null;
                }

                return weakRefFolder.Target as FolderModel; 
            }
            set 
            {
                weakRefFolder = value == null ? null : new WeakReference(value);
            }
        }

        public IEditorContext EditorContext { get; set; }

        public IStorableLayout Layout { get; set; }

        #endregion Properties

        #region Overides Object

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (GetType() != obj.GetType())
            {
                return false;
            }

            var item = (GraphicModel)obj;
            // GraphicID is not compared, and names differing only in case count as equal.
            return Project == item.Project && String.Compare(Name, item.Name, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public override int GetHashCode()
        {
            return !string.IsNullOrEmpty(Name) ? Name.GetHashCode() : 0;
        }

        public static bool operator ==(GraphicModel objA, GraphicModel objB)
        {
            if (Object.Equals(objA, null) && Object.Equals(objB, null))
            {
                return true;
            }

            if (Object.Equals(objA, null) || Object.Equals(objB, null))
            {
                return false;
            }

            return objA.Equals(objB);
        }

        public static bool operator !=(GraphicModel objA, GraphicModel objB)
        {
            return !(objA == objB);
        }

        #endregion Overides Object

        public static string Extension { get { return ".gra"; } }

        public static string LanguageSymbol { get { return "GRA"; } }

        public string NameWithoutExtension
        {
            get
            {
                return System.IO.Path.GetFileNameWithoutExtension(Name);
            }
        }

        public static string PrepareNewName(uint dbClient, uint dbProject, string name = "Graph")
        {
            int nameIndex = 1;
            string nameWithoutExtension = PrepareNameWithoutExtension(name);
            string newChartName = nameWithoutExtension + Extension;

            // The name is taken as free when CanCreateFile returns 0. Example: if "Graph.gra" and
            // "Graph1.gra" are taken, the loop returns "Graph2.gra".
            while (DBSrv.CanCreateFile(dbClient, dbProject, newChartName) != 0)
            {
                newChartName = string.Format("{0}{1}{2}", nameWithoutExtension, nameIndex, Extension);
                // After the name with index 1000 is built, the loop stops and returns it as is.
                if(nameIndex == 1000)
                {
                    break;
                }
                ++nameIndex;
            }

            return newChartName;
        }

        public static string PrepareNewNameWithoutExtension(uint dbClient, uint dbProject, string name = "Graph")
        {
            return PrepareNameWithoutExtension(PrepareNewName(dbClient, dbProject, name));
        }

        public static bool IsValidName(uint dbClient, uint dbProject, string name)
        {
            // Same zero-means-free rule as PrepareNewName, after making sure the name has the
            // extension.
            return DBSrv.CanCreateFile(dbClient, dbProject, PrepareNameWithExtension(name)) == 0;
        }

        public static string PrepareNameWithExtension(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            int lastIndexOfExtension = name.LastIndexOf(Extension, StringComparison.OrdinalIgnoreCase);

            // The 4 is the length of ".gra". "Main.GRA" stays unchanged and "Main" becomes
            // "Main.gra". The > 0 test means ".gra" alone becomes ".gra.gra".
            return lastIndexOfExtension > 0 && lastIndexOfExtension == name.Length - 4 ? name : name + Extension;
        }

        public static string PrepareNameWithoutExtension(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            int lastIndexOfExtension = name.LastIndexOf(Extension, StringComparison.OrdinalIgnoreCase);

            // "Main.gra" becomes "Main", but ".gra" alone is returned unchanged because the
            // extension starts at index 0.
            return lastIndexOfExtension > 0 && lastIndexOfExtension == name.Length - 4 ? name.Substring(0, name.Length - 4) : name;
        }

        public static string GetFileNameFromDatabase(uint databaseClient, uint databaseProject, uint graphicID)
        {
            // The database returns a native pointer, which is read as an ANSI string.
            return Marshal.PtrToStringAnsi(DBSrv.GetFileDesc(databaseClient, databaseProject, graphicID));
        }

        public override ComponentType ComponentType
        {
            get
            {
                return Model.ComponentType.Graphic;
            }
        }

        public override string TabHeader
        {
            get
            {
                // The tab shows the name without ".gra", placed into the resource format string.
                return string.Format(Resources.GraphicTabHeader, NameWithoutExtension);
            }
        }
    }
}
