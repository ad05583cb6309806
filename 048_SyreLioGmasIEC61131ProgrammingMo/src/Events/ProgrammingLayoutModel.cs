using System;
using System.Collections.Generic;
using System.Globalization;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Helper.XML;

#pragma warning disable 618

namespace SyreLio.GmasIEC61131Programming.Model.Events
{
    /// <summary>
    /// GmasIEC61131Programming Editor Layouts.
    /// </summary>
    public class ProgrammingLayoutModel
    {
        #region Public Members

        /// <summary>
        /// Output bottom and top area Splitter distance (bottom area distance) tag value.
        /// </summary>
        public const string OutputSplitterDistanceTag = "@OutputSplitterDistance";

        /// <summary>
        /// Output bottom and top inner area Splitter distance (bottom area distance) tag value.
        /// </summary>
        public const string OutputSplitterDistanceInnerTag = "@OutputSplitterDistanceInner";

        /// <summary>
        /// Editor top and bottom area Splitter distance (top area distance) tag value.
        /// </summary>
        public const string EditorSplitterDistanceTag = "@EditorSplitterDistance";

        /// <summary>
        /// Project or Profile Setup Dictionary Selected Item tag value.
        /// </summary>
        public const string DictionaryTag = "@Dictionary";

        /// <summary>
        /// Project or Profile Setup GlobalDefines Selected Item tag value.
        /// </summary>
        public const string GlobalDefinesTag = "@GlobalDefines";

        /// <summary>
        /// Project Setup Profiles Selected Item tag value.
        /// </summary>
        public const string ProfilesTag = "@Profiles";

        /// <summary>
        /// Project or Profile Setup Datatypes Selected Item tag value.
        /// </summary>
        public const string DataTypesTag = "@DataTypes";

        /// <summary>
        /// Editor Open Tabs Selected Item tag value.
        /// </summary>
        public const string SelectedTabIndexTag = "@SelectedTabIndex";

        /// <summary>
        /// Output Window Selected Tab Index tag value.
        /// </summary>
        public const string SelectedOutputTabIndexTag = "@SelectedOutputTabIndex";

        /// <summary>
        /// Output Window Selected Target tag value.
        /// </summary>
        public const string SelectedTargetTag = "@SelectedTarget";

        /// <summary>
        /// Path value.
        /// </summary>
        public const string PathTag = "[Path]";

        /// <summary>
        /// Layout value.
        /// </summary>
        public const string LayoutTag = "[Layout]";
        
        /// <summary>
        /// Main Splitter Distance value.
        /// </summary>
        public const string MainSplitterDistanceTag = "[MainSplitterDistance]";

        /// <summary>
        /// Auxiliary Splitter Distance value.
        /// </summary>
        public const string AuxiliarySplitterDistanceTag = "[AuxiliarySplitterDistance]";

        /// <summary>
        /// Auxiliary Top Tab Index value.
        /// </summary>
        public const string AuxiliaryTopTabIndexTag = "[AuxiliaryTopTabIndex]";

        /// <summary>
        /// Auxiliary Bottom Tab Index value.
        /// </summary>
        public const string AuxiliaryBottomTabIndexTag = "[AuxiliaryBottomTabIndex]";

        /// <summary>
        /// SFC Level-2 Shortcount Qualifier Mode value.
        /// </summary>
        public const string SfcLevelTwoQualifierModeTag = "[SfcLevelTwoQualifierMode]";

        /// <summary>
        /// SFC Level-2 Splitter Distance value.
        /// </summary>
        public const string SfcLevelTwoSplitterDistanceTag = "[SfcLevelTwoSplitterDistance]";
        /// <summary>
        /// SFC Level-2 inner Splitter Distance value.
        /// </summary>
        public const string SfcLevelTwoSplitterDistanceInnerTag = "[SfcLevelTwoSplitterDistanceInner]";

        /// <summary>
        /// SFC Level-2 Shortcount Step1 object value.
        /// </summary>
        public const string SfcLevelTwoStep1RefTag = "[SfcLevelTwoStep1Ref]";

        /// <summary>
        /// SFC Level-2 Shortcount Qualifier Step2 object.
        /// </summary>
        public const string SfcLevelTwoStep2RefTag = "[SfcLevelTwoStep2Ref]";

