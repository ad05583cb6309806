/*
 * Keeps, for each drive target in the current workspace, which drive project is linked to it,
 * along with the name of the active target, and raises events when these links change. State lives
 * in one dictionary keyed by target name. It is filled by the static LoadModel, which deserializes
 * the user-program XML and then rebuilds the dictionary from the per-target folders. SaveModel
 * writes each relationship back into its target folder and then writes the model file with the
 * dictionary left out. Changes to a project link save at once through the change notifier. Other
 * edits only set IsDirty.
 */
namespace SyreLio.DriveProgramming.Model
{
    using SyreLio.Core.Base.Collections;
    using SyreLio.Core.Programs;
    using SyreLio.Target.Model;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using SyreLio.Main.Model;
    using global::Common.Logging;

    [Serializable]
    public class DriveUPModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (DriveUPModel));

        /// <summary>
        /// Set by nearly every mutation and cleared only in SaveModel's finally block, whether or
        /// not the write succeeded.
        /// </summary>
        private bool _isDirty = false;
        private string _activeTargetName = "";
        private bool _loaded = false;
        /// <summary>
        /// Keyed by target name; the key always matches the value's Target when entries are added
        /// by this class.
        /// </summary>
        private SerializableDictionary<string, DriveProjectRelationshipModel> _targetProjectRelationships = null;

        public delegate void DriveProjectRelationsipAdded(DriveProjectRelationshipModel model);
        public event DriveProjectRelationsipAdded OnDriveProjectRelationsipAdded;
        private void InvokeOnDriveProjectRelationsipAdded(DriveProjectRelationshipModel model)
        {
            if (OnDriveProjectRelationsipAdded != null)
                OnDriveProjectRelationsipAdded(model);
        }
        public delegate void DriveProjectRelationsipRemoved(string modelName);
        public event DriveProjectRelationsipRemoved OnDriveProjectRelationsipRemoved;
        private void InvokeOnDriveProjectRelationsipRemoved(string modelName)
        {
            if (OnDriveProjectRelationsipRemoved != null)
                OnDriveProjectRelationsipRemoved(modelName);
        }
        public delegate void DriveProjectRelationsipChanged(TypeOfChanges type, DriveProjectRelationshipModel model);
        public event DriveProjectRelationsipChanged OnDriveProjectRelationsipChanged;
        /// <summary>
        /// Marks the model dirty and saves before notifying, so handlers run after the change has
        /// been written (when IsLoaded is true). Removal and add events do not save.
        /// </summary>
        private void InvokeOnDriveProjectRelationsipChanged(TypeOfChanges type, DriveProjectRelationshipModel model)
        {
            IsDirty = true;
            SaveModel();
            if (OnDriveProjectRelationsipChanged != null)
                OnDriveProjectRelationsipChanged(type, model);
        }
        public delegate void ActiveTargetChanged(string targetName);
        public event ActiveTargetChanged OnActiveTargetChanged;
        public delegate void ModelLoaded(DriveUPModel model);
        public event ModelLoaded OnModelLoaded;

        /// <summary>
        /// Writer settings used only by SaveModel: indented output, newlines written as character
        /// entities, each attribute on its own line, no XML declaration. XmlSerializer calls the
        /// parameterless constructor too, so deserialized instances get the same settings.
        /// </summary>
        XmlWriterSettings settings = new XmlWriterSettings();
        public DriveUPModel()
        {
            _targetProjectRelationships = new SerializableDictionary<string, DriveProjectRelationshipModel>();
            _loaded = false;
            settings.Indent = true;
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.NewLineOnAttributes = true;
            settings.OmitXmlDeclaration = true;
            IsDirty = false;
        }

        [XmlIgnore]
        public bool IsDirty
        {
            get { return _isDirty; }
            private set { _isDirty = value; }
        }

        /// <summary>
        /// Resolves the model file next to the workspace. A directory workspace gets the file
        /// inside it. A file workspace such as ws/proj.ext resolves to ws/UserProgramEnv.xml.
        /// </summary>
        public string GetFilePath()
        {
            string fileName;
            FileInfo fileInfo = new FileInfo(MainModel.Instance.Workspace.Path);
            if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
            {
                fileName = Path.Combine(fileInfo.FullName, "UserProgramEnv.xml");
            }
            else
            {
                fileName = Path.Combine(Path.GetDirectoryName(fileInfo.FullName), "UserProgramEnv.xml");
            }

            return fileName;
        }

        [XmlAttribute]
        public string ActiveTargetName
        {
            get { return _activeTargetName; }
            // Every assignment marks the model dirty and raises OnActiveTargetChanged, even when
            // the value is unchanged. This includes assignment by XmlSerializer during load.
            set
            {
                _activeTargetName = value;
                IsDirty = true;
                if (OnActiveTargetChanged != null)
                    OnActiveTargetChanged(_activeTargetName);
            }
        }

        [XmlIgnore]
        public bool IsLoaded
        {
            get { return _loaded; }
            // Setting true fires OnModelLoaded through AfterLoadModel. Setting false fires
            // nothing.
            private set
            {
                _loaded = value;
                if (_loaded)
                    AfterLoadModel();
            }
        }

        [XmlElement]
        public SerializableDictionary<string, DriveProjectRelationshipModel> TargetProjectRelationships
        {
            get { return _targetProjectRelationships; }
            set { _targetProjectRelationships = value; }
        }

        /// <summary>
        /// A model whose Target key is already present is rejected with false, and its handlers are
        /// not attached. The finally block marks the model dirty on every path, including
        /// rejection. The first target added becomes the active target if none is set.
        /// </summary>
        public bool AddTargetModelToRelationShipCollection(DriveProjectRelationshipModel model)
        {
            try
            {
                if (!TargetProjectRelationships.ContainsKey(model.Target))
                    TargetProjectRelationships.Add(model.Target, model);
                else
                    return false;
                model.OnCompilationTimeChanged += OnCompilationTimeChanged;
                model.OnLoadTimeChanged += OnLoadTimeChanged;
                InvokeOnDriveProjectRelationsipAdded(model);
                if (string.IsNullOrEmpty(ActiveTargetName))
                    ActiveTargetName = model.Target;
                return true;
            }
            finally
            {
                IsDirty = true;
            }
        }

        public bool AddTargetModelToRelationShipCollection(TargetModel target)
        {
            // Only these four target types can hold a drive project. Any other type returns false
            // before the try, so IsDirty stays untouched.
            if (target.TargetType != TargetType.EASComponents &&
                target.TargetType != TargetType.EASPIDLoop &&
                target.TargetType != TargetType.GallerexDrive &&
                target.TargetType != TargetType.Etherviser)
                return false;
            DriveProjectRelationshipModel model = null;
            try
            {
                if (!TargetProjectRelationships.ContainsKey(target.Name))
                {
                    model = new DriveProjectRelationshipModel();
                    model.Target = target.Name;
                    TargetProjectRelationships.Add(target.Name, model);
                }
                else
                {
                    // For an existing entry, the stored model gets the time handlers and may
                    // become the active target, but the call still returns false and raises no
                    // Added event.
                    if (TargetProjectRelationships.TryGetValue(target.Name, out model))
                    {
                        model.OnCompilationTimeChanged += OnCompilationTimeChanged;
                        model.OnLoadTimeChanged += OnLoadTimeChanged;
                        if (string.IsNullOrEmpty(ActiveTargetName))
                            ActiveTargetName = target.Name;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
                return false;
            }
            finally
            {
                IsDirty = true;
            }
            // Reached only for a newly created entry, because every other path has already
            // returned inside the try.
            model.OnCompilationTimeChanged += OnCompilationTimeChanged;
            model.OnLoadTimeChanged += OnLoadTimeChanged;

            InvokeOnDriveProjectRelationsipAdded(model);
            if (string.IsNullOrEmpty(ActiveTargetName))
                ActiveTargetName = target.Name;
            return true;
        }

        /// <summary>
        /// Detaches handlers from every entry before clearing. No Removed events are raised, and
        /// ActiveTargetName is left as it was.
        /// </summary>
        public void ClearModel()
        {
            foreach (var pair in TargetProjectRelationships)
            {
                ClearSubscriptionBeforeRemove(pair.Key);
            }
            TargetProjectRelationships.Clear();
            IsDirty = true;
        }

        /// <summary>
        /// Returns false, after logging, when the target is unknown. The handlers are detached
        /// before the entry is removed, so the removed model no longer calls back into this
        /// instance. ActiveTargetName is not changed even if it named the removed target.
        /// </summary>
        public bool RemoveTargetModelFromRelationShipCollection(string targetName)
        {
            if (!RelationShipCollectionIsNullOrNotContentTargetModel(targetName))
                return false;
            ClearSubscriptionBeforeRemove(targetName);
            var returnValue = TargetProjectRelationships.Remove(targetName);
            if (returnValue)
                InvokeOnDriveProjectRelationsipRemoved(targetName);
            IsDirty = true;
            return returnValue;
        }

        /// <summary>
        /// Returns true only when the collection exists and contains targetName. Callers continue
        /// only on true, and each failure is logged.
        /// </summary>
        private bool RelationShipCollectionIsNullOrNotContentTargetModel(string targetName)
        {
            if (TargetProjectRelationships == null)
            {
                log.Error("Null value of Relationship collection");
                return false;
            }
            if (!TargetProjectRelationships.ContainsKey(targetName))
            {
                log.Error("key " + targetName + " not exist in Relationship collection ");
                return false;
            }
            return true;
        }

        private void ClearSubscriptionBeforeRemove(string targetName)
        {
            if (TargetProjectRelationships == null)
            {
                log.Error("Null value of Relationship collection");
                return;
            }
            if (TargetProjectRelationships.ContainsKey(targetName))
            {
                DriveProjectRelationshipModel model;
                TargetProjectRelationships.TryGetValue(targetName, out model);
                if (model != null)
                {
                    model.OnLoadTimeChanged -= OnLoadTimeChanged;
                    model.OnCompilationTimeChanged -= OnCompilationTimeChanged;
                }
            }
        }

        /// <summary>
        /// An existing entry just gets the new project. A missing entry is created only if the
        /// workspace resolves targetName to a single-axis target; otherwise null is returned and
        /// nothing is added. Both paths report TypeOfChanges.change, which saves. The new entry
        /// raises no Added event and gets no time handlers.
        /// </summary>
        public DriveProjectRelationshipModel LinkProjectToTarget(string targetName, LinkToDriveProjectModel project)
        {
            if (string.IsNullOrEmpty(targetName))
            {
                log.Error("target name is empty");
                return null;
            }
            DriveProjectRelationshipModel model = null;
            if (TargetProjectRelationships.TryGetValue(targetName, out model))
            {
                model.Project = project;
                InvokeOnDriveProjectRelationsipChanged(TypeOfChanges.change, model);
            }
            else
            {
                TargetModel target = MainModel.Instance.Workspace.Targets.GetSingleAxisTargetByName(targetName);
                if (target != null)
                {
                    model = new DriveProjectRelationshipModel();
                    TargetProjectRelationships.Add(targetName, model);
                    model.Project = project;
                    model.Target = target.Name;
                    InvokeOnDriveProjectRelationsipChanged(TypeOfChanges.change, model);
                }
            }
            IsDirty = true;
            return model;
        }

        /// <summary>
        /// Matches on ProjectName only, ignoring ProjectID. Returns null rather than an empty list
        /// when no target links to the project.
        /// </summary>
        public List<string> WhoHasLinkTo(LinkToDriveProjectModel link)
        {
            var models = new List<string>();
            foreach (var pair in TargetProjectRelationships)
            {
                if (pair.Value != null && pair.Value.Project != null && pair.Value.Project.ProjectName == link.ProjectName)
                    models.Add(pair.Key);
            }
            if (models.Count == 0)
                return null;
            return models;
        }

        /// <summary>
        /// Clears the link only when both ProjectID and ProjectName match the given project. The
        /// match path saves through the change notifier. A mismatch only sets IsDirty and returns
        /// false.
        /// </summary>
        public bool RemoveProjectToRelationShipFromCollection(string targetName, LinkToDriveProjectModel project)
        {
            if (!RelationShipCollectionIsNullOrNotContentTargetModel(targetName))
                return false;
            DriveProjectRelationshipModel model = null;
            if (TargetProjectRelationships.TryGetValue(targetName, out model) && model!= null && model.Project != null &&
                model.Project.ProjectID == project.ProjectID && model.Project.ProjectName == project.ProjectName)
            {
                model.Project = null;
                InvokeOnDriveProjectRelationsipChanged(TypeOfChanges.remove, model);
                return true;
            }
            IsDirty = true;
            return false;
        }

        /// <summary>
        /// Unlike RemoveProjectToRelationShipFromCollection, this clears whatever project is
        /// linked, without comparing identity. It returns false when the target has no project.
        /// </summary>
        public bool UnlinkProjectFromTarget(string targetName)
        {
            if (!RelationShipCollectionIsNullOrNotContentTargetModel(targetName))
                return false;
            DriveProjectRelationshipModel model = null;
            if (TargetProjectRelationships.TryGetValue(targetName, out model) && model != null && model.Project != null)
            {
                model.Project = null;
                IsDirty = true;
                InvokeOnDriveProjectRelationsipChanged(TypeOfChanges.remove, model);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns true and a usable model when the file is missing, building a fresh model from
        /// the target folders. It returns false when reading fails; model is then null if
        /// deserialization itself threw.
        /// </summary>
        public static bool LoadModel(string filePath, out DriveUPModel model)
        {
            model = null;
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                using (XmlReader xmlReader = XmlReader.Create(filePath))
                {
                    try
                    {
                        // The relationship and link types are passed as extra types so the
                        // serializer can handle the dictionary's values.
                        XmlSerializer deserializer = new XmlSerializer(typeof(DriveUPModel), new Type[] { typeof(DriveProjectRelationshipModel), typeof(LinkToDriveProjectModel) });
                        model = (DriveUPModel)deserializer.Deserialize(xmlReader);
                        // On this path OnModelLoaded fires here, before the finally block rebuilds
                        // TargetProjectRelationships from the target folders. Handlers therefore
                        // see the dictionary as deserialized, not as rebuilt.
                        model.IsLoaded = true;
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("Exception in DriveUPModel.LoadModel({0})", filePath), ex);
                        return false;
                    }
                    finally
                    {
                        xmlReader.Close();
                        if (model != null)
                            model.LoadModel();
                    }
                }
            }
            else
            {
                if (model == null)
                    model = new DriveUPModel();
                // Here the folders are read before IsLoaded is set, so OnModelLoaded handlers see
                // the rebuilt dictionary.
                model.LoadModel();
                model.IsLoaded = true;
            }
            return true;
        }

        /// <summary>
        /// Takes the other model's dictionary instance itself, not a copy, so both models then
        /// share the same entries. The relationships are assigned first, so the ActiveTargetChanged
        /// and OnModelLoaded handlers raised by the next two setters already see them.
        /// </summary>
        public void CopyModel(DriveUPModel model)
        {
            TargetProjectRelationships = model.TargetProjectRelationships;
            ActiveTargetName = model.ActiveTargetName;
            IsLoaded = model.IsLoaded;
        }

        public void AfterLoadModel()
        {
            if (OnModelLoaded != null)
                OnModelLoaded(this);
        }

        /// <summary>
        /// Returns null when the target has no entry.
        /// </summary>
        public DriveProjectRelationshipModel GetModelByTargetName(string targetName)
        {
            DriveProjectRelationshipModel model = null;
            TargetProjectRelationships.TryGetValue(targetName, out model);
            return model;

        }

        /// <summary>
        /// Returns false and leaves the dictionary untouched when the targets path is empty or does
        /// not exist. Otherwise it clears the dictionary. Only direct-access drives with a folder
        /// under the targets path get an entry, for example basePath/Axis1 for a target named
        /// Axis1. No time handlers are attached here.
        /// </summary>
        private bool LoadModel()
        {
            string basePath = DriveProgrammingUtils.GetTargetsPath();
            log.Debug(string.Format("LoadModel basePath = {0}", basePath));
            if (!string.IsNullOrEmpty(basePath))
            {

                DirectoryInfo basePathInfo = new DirectoryInfo(basePath);
                if (basePathInfo.Exists)
                {
                    TargetProjectRelationships.Clear();
                    // With no targets in the workspace, the dictionary stays empty and the call
                    // still reports success.
                    if (MainModel.Instance.Workspace.Targets == null)
                        return true;
                    var tempTargetCollection = new TargetModelsCollection();
                    MainModel.Instance.Workspace.Targets.GetDirectAccessDrives(ref tempTargetCollection);
                    {
                        foreach (var target in tempTargetCollection)
                        {
                            if (target != null)
                            {
                                var targetPath = Path.Combine(basePath, target.Name);
                                log.Debug(string.Format("LoadModel for target = {0}, TargetFolder='{1}'", target.Name, targetPath));
                                if (Directory.Exists(targetPath))
                                {
                                    string targetFolderName = targetPath;
                                    DriveProjectRelationshipModel model = DriveProjectRelationshipModel.Load(targetFolderName);
                                    // A folder that yields no stored relationship still gets a
                                    // fresh entry, so every target folder is represented.
                                    if (model == null)
                                    {
                                        model = new DriveProjectRelationshipModel();
                                        model.Target = target.Name;
                                    }
                                    else
                                    {
                                        // The key always comes from the workspace target's name,
                                        // so a stored Target that differs is overwritten to match
                                        // its folder.
                                        if (model.Target != target.Name)
                                        {
                                            model.Target = target.Name;
                                        }
                                    }
                                    TargetProjectRelationships.Add(model.Target, model);

                                }
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes nothing and returns true unless the model is both dirty and loaded. When it does
        /// write, the per-target files are written first, then the model file. The finally block
        /// restores the dictionary and clears IsDirty on every exit from the try.
        /// </summary>
        public bool SaveModel()
        {
            // Holds the dictionary so it can be put back after being nulled for serialization.
            SerializableDictionary<string, DriveProjectRelationshipModel> copy = TargetProjectRelationships;
            if (IsDirty && IsLoaded)
            {
                try
                {
                    SaveProjectRelationship();
                    string filePath = DriveProgrammingUtils.GetUserProgramPath();
                    if (string.IsNullOrEmpty(filePath))
                        return false;
                    XmlSerializer serializer;
                    try
                    {
                        serializer = new XmlSerializer(typeof(DriveUPModel), new Type[] { typeof(DriveProjectRelationshipModel), typeof(LinkToDriveProjectModel) });
                        using (XmlWriter xmlWriter = XmlWriter.Create(filePath, settings))
                        {

                            // Nulled so the serializer leaves the relationships out of this file;
                            // they are kept in the per-target folders instead.
                            TargetProjectRelationships = null;
                            serializer.Serialize(xmlWriter, this);
                            xmlWriter.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("Error in SaveMovel\n{0}", ex));
                        return false;
                    }
                    return true;
                }
                catch (UnauthorizedAccessException ex)
                {
                    log.Error(ex.ToString());
                    return false;
                }
                finally
                {
                    TargetProjectRelationships = copy;
                    IsDirty = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing when the workspace has no path. Relations whose target no longer resolves
        /// to a single-axis target are skipped. A missing folder is created before saving. Each
        /// relation has its own try, so one failure is logged and the rest are still saved.
        /// </summary>
        private void SaveProjectRelationship()
        {
            log.Debug("SaveProjectRelationship");
            string workspaceBasePath = MainModel.Instance.Workspace.Path;
            if (!string.IsNullOrEmpty(workspaceBasePath))
            {
                string targetsPath = DriveProgrammingUtils.GetTargetsPath();
                foreach (DriveProjectRelationshipModel relation in TargetProjectRelationships.Values)
                {
                    try
                    {
                        TargetModel model = MainModel.Instance.Workspace.Targets.GetSingleAxisTargetByName(relation.Target);
                        if (model != null)
                        {
                            var targetPath = Path.Combine(targetsPath, relation.Target);
                            if (Directory.Exists(targetPath))
                            {
                                relation.Save(targetPath);
                            }
                            else
                            {
                                Directory.CreateDirectory(targetPath);
                                relation.Save(targetPath);
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("Error Saving target Relationship\n{0}", ex.ToString()));
                    }

                }
            }
        }

        /// <summary>
        /// Attached to each relationship's compilation-time event by the add methods and detached
        /// in ClearSubscriptionBeforeRemove.
        /// </summary>
        private void OnCompilationTimeChanged(DriveProjectRelationshipModel model, DateTime time)
        {

        }

        /// <summary>
        /// Attached to each relationship's load-time event alongside OnCompilationTimeChanged, and
        /// detached with it.
        /// </summary>
        private void OnLoadTimeChanged(DriveProjectRelationshipModel model, DateTime time)
        {
        }
    }
}
