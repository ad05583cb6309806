/*
 * Keeps the projects of a programming model in a dictionary keyed by project name, with lookups
 * that ignore case, and tracks one of them as the active project. Projects are loaded and saved
 * either through generic XML serialization or through the W5L list format. That format is a LIST
 * element holding PROJECT elements with NAME, PATH and ACTIVE attributes. Both W5L loaders skip
 * unnamed and duplicate entries, honour an ACTIVE flag, and fall back to the alphabetically first
 * name when none is active. The helper extensions resolve a project by name, and a program or
 * graphic within a project; the program lookup can also follow a recorded library project.
 */
using System;
using System.Linq;
using System.Xml;
using System.Globalization;
using System.IO;
using SyreLio.GmasIEC61131Programming.Helper.XML;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines serializable programs collection.
    /// </summary>
    [Serializable]
    public class ProjectsCollection : SerializableDictionary<string, ProjectModel>, IActiveProjectOwner
    {
        /// <summary>
        /// Element and attribute names of the W5L list file, shared by the loaders and SaveToW5L.
        /// </summary>
        public const string ProjectsListTag = "LIST";
        public const string ProjectsListVerTag = "VERSION";
        public const string ProjectNodeTag = "PROJECT";
        public const string ProjectNameTag = "NAME";
        public const string ProjectPathTag = "PATH";
        public const string ProjectActiveTag = "ACTIVE";

        /// <summary>
        /// Null means no active project; every Active* property reads from this field.
        /// </summary>
        private ProjectModel activeProject;

        #region [Getters]

        /// <summary>
        /// A uint argument selects this indexer rather than the string-key one. It scans the values
        /// and returns the first with a matching ID, or null if none matches.
        /// </summary>
        public ProjectModel this[uint id]
        {
            // get the program by its ID
            get
            {
                return this.Values.FirstOrDefault(projectModel => projectModel.ID == id);
            }
        }

        #endregion [Getters]

        #region [Adding & Removing]

        /// <summary>
        /// Add a project to the collection.
        /// </summary>
        public void Add(ProjectModel projectModel)
        {
            // Null models are ignored silently, and so are names already present in any casing, so
            // adding Pump when PUMP exists does nothing.
            if (projectModel == null)
            {
                return;
            }

            if (ContainsKey(projectModel.Name))
            {
                return;
            }

            // The key is the model's own Name, not a name supplied by the caller.
            Add(projectModel.Name, projectModel);
        }

        /// <summary>
        /// Remove a project from the collection.
        /// </summary>
        public void Remove(ProjectModel projectModel)
        {
            if (projectModel == null)
            {
                return;
            }

            // Membership is checked ignoring case, and the model's Name is then passed as the key
            // to remove.
            if (!ContainsKey(projectModel.Name))
            {
                return;
            }

            Remove(projectModel.Name);
        }

        /// <summary>
        /// Clear the collection (with all sub-programs).
        /// </summary>
        public new void Clear()
        {
            // remove all references to active project
            activeProject = null;

            // clear the collection
            base.Clear();
        }

        #endregion [Adding & Removing]

        #region [Existence checking]

        /// <summary>
        /// The exist identifier.
        /// </summary>
        public bool ContainsKey(string keyVal)
        {
            // A null or blank name never matches.
            if (string.IsNullOrWhiteSpace(keyVal))
            {
                return false;
            }

            // Every key is scanned with an invariant, case-ignoring compare instead of the
            // dictionary's hash lookup, so the cost grows with the number of projects. This member
            // hides the base one, so it applies only when called through a ProjectsCollection
            // reference.
            return Keys.Any(key => string.Compare(key, keyVal, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        /// <summary>
        /// Checks if the the collection contains the program ID.
        /// </summary>
        public bool ContainsID(uint id)
        {
            // Linear scan of the values, true when any project has this ID.
            return Values.Any(projectModel => projectModel.ID == id);
        }
        #endregion

        #region [Active project section]

        /// <summary>
        /// The active project name.
        /// </summary>
        public string ActiveProjectName
        {
            get
            {
                return ActiveProject == null ? string.Empty : ActiveProject.Name;
            }
        }

        /// <summary>
        /// Indicates the name of the active project file.
        /// </summary>
        public string ActiveProjectFolder
        {
            get { return ActiveProject == null ? string.Empty : ActiveProject.Folder; }
        }

        /// <summary>
        /// Indicates the database project identifier.
        /// </summary>
        public uint ActiveProjectID
        {
            // Returns the active project's DatabaseProject value, or 0 when no project is active.
            get { return ActiveProject == null ? 0 : ActiveProject.DatabaseProject; }
        }

        /// <summary>
        /// Indicates whether the active project is available.
        /// </summary>
        public bool ActiveProjectAvailable
        {
            get { return ActiveProject != null; }
        }
        /// <summary>
        /// Gets the active project.
        /// </summary>
        public ProjectModel ActiveProject
        {
            get { return activeProject; }
        }

        /// <summary>
        /// Set the project, specified by its name, as the active one
        /// </summary>
        public void SetProjectAsActive(string projectName)
        {
            // Looked up like ContainsKey, without regard to case.
            activeProject = this.GetProject(projectName);
        }

        /// <summary>
        /// Set the specified project as the active one
        /// </summary>
        public void SetProjectAsActive(ProjectModel projectModel)
        {
            // Passing null clears the active project.
            activeProject = projectModel;

            if (activeProject == null) return;

            // verify that the project is in the collection
            if (ContainsKey(activeProject.Name) == false)
            {
                // A model whose name is not yet present is added under its Name.
                Add(activeProject);
            }
        }

        /// <summary>
        /// Set the first project in the collection as active one
        /// </summary>
        public bool SetFirstProjectAsActive()
        {
            // Keys are sorted with the default string ordering and the loop returns on its first
            // pass, so the alphabetically first name becomes active: with Mixer and Boiler, Boiler
            // is chosen.
            foreach (var projectName in Keys.OrderBy(q => q).ToList())
            {
                SetProjectAsActive(projectName);
                return true;
            }

            // An empty collection leaves no active project and returns false.
            activeProject = null;
            return false;
        }

        /// <summary>
        /// if active project not assigned, assign first project as active (if exists).
        /// </summary>
        public bool SetFirstProjectAsActiveIfNeed()
        {
            // Short-circuits, so an existing active project is kept and true is returned with no
            // change.
            return ActiveProjectAvailable || SetFirstProjectAsActive();
        }

        /// <summary>
        /// Gets the first project.
        /// </summary>
        public ProjectModel GetFirstProject()
        {
            // Takes the first value in dictionary enumeration order, not the sorted order
            // SetFirstProjectAsActive uses; returns null when the collection is empty.
            return this.Values.FirstOrDefault();
        }

        #endregion [Active project section]

        #region [Xml]

        /// <summary>
        /// Loads from a file with custom serialization; for backward compatibility.
        /// </summary>
        public static ProjectsCollection LoadFromXML(ProgrammingModel pm)
        {
            // A missing list file gives an empty collection rather than null.
            return !pm.IsProjectsListFileExists() ? new ProjectsCollection() : XmlSerializationHelper<ProjectsCollection>.DeserializeObject(pm.GetProjectsListFile());
        }

        /// <summary>
        /// Saves with custom serialization; for backward compatibility.
        /// </summary>
        public static void SaveToXML(ProjectsCollection val, ProgrammingModel pm)
        {
            XmlSerializationHelper<ProjectsCollection>.SerializeObject(val, pm.GetProjectsListFile());
        }

        #endregion [Xml]

        #region [W5L]

        /// <summary>
        /// Loads from the 'W5' file format.
        /// </summary>
        public static ProjectsCollection LoadFromW5L(ProgrammingModel pm)
        {
            var projects = new ProjectsCollection();

            // The error collection is reset on every load, so it holds only problems found by this
            // call.
            if (pm.ProjectsLoadingErrors == null)
                pm.ProjectsLoadingErrors = new ProjectLoadingErrorCollection();
            else
                pm.ProjectsLoadingErrors.Clear();

            // A missing list file returns the empty collection, after the errors have been reset.
            if (!pm.IsProjectsListFileExists())
                return projects;

            using (XmlReader reader = XmlReader.Create(pm.GetProjectsListFile()))
            {
                // MoveToContent positions the reader on the root element; the loop then visits
                // every following node, including nested ones.
                reader.MoveToContent();
                while (reader.Read())
                {
                    if (reader.IsStartElement() == false)
                        continue;

                    // Element names are compared ignoring case, so project and PROJECT both count.
                    if (string.Compare(reader.Name, ProjectNodeTag, true, CultureInfo.InvariantCulture) != 0)
                        continue;

                    string name = string.Empty, path = string.Empty, active = string.Empty;
                    // The switch matches attribute names exactly, so lowercase attributes leave
                    // their values as empty strings; unknown attributes are skipped.
                    while (reader.MoveToNextAttribute())
                    {
                        switch (reader.Name)
                        {
                            case ProjectNameTag:
                                name = reader.Value;
                                break;
                            case ProjectPathTag:
                                path = reader.Value;
                                break;
                            case ProjectActiveTag:
                                active = reader.Value;
                                break;
                        }
                    }

                    // An entry needs a non-empty NAME that is not already used and a PATH accepted
                    // by CheckProject. The model is built from PATH and keyed by its own Name,
                    // while the active lookup below uses the NAME attribute.
                    if (string.IsNullOrEmpty(name) == false && !projects.ContainsKey(name) && (pm.ProjectsLoadingErrors.CheckProject(path)))
                    {
                        projects.Add(new ProjectModel(pm.Handle, path));
                        // ACTIVE is matched ignoring case, so true and TRUE both count. When
                        // several entries are flagged, the last one read stays active.
                        if (string.Compare(active, "TRUE", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            projects.SetProjectAsActive(name);
                        }
                    }
                }

                // Runs once after all entries and picks the alphabetically first name only if no
                // active project was set.
                projects.SetFirstProjectAsActiveIfNeed();
            }

            return projects;
        }

        /// <summary>
        /// Loads from the 'W5' file format.
        /// </summary>
        public static ProjectsCollection LoadFromW5L(IntPtr handle, string prjListPath = "")
        {
            if (string.IsNullOrEmpty(prjListPath))
            {
                // An empty path falls back to Gallerex.W5L in the IEC programming data folder.
                prjListPath = Path.Combine(Helper.Tools.FileHelper.IECProgrammingDataFolder(), "Gallerex.W5L");
            }

            if (!File.Exists(prjListPath))
            {
                // Unlike the ProgrammingModel overload, this returns null rather than an empty
                // collection when the file is missing.
                return null;
            }

            var projects = new ProjectsCollection();

            using (XmlReader reader = XmlReader.Create(prjListPath))
            {
                reader.MoveToContent();
                while (reader.Read())
                {
                    if (reader.IsStartElement() == false)
                        continue;

                    if (string.Compare(reader.Name, ProjectNodeTag, true, CultureInfo.InvariantCulture) != 0)
                        continue;

                    string name = string.Empty, path = string.Empty, active = string.Empty;
                    while (reader.MoveToNextAttribute())
                    {
                        switch (reader.Name)
                        {
                            case ProjectNameTag:
                                name = reader.Value;
                                break;
                            case ProjectPathTag:
                                path = reader.Value;
                                break;
                            case ProjectActiveTag:
                                active = reader.Value;
                                break;
                        }
                    }

                    // Same rules as the other overload, except that paths are not checked and no
                    // loading errors are recorded.
                    if (string.IsNullOrEmpty(name) == false && !projects.ContainsKey(name))
                    {
                        projects.Add(new ProjectModel(handle, path));
                        if (string.Compare(active, "TRUE", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            projects.SetProjectAsActive(name);
                        }
                    }
                }

                projects.SetFirstProjectAsActiveIfNeed();
            }

            return projects;
        }

        /// <summary>
        /// Saves to the 'W5' file format.
        /// </summary>
        public static bool SaveToW5L(ProjectsCollection collection, ProgrammingModel pm)
        {
            bool success = true;

            XmlWriter writer = null;

            try
            {
                // Any exception from creating or writing, such as a bad path, is caught below and
                // reported as false.
                writer = XmlWriter.Create(pm.GetProjectsListFile());

                writer.WriteStartDocument();
                writer.WriteStartElement(ProjectsListTag);
                writer.WriteAttributeString(ProjectsListVerTag, "1");

                // A null collection still produces a file with an empty LIST element.
                if (collection != null)
                {
                    foreach (var kp in collection)
                    {
                        writer.WriteStartElement(ProjectNodeTag);
                        writer.WriteAttributeString(ProjectNameTag, kp.Value.Name);
                        // The PATH attribute holds the project's Folder, which the loaders pass
                        // back to the ProjectModel constructor.
                        writer.WriteAttributeString(ProjectPathTag, kp.Value.Folder);
                        // This is a reference comparison, so only the exact instance held as
                        // active gets ACTIVE=TRUE; other projects are written with no ACTIVE
                        // attribute.
                        if (kp.Value == collection.ActiveProject)
                        {
                            writer.WriteAttributeString(ProjectActiveTag, "TRUE");
                        }
                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
            }
            catch
            {
                success = false;
            }
            finally
            {
                // Closing in finally releases the file even when writing failed.
                if (writer != null)
                    writer.Close();
            }

            return success;
        }

        #endregion [W5L]
    }

    /// <summary>
    /// Extensions for the projects collection.
    /// </summary>
    public static class ProjectsCollectionHelper
    {
        /// <summary>
        /// Gets the project.
        /// </summary>
        public static ProjectModel GetProject(this ProjectsCollection projects, string name)
        {
            // A null or empty name, or a null collection, gives null instead of throwing.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (projects == null)
            {
                return null;
            }

            // try to find within our collection
            if (!projects.ContainsKey(name))
                return null;

            // The key is found the way ContainsKey finds it, without regard to case.
            return projects[projects.Keys.First(key => string.Compare(key, name, StringComparison.InvariantCultureIgnoreCase) == 0)];
        }

        /// <summary>
        /// Gets the program.
        /// </summary>
        public static ProgramModel GetProgram(this ProjectsCollection projects, ProjectModel project, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (project == null)
            {
                return null;
            }

            if (projects == null)
            {
                return null;
            }

            // The project must be in this collection by name, with case ignored; otherwise the
            // result is null.
            if (!projects.ContainsKey(project.Name))
                return null;

            // A program defined in the project itself wins over any library lookup.
            ProgramModel pm = project.GetProgram(name);
            if (pm != null)
                return pm;

            string libraryProject, libraryFolder;
            // Otherwise ProjectModel.GetProgramSourceLibrary supplies the library project name and
            // folder; false ends the search with null.
            if (!ProjectModel.GetProgramSourceLibrary(project, name, out libraryProject, out libraryFolder))
                return null;

            // The library project must itself be in this collection.
            var ext_pm = projects.GetProject(libraryProject);

            if (ext_pm == null)
                return null;

            // Its Folder must also match the recorded library folder, with case ignored, so a
            // same-named project at another location is not used.
            if (string.Compare(ext_pm.Folder, libraryFolder, StringComparison.InvariantCultureIgnoreCase) != 0)
                return null;

            return ext_pm.GetProgram(name);
        }

        /// <summary>
        /// Gets the Graphic.
        /// </summary>
        public static GraphicModel GetGraphic(this ProjectsCollection projects, ProjectModel project, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (project == null)
            {
                return null;
            }

            if (projects == null)
            {
                return null;
            }


            if (!projects.ContainsKey(project.Name))
                return null;

            // Graphics come only from the project itself, with no library fallback as in
            // GetProgram.
            return project.GetGraphic(name);

        }
    }
}