        /// <summary>
        /// SFC Level-2 Shortcount Qualifier Transition1 object.
        /// </summary>
        public const string SfcLevelTwoTransition1RefTag = "[SfcLevelTwoTransition1Ref]";

        /// <summary>
        /// SFC Level-2 Shortcount Qualifier Transition2 object.
        /// </summary>
        public const string SfcLevelTwoTransition2RefTag = "[SfcLevelTwoTransition2Ref]";

        /// <summary>
        /// SFC Level-2 Shortcount Qualifier Qualifier1 object.
        /// </summary>
        public const string SfcLevelTwoQualifier1Tag = "[SfcLevelTwoQualifier1]";

        /// <summary>
        /// SFC Level-2 Shortcount Qualifier Qualifier2 object.
        /// </summary>
        public const string SfcLevelTwoQualifier2Tag = "[SfcLevelTwoQualifier2]";


        /// <summary>
        /// Default Output Splitter Distance bottom area layout.
        /// </summary>
        public const double DefOutputSplitterDistance = 0.75d;

        /// <summary>
        /// Default Output Splitter Distance bottom and top inner area layout.
        /// </summary>
        public const double DefOutputSplitterDistanceInner = 0.75d;

        /// <summary>
        /// Default Editor Splitter Distance layout.
        /// </summary>
        public const double DefEditorSplitterDistance = 0.75d;

        /// <summary>
        /// Default Main Splitter Distance layout.
        /// </summary>
        public const double DefMainSplitterDistance = 0.75d;

        /// <summary>
        /// Default Auxiliary Splitter Distance layout.
        /// </summary>
        public const double DefAuxiliarySplitterDistance = 0.5d;

        /// <summary>
        /// Return Sub item [Tag] string if exist.
        /// </summary>
        /// <param name="value">The input string.</param>
        /// <param name="tag">The tag string.</param>
        public static string GetSubItem(string value, string tag)
        {
            // A null or empty value or tag always yields an empty string, so every typed reader
            // below falls back to its default.
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(tag))
            {
                return string.Empty;
            }

            // The sub item is the text between the first and last occurrence of the tag, matched
            // ignoring case. For "[Path]C:\a.st[Path]" and tag "[Path]", st is 0, en is 15 and len
            // is 15 - 0 - 6 = 9, giving "C:\a.st".
            int st = value.IndexOf(tag, StringComparison.InvariantCultureIgnoreCase);
            int en = value.LastIndexOf(tag, StringComparison.InvariantCultureIgnoreCase);
            int len = en - st - tag.Length;
            // A single occurrence makes st equal en, so len is negative and nothing is returned;
            // len of zero means nothing lies between two tags. With three or more occurrences the
            // result spans from the first to the last and includes the middle tags.
            if (st != -1 && en != -1 && len > 0)
            {
                return value.Substring(st + tag.Length, len);
            }

            return string.Empty;
        }

        /// <summary>
        /// Return path string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static string GetSubItemPath(string value)
        {
            // A value with no [Path] markers is taken as a plain path, so untagged entries still
            // resolve.
            string s = GetSubItem(value, PathTag);
            if (!string.IsNullOrEmpty(s))
            {
                return s;
            }

            return value;
        }

        /// <summary>
        /// Return layout Layout string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static uint GetSubItemLayout(string value)
        {
            uint assemblyInView;

            // A missing, empty or non-numeric [Layout] sub item gives 3, not 0.
            if (!uint.TryParse(GetSubItem(value, LayoutTag), out assemblyInView))
            {
                return 3;
            }

            return assemblyInView;
        }

        /// <summary>
        /// Return layout MainSplitterDistance string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static double GetSubItemMainSplitterDistance(string value)
        {
            double v;

            // This parse uses the current culture, unlike the invariant-culture parses of the "@"
            // entries below, so a "0.5" written by another culture may not read back.
            if (!double.TryParse(GetSubItem(value, MainSplitterDistanceTag), out v))
            {
                return DefMainSplitterDistance;
            }

            return v;
        }

        /// <summary>
        /// Return layout AuxiliarySplitterDistance string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static double GetSubItemAuxiliarySplitterDistance(string value)
        {
            double v;

            if (!double.TryParse(GetSubItem(value, AuxiliarySplitterDistanceTag), out v))
            {
                return DefAuxiliarySplitterDistance;
            }

            return v;
        }

        /// <summary>
        /// Return layout AuxiliaryTopTabIndex string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static int GetSubItemAuxiliaryTopTabIndex(string value)
        {
            int v;

            if (!int.TryParse(GetSubItem(value, AuxiliaryTopTabIndexTag), out v))
            {
                return 0;
            }

            return v;
        }

        /// <summary>
        /// Return layout AuxiliaryBottomTabIndex string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static int GetSubItemAuxiliaryBottomTabIndex(string value)
        {
            int v;

            if (!int.TryParse(GetSubItem(value, AuxiliaryBottomTabIndexTag), out v))
            {
                return 0;
            }

            return v;
        }

        /// <summary>
        /// Return layout SfcLevelTwoQualifierMode string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static int GetSubItemSfcLevelTwoQualifierMode(string value)
        {
            int v;

            if (!int.TryParse(GetSubItem(value, SfcLevelTwoQualifierModeTag), out v))
            {
                return 0;
            }

            return v;
        }

        /// <summary>
        /// Return layout SfcLevelTwoSplitterDistance string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static double GetSubItemSfcLevelTwoSplitterDistance(string value)
        {
            double v;

            if (!double.TryParse(GetSubItem(value, SfcLevelTwoSplitterDistanceTag), out v))
            {
                // The SFC splitter fallbacks are 50, while the other splitter defaults are
                // fractions such as 0.75 and 0.5.
                return 50;
            }

            return v;
        }

        /// <summary>
        /// Return layout SfcLevelTwoSplitterDistanceInner string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static double GetSubItemSfcLevelTwoSplitterDistanceInner(string value)
        {
            double v;

            if (!double.TryParse(GetSubItem(value, SfcLevelTwoSplitterDistanceInnerTag), out v))
            {
                return 50;
            }

            return v;
        }

        /// <summary>
        /// Return layout SfcLevelTwoStep1Reference string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static int GetSubItemSfcLevelTwoStep1Reference(string value)
        {
            int v;

            if (!int.TryParse(GetSubItem(value, SfcLevelTwoStep1RefTag), out v))
            {
                return 0;
            }

            return v;
        }

        /// <summary>
        /// Return layout SfcLevelTwoStep2Reference string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static int GetSubItemSfcLevelTwoStep2Reference(string value)
        {
            int v;

            if (!int.TryParse(GetSubItem(value, SfcLevelTwoStep2RefTag), out v))
            {
                return 0;
            }

            return v;
        }

        /// <summary>
        /// Return layout SfcLevelTwoTransition1Reference string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static int GetSubItemSfcLevelTwoTransition1Reference(string value)
        {
            int v;

            if (!int.TryParse(GetSubItem(value, SfcLevelTwoTransition1RefTag), out v))
            {
                return 0;
            }

            return v;
        }

        /// <summary>
        /// Return layout SfcLevelTwoTransition2Reference string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static int GetSubItemSfcLevelTwoTransition2Reference(string value)
        {
            int v;

            if (!int.TryParse(GetSubItem(value, SfcLevelTwoTransition2RefTag), out v))
            {
                return 0;
            }

            return v;
        }

        /// <summary>
        /// Return layout SfcLevelTwoQualifier1 string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static int GetSubItemSfcLevelTwoQualifier1(string value)
        {
            int v;

            if (!int.TryParse(GetSubItem(value, SfcLevelTwoQualifier1Tag), out v))
            {
                return 0;
            }

            return v;
        }

        /// <summary>
        /// Return layout SfcLevelTwoQualifier2 string.
        /// </summary>
        /// <param name="value">The input string.</param>
        public static int GetSubItemSfcLevelTwoQualifier2(string value)
        {
            int v;

            if (!int.TryParse(GetSubItem(value, SfcLevelTwoQualifier2Tag), out v))
            {
                return 0;
            }

            return v;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pm">Programming model object.</param>
        /// <param name="allowAutoSave">Is allow automatic save.</param>
        public ProgrammingLayoutModel(ProgrammingModel pm, bool allowAutoSave = false)
        {
            // The auto-save flag is set before loading, though loading itself never saves.
            AllowAutoSave = allowAutoSave;
            ProgrammingModel = pm;
            // With a null model nothing is loaded and LayoutParameters stays null, so every setter
            // below returns without storing anything.
            if (pm != null)
            {
                LoadLayoutParameters();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Return project by name.
        /// </summary>
        public ProjectModel GetProjectByName(string projectName)
        {
            if (ProgrammingModel == null || ProgrammingModel.Projects == null)
            {
                return null;
            }

            if (!ProgrammingModel.Projects.ContainsKey(projectName))
            {
                return null;
            }

            return ProgrammingModel.Projects.GetProject(projectName);
        }

        /// <summary>
        /// Return project by property.
        /// </summary>
        public ProjectModel GetProjectByProperty(KeyValuePair<string, string> pair)
        {
            // Keys starting with '@' are global editor settings, not project entries. An empty key
            // throws here, because pair.Key[0] is read before any length check.
            if (pair.Key[0] == '@')
            {
                return null;
            }

            // Project entries are keyed "Project.Item". The project name is the text before the
            // first dot; a key with no dot, or one starting with a dot, is used whole.
            int index = pair.Key.IndexOf('.');
            string projectName = index > 0 ? pair.Key.Substring(0, index) : pair.Key;

            return GetProjectByName(projectName);
        }

        /// <summary>
        /// Return program by property.
        /// </summary>
        public ProgramModel GetProgramByProperty(KeyValuePair<string, string> pair)
        {
            ProjectModel project = GetProjectByProperty(pair);
            if (project != null)
            {
                // Programs are looked up by file name without extension, graphics below by file
                // name with extension.
                return project.GetProgram(System.IO.Path.GetFileNameWithoutExtension(GetSubItemPath(pair.Value)));
            }

            return null;
        }

        /// <summary>
        /// Return graphic by property.
        /// </summary>
        public GraphicModel GetGraphicByProperty(KeyValuePair<string, string> pair)
        {
            ProjectModel project = GetProjectByProperty(pair);
            if (project != null)
            {
                return project.GetGraphic(System.IO.Path.GetFileName(GetSubItemPath(pair.Value)));
            }

            return null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Return or set the Programming model object.
        /// </summary>
        public ProgrammingModel ProgrammingModel { get; set; }

        /// <summary>
        /// Return or Set the Layout Parameters dictionary.
        /// </summary>
        public SerializableDictionary<string, string> LayoutParameters { get; set; }

        /// <summary>
        /// Get or set an element by a key.
        /// </summary>
        /// <param name="key">The key.</param>
        public string this[string key]
        {
            get { return GetLayoutParameter(key); }
            set { SetLayoutParameter(key, value); }
        }

        /// <summary>
        /// Return the number of Layout Parameters.
        /// </summary>
        public int LayoutParametersCount
        {
            get
            {
                return LayoutParameters == null ? 0 : LayoutParameters.Count;
            }
        }

        /// <summary>
        /// Return GmasIEC61131Programming Layout file path.
        /// </summary>
        public string LayoutParametersFile
        {
            get
            {
                if (ProgrammingModel == null)
                {
                    return string.Empty;
                }

                // Workspace is dereferenced without a null check whenever a model is present.
                string workspaceConfigPath = ProgrammingModel.Workspace.GetConfigurationFolder(true);
                if (!string.IsNullOrEmpty(workspaceConfigPath))
                {
                    return FileHelper.CombineFolders(workspaceConfigPath, "GmasIEC61131ProgrammingLayout.xml");
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Return or Set a value indicating if Automatic Save is enabled for the System Setup.
        /// </summary>
        public bool AllowAutoSave { get; set; }
        #endregion

        #region Private Methods

        /// <summary>
        /// Load GmasIEC61131Programming Layout parameters data.
        /// </summary>
        public void LoadLayoutParameters()
        {
            if (ProgrammingModel == null)
            {
                return;
            }

            // All reads and writes of the dictionary from this class lock on the shared
            // ProgrammingModel instance.
            lock (ProgrammingModel)
            {
                if (System.IO.File.Exists(LayoutParametersFile))
                {
                    LayoutParameters = XmlSerializationHelper<SerializableDictionary<string, string>>.DeserializeObject(LayoutParametersFile);
                    // A file that exists but deserializes to null falls back to defaults, just
                    // like a missing file.
                    if (LayoutParameters == null)
                    {
                        LayoutParameters = GetDefaultLayoutParameters();
                    }
                }
                else
                {
                    LayoutParameters = GetDefaultLayoutParameters();
                }
            }
        }

        /// <summary>
        /// Get default GmasIEC61131Programming Layout parameters collection.
        /// </summary>
        private SerializableDictionary<string, string> GetDefaultLayoutParameters()
        {
            // Only the three "@" splitter entries get defaults; every other key stays absent until
            // set.
            SerializableDictionary<string, string> layoutParams = new SerializableDictionary<string, string>();

            layoutParams.Add(EditorSplitterDistanceTag, DefEditorSplitterDistance.ToString(CultureInfo.InvariantCulture));
            layoutParams.Add(OutputSplitterDistanceTag, DefOutputSplitterDistance.ToString(CultureInfo.InvariantCulture));
            layoutParams.Add(OutputSplitterDistanceInnerTag, DefOutputSplitterDistanceInner.ToString(CultureInfo.InvariantCulture));

            return layoutParams;
        }

        /// <summary>
        /// Save a GmasIEC61131Programming Layout parameters collection to a file.
        /// </summary>
        public void SaveLayoutParameters()
        {
            if (ProgrammingModel == null)
            {
                return;
            }

            lock (ProgrammingModel)
            {
                if (string.IsNullOrWhiteSpace(LayoutParametersFile))
                {
                    return;
                }

                // An empty dictionary is never written, so after ClearLayoutParameters the old
                // file stays on disk and is loaded again next time.
                if (LayoutParameters == null || LayoutParameters.Count == 0)
                {
                    return;
                }

                XmlSerializationHelper<SerializableDictionary<string, string>>.SerializeObject(LayoutParameters, LayoutParametersFile);
            }
        }

        /// <summary>
        /// Clear all GmasIEC61131Programming Layout parameters.
        /// </summary>
        public void ClearLayoutParameters()
        {
            if (ProgrammingModel == null)
            {
                return;
            }

            lock (ProgrammingModel)
            {
                if (LayoutParameters == null)
                {
                    return;
                }

                // With auto-save on, the Save call below returns early on the now empty
                // dictionary, so nothing is written.
                LayoutParameters.Clear();
                if (AllowAutoSave)
                {
                    SaveLayoutParameters();
                }
            }
        }

        /// <summary>
        /// Return a value indicating if Layout Parameters are available for the specific key.
        /// </summary>
        /// <param name="key">The key to check.</param>
        public bool ContainsLayoutParameter(string key)
        {
            return LayoutParameters != null && LayoutParameters.ContainsKey(key);
        }

        /// <summary>
        /// Return a GmasIEC61131Programming Layout parameter value by key.
        /// </summary>
        /// <param name="key">The key of the element to get.</param>
        public string GetLayoutParameter(string key)
        {
            if (ContainsLayoutParameter(key))
            {
                return LayoutParameters[key];
            }

            return string.Empty;
        }

        /// <summary>
        /// Set a GmasIEC61131Programming Layout parameter by key.
        /// </summary>
        /// <param name="key">The key of the element to set.</param>
        /// <param name="value">The value of the element to set.</param>
        public void SetLayoutParameter(string key, string value)
        {
            if (ProgrammingModel == null)
            {
                return;
            }

            lock (ProgrammingModel)
            {
                if (LayoutParameters == null)
                {
                    return;
                }

                // Re-adding an existing key overwrites it instead of throwing on a duplicate.
                if (LayoutParameters.ContainsKey(key))
                {
                    LayoutParameters[key] = value;
                }
                else
                {
                    LayoutParameters.Add(key, value);
                }

                // With auto-save on, every single set serializes the whole dictionary to disk.
                if (AllowAutoSave)
                {
                    SaveLayoutParameters();
                }
            }
        }

        /// <summary>
        /// Remove a GmasIEC61131Programming Layout parameter by key.
        /// </summary>
        /// <param name="key">The key of the element to remove.</param>
        public void RemoveLayoutParameter(string key)
        {
            if (ProgrammingModel == null)
            {
                return;
            }

            lock (ProgrammingModel)
            {
                if (!ContainsLayoutParameter(key))
                {
                    return;
                }

                LayoutParameters.Remove(key);
                if (AllowAutoSave)
                {
                    SaveLayoutParameters();
                }
            }
        }

        /// <summary>
        /// Insert a Editor Splitter Distance data parameter.
        /// </summary>
        /// <param name="value">Editor Splitter Distance value.</param>
        public void InsertEditorSplitterDistanceData(double value)
        {
            SetLayoutParameter(EditorSplitterDistanceTag, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Remove a Editor Splitter Distance data parameter.
        /// </summary>
        public void RemoveEditorSplitterDistanceData()
        {
            RemoveLayoutParameter(EditorSplitterDistanceTag);
        }

        /// <summary>
        /// Get a Editor Splitter Distance data parameter.
        /// </summary>
        public double GetEditorSplitterDistanceData()
        {
            string s = GetLayoutParameter(EditorSplitterDistanceTag);
            // Stored values are written with the invariant culture and read back the same way.
            // Text that is present but not numeric throws instead of falling back to the default.
            return !string.IsNullOrWhiteSpace(s) ? double.Parse(s, CultureInfo.InvariantCulture) : DefEditorSplitterDistance;
        }

        /// <summary>
        /// Insert a Output Splitter Distance bottom area data parameter.
        /// </summary>
        /// <param name="value">Output Splitter Distance bottom area data value.</param>
        public void InsertOutputSplitterDistanceData(double value)
        {
            SetLayoutParameter(OutputSplitterDistanceTag, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Remove a Output Splitter Distance bottom area data parameter.
        /// </summary>
        public void RemoveOutputSplitterDistanceData()
        {
            RemoveLayoutParameter(OutputSplitterDistanceTag);
        }

        /// <summary>
        /// Get a Output Splitter Distance bottom area data parameter.
        /// </summary>
        public double GetOutputSplitterDistanceData()
        {
            string s = GetLayoutParameter(OutputSplitterDistanceTag);
            return !string.IsNullOrWhiteSpace(s) ? double.Parse(s, CultureInfo.InvariantCulture) : DefOutputSplitterDistance;
        }

        /// <summary>
        /// Insert a Output Splitter Distance inner bottom and top area data parameter.
        /// </summary>
        /// <param name="value">Output Splitter Distance inner bottom and top area data value.</param>
        public void InsertOutputSplitterDistanceInnerData(double value)
        {
            SetLayoutParameter(OutputSplitterDistanceInnerTag, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Remove a Output Splitter Distance inner bottom and top area data parameter.
        /// </summary>
        public void RemoveOutputSplitterDistanceInnerData()
        {
            RemoveLayoutParameter(OutputSplitterDistanceInnerTag);
        }

        /// <summary>
        /// Get a Output Splitter Distance inner bottom and top area data parameter.
        /// </summary>
        public double GetOutputSplitterDistanceInnerData()
        {
            string s = GetLayoutParameter(OutputSplitterDistanceInnerTag);
            return !string.IsNullOrWhiteSpace(s) ? double.Parse(s, CultureInfo.InvariantCulture) : DefOutputSplitterDistanceInner;
        }

        /// <summary>
        /// Insert a Selected Tab Index data parameter.
        /// </summary>
        /// <param name="value">Selected Tab Index data value.</param>
        public void InsertSelectedTabIndexData(int value)
        {
            SetLayoutParameter(SelectedTabIndexTag, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Remove a Selected Tab Index data parameter.
        /// </summary>
        public void RemoveSelectedTabIndexData()
        {
            RemoveLayoutParameter(SelectedTabIndexTag);
        }

        /// <summary>
        /// Get a Selected Tab Index data parameter.
        /// </summary>
        public int GetSelectedTabIndexData()
        {
            string s = GetLayoutParameter(SelectedTabIndexTag);
            // Missing entries give 0 and negative stored values are clamped to 0. Non-numeric text
            // throws.
            if (string.IsNullOrWhiteSpace(s))
            {
                return 0;
            }

            int index = int.Parse(s, CultureInfo.InvariantCulture);
            return index < 0 ? 0 : index;
        }

        /// <summary>
        /// Insert a Selected Output Tab Index data parameter.
        /// </summary>
        /// <param name="value">Selected Output Tab Index data value.</param>
        public void InsertSelectedOutputTabIndexData(int value)
        {
            SetLayoutParameter(SelectedOutputTabIndexTag, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Remove a Selected Output Tab Index data parameter.
        /// </summary>
        public void RemoveSelectedOutputTabIndexData()
        {
            RemoveLayoutParameter(SelectedOutputTabIndexTag);
        }

        /// <summary>
        /// Get a Selected Output Tab Index data parameter.
        /// </summary>
        public int GetSelectedOutputTabIndexData()
        {
            string s = GetLayoutParameter(SelectedOutputTabIndexTag);
            // Unlike the editor tab index, a negative value is returned unclamped here.
            return !string.IsNullOrWhiteSpace(s) ? int.Parse(s, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>
        /// Insert a Selected Target data parameter.
        /// </summary>
        /// <param name="value">Selected Target ID.</param>
        public void InsertSelectedTargetData(string value)
        {
            SetLayoutParameter(SelectedTargetTag, value);
        }

        /// <summary>
        /// Remove a Selected Target data parameter.
        /// </summary>
        public void RemoveSelectedTargetData()
        {
            RemoveLayoutParameter(SelectedTargetTag);
        }

        /// <summary>
        /// Get a Selected Target data parameter.
        /// </summary>
        public string GetSelectedTargetData()
        {
            return GetLayoutParameter(SelectedTargetTag);
        }

        /// <summary>
        /// Return a value indicating if Selected Target data parameter is enabled.
        /// </summary>
        /// <param name="checkTarget">Check that the selected target exists in the workspace.</param>
        public bool IsSelectedTargetDataEnabled(bool checkTarget = true)
        {
            // With checkTarget false only the key's presence counts. Otherwise the stored target
            // must also be in the current workspace targets.
            return ContainsLayoutParameter(SelectedTargetTag) && (!checkTarget || (ProgrammingModel != null && ProgrammingModel.Workspace.IsRelevant() && ProgrammingModel.Workspace.Targets.Contains(GetSelectedTargetData(), false)));
        }

        /// <summary>
        /// Insert a Storable data parameter.
        /// </summary>
        /// <param name="storable">IEC61131 Storable item</param>
        public void InsertStorableData(IStorableLayout storable)
        {
            // Items with an empty key or value are skipped, so a NotFoundLayout never reaches the
            // dictionary.
            if (storable == null || !storable.IsStorable)
            {
                return;
            }

            SetLayoutParameter(storable.Key, storable.Value);
        }

        /// <summary>
        /// Insert a ProgramModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProgramModel object.</param>
        public void InsertProgramModelData(ProgramModel value)
        {
            // Programs and graphics share the "Project.Name" key form, so a program and a graphic
            // with the same name in one project overwrite each other.
            SetLayoutParameter(value.Project.Name + "." + value.Name, value.Path);
        }

        /// <summary>
        /// Remove a ProgramModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProgramModel object.</param>
        public void RemoveProgramModelData(ProgramModel value)
        {
            RemoveLayoutParameter(value.Project.Name + "." + value.Name);
        }

        /// <summary>
        /// Return a value indicating if IEC61131 ProgramModel data is enabled.
        /// </summary>
        public bool IsProgramModelData(KeyValuePair<string, string> pair)
        {
            string path = GetSubItemPath(pair.Value);
            // The entry counts only if the file still exists on disk and its extension matches,
            // ignoring case.
            return System.IO.File.Exists(path) && string.Compare(System.IO.Path.GetExtension(path), ProgramModel.Extension, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Insert a GraphicModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 GraphicModel object.</param>
        public void InsertGraphicModelData(GraphicModel value)
        {
            SetLayoutParameter(value.Project.Name + "." + value.Name, value.Path);
        }

        /// <summary>
        /// Remove a GraphicModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 GraphicModel object.</param>
        public void RemoveGraphicModelData(GraphicModel value)
        {
            RemoveLayoutParameter(value.Project.Name + "." + value.Name);
        }

        /// <summary>
        /// Return a value indicating if IEC61131 GraphicModel data is enabled.
        /// </summary>
        public bool IsGraphicModelData(KeyValuePair<string, string> pair)
        {
            string path = GetSubItemPath(pair.Value);
            return System.IO.File.Exists(path) && string.Compare(System.IO.Path.GetExtension(path), GraphicModel.Extension, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Insert a ProjectModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProjectModel object.</param>
        public void InsertProjectModelData(ProjectModel value, string toolTag)
        {
            // Setup page entries store the tool tag itself as the value, under the key
            // "Project.@Tag". IsProjectModelData matches on this value.
            SetLayoutParameter(value.Name + "." + toolTag, toolTag);
        }

        /// <summary>
        /// Remove a ProjectModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProjectModel object.</param>
        public void RemoveProjectModelData(ProjectModel value, string toolTag)
        {
            RemoveLayoutParameter(value.Name + "." + toolTag);
        }

        /// <summary>
        /// Return a value indicating if IEC61131 ProjectModel data is enabled.
        /// </summary>
        public bool IsProjectModelData(KeyValuePair<string, string> pair, string toolTag)
        {
            if (string.IsNullOrEmpty(pair.Value))
            {
                return false;
            }

            // The value must start with the tag, compared ignoring case; text after the tag is
            // allowed.
            return pair.Value.IndexOf(toolTag, 0, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Insert a ProjectModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProjectModel object.</param>
        public void InsertDictionaryData(ProjectModel value)
        {
            InsertProjectModelData(value, DictionaryTag);
        }

        /// <summary>
        /// Remove a ProjectModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProjectModel object.</param>
        public void RemoveDictionaryData(ProjectModel value)
        {
            RemoveProjectModelData(value, DictionaryTag);
        }

        /// <summary>
        /// Return a value indicating if IEC61131 ProjectModel data is enabled.
        /// </summary>
        public bool IsDictionaryData(KeyValuePair<string, string> pair)
        {
            return IsProjectModelData(pair, DictionaryTag);
        }

        /// <summary>
        /// Insert a ProjectModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProjectModel object.</param>
        public void InsertGlobalDefinesData(ProjectModel value)
        {
            InsertProjectModelData(value, GlobalDefinesTag);
        }

        /// <summary>
        /// Remove a ProjectModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProjectModel object.</param>
        public void RemoveGlobalDefinesData(ProjectModel value)
        {
            RemoveProjectModelData(value, GlobalDefinesTag);
        }

        /// <summary>
        /// Return a value indicating if IEC61131 ProjectModel data is enabled.
        /// </summary>
        public bool IsGlobalDefinesData(KeyValuePair<string, string> pair)
        {
            return IsProjectModelData(pair, GlobalDefinesTag);
        }

        /// <summary>
        /// Remove a ProjectModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProjectModel object.</param>
        public void RemoveProfilesData(ProjectModel value)
        {
            RemoveProjectModelData(value, ProfilesTag);
        }

        /// <summary>
        /// Return a value indicating if IEC61131 ProjectModel data is enabled.
        /// </summary>
        public bool IsProfilesData(KeyValuePair<string, string> pair)
        {
            return IsProjectModelData(pair, ProfilesTag);
        }

        /// <summary>
        /// Insert a ProjectModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProjectModel object.</param>
        public void InsertDataTypesData(ProjectModel value)
        {
            InsertProjectModelData(value, DataTypesTag);
        }

        /// <summary>
        /// Remove a ProjectModel data parameter.
        /// </summary>
        /// <param name="value">IEC61131 ProjectModel object.</param>
        public void RemoveDataTypesData(ProjectModel value)
        {
            RemoveProjectModelData(value, DataTypesTag);
        }

        /// <summary>
        /// Return a value indicating if IEC61131 ProjectModel data is enabled.
        /// </summary>
        public bool IsDataTypesData(KeyValuePair<string, string> pair)
        {
            return IsProjectModelData(pair, DataTypesTag);
        }

        #endregion
    }
}
