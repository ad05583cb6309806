/*
 * Implements IProgrammingSolutionInfo for IEC 61131 projects in three parts. It reads the known
 * projects from an XML list file in the IEC programming data folder. It builds one project into a
 * little-endian and a big-endian application. It also maps workspace targets to their linked
 * project folders. Compile opens the project through ProjectModel, builds each variant in turn,
 * copies each result to the output folder, and collects the compiler messages that ProjectModel
 * writes into a hidden list box, read back with the static list box helpers. The project's own
 * application file is backed up before building and put back afterwards. Download and Import do
 * nothing and report failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using SyreLio.Common.Interfaces;
using SyreLio.Common.Interfaces.WFD;
using SyreLio.Core.Base.Prism;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Helper.XML;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using SyreLio.Main.Model;
using SyreLio.Target.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class IECSolutionInfo : IProgrammingSolutionInfo
    {
        #region Read-Only Properties
        /// <summary>
        /// Looks for PROJECT start elements, matched regardless of case, and reads their NAME and
        /// PATH attributes, which are matched exactly. An element missing either attribute, or with
        /// one empty, is skipped, and duplicate entries are all added. Returns null when the list
        /// file does not exist and an empty list when it holds no usable entry. The file is read
        /// again on every get.
        /// </summary>
        public List<IProgramModel> Projects
        {
            get
            {
                if (!File.Exists(ProjectsListFilePath))
                {
                    return null;
                }

                var projects = new List<IProgramModel>();
                using (var xmlReader = XmlReader.Create(ProjectsListFilePath))
                {
                    xmlReader.MoveToContent();
                    while (xmlReader.Read())
                    {
                        if (!(xmlReader.IsStartElement()
                              && string.Compare(xmlReader.Name, "PROJECT", true, CultureInfo.InvariantCulture) == 0))
                        {
                            continue;
                        }

                        var projectName = "";
                        var projectPath = "";

                        // Walks every attribute of the current element, and any attribute other
                        // than NAME or PATH is ignored.
                        while (xmlReader.MoveToNextAttribute())
                        {
                            switch (xmlReader.Name)
                            {
                                case "NAME":
                                    projectName = xmlReader.Value;
                                    break;
                                case "PATH":
                                    projectPath = xmlReader.Value;
                                    break;
                            }
                        }

                        if (!string.IsNullOrEmpty(projectName) && !string.IsNullOrEmpty(projectPath))
                        {
                            projects.Add(new IECProjectInfo(projectName, projectPath));
                        }
                    }
                }

                return projects;
            }
        }

        /// <summary>
        /// Expects settings to be a Tuple&lt;IProgramModel, string&gt; whose first item is an
        /// IECProjectInfo and whose second is a non-empty output folder; anything else returns
        /// false with a message. Returns true only when both builds succeed, and output receives
        /// either the collected build messages or an error text.
        /// </summary>
        public bool Compile(object settings, out string output)
        {
            bool success;
            var pathBackupApp = string.Empty;
            var appPath = string.Empty;
            try
            {
                var paths = settings as Tuple<IProgramModel, string>;
                if ((paths == null) || !(paths.Item1 is IECProjectInfo) || string.IsNullOrEmpty(paths.Item2))
                {
                    output = Properties.Resources.IECSolutionInfo_Compile_Invalid_compilation_parameters;
                    return false;
                }

                // Creates the output folder if it is missing, so the later File.Copy calls have a
                // destination.
                var oInfosolution = new DirectoryInfo(paths.Item2);
                if (!oInfosolution.Exists)
                {
                    oInfosolution.Create();
                }

                var oprojectInfo = paths.Item1 as IECProjectInfo;

                // ProjectModel is given the handle of a panel that is never shown.
                var panel = new System.Windows.Forms.Panel();
                var project = new ProjectModel(panel.Handle, paths.Item1.ProjectPath);

                if (!project.IsProjectOpened)
                {
                    output = string.Format(Properties.Resources.IECSolutionInfo_Compile_Project_cannot_be_opened,
                                           paths.Item1.ProjectPath);
                    return false;
                }

                // The existing application file is copied to the same name plus .bak, overwriting
                // any older backup, so the finally block can put it back after the builds. If the
                // file does not exist, pathBackupApp stays empty and nothing is restored.
                appPath = ProjectModel.GetCpoFilePathEx(project.Folder);
                if (File.Exists(appPath))
                {
                    pathBackupApp = string.Format("{0}.bak", appPath);
                    File.Copy(appPath, pathBackupApp, true);
                }

                // The compiler writes its messages into this list box through its handle, and
                // GetListBoxText reads them back after each build. Any CompilationResult other
                // than Failed counts as success.
                using (var listBox = new System.Windows.Forms.ListBox())
                {
                    ProjectModel.ResetProjectParametersForRelease(project.Folder, RuntimeSystemType.LittleEndian);
                    success = (project.CompileProject(listBox.Handle) != CompilationResult.Failed);

                    output = string.Format(Properties.Resources.IECSolutionInfo_Compile_Build_started_for_intel_project, project.Name) + "\n";
                    output += GetListBoxText(listBox.Handle);

                    // The big-endian build runs only after the little-endian build succeeded and
                    // its application was copied under the little-endian name. A failure stops
                    // here, and output keeps the messages gathered so far.
                    if (success)
                    {
                        File.Copy(oprojectInfo.AppliForLittleEndian, Path.Combine(paths.Item2, oprojectInfo.NameForLittleEndian), true);

                        ProjectModel.ResetProjectParametersForRelease(project.Folder, RuntimeSystemType.BigEndian);
                        success = (project.CompileProject(listBox.Handle) != CompilationResult.Failed);

                        output += "\n" + string.Format(Properties.Resources.IECSolutionInfo_Compile_Build_started_for_motorola_project, project.Name) + "\n";
                        output += GetListBoxText(listBox.Handle);

                        // The WFDNotification is published only when both builds succeeded.
                        if (success)
                        {
                            File.Copy(oprojectInfo.AppliForBigEndian, Path.Combine(paths.Item2, oprojectInfo.NameForBigEndian), true);
                            Messenger.Instance.GetEvent<WFDNotification>().Publish(new WFDNotificationData
                            {
                                Success = true,
                                ProgramType = ProgramType.IEC61131,
                                ProjectName = project.Name
                            });
                        }
                    }

                    listBox.Items.Clear();
                }

                project.CloseProject();
            }
            catch (Exception ex)
            {
                // Any exception, including one from the file copies, replaces the collected output
                // with its message and makes Compile return false.
                output = ex.Message;
                success = false;
            }
            finally
            {
                // Runs on success, failure and exception: the built application is deleted and the
                // backup moved into its place. The project folder therefore ends with the
                // application file it had before Compile.
                if (!string.IsNullOrEmpty(pathBackupApp))
                {
                    File.Delete(appPath);
                    File.Move(pathBackupApp, appPath);
                }
            }

            return success;
        }

        public bool Download(string project, TargetModel target)
        {
            return false;
        }

        public bool Import(string project, TargetModel target)
        {
            return false;
        }

        /// <summary>
        /// For each Gmas target, reads the settings file GmasIEC61131Project.xml from the subfolder
        /// named by the target key. That file holds a serialized path, and the target is included
        /// only when the path is non-blank and contains appli.k5p. Returns null when the workspace
        /// is not relevant or has no target list. Dictionary.Add throws if two entries share the
        /// same TargetModel.
        /// </summary>
        public Dictionary<TargetModel, string> GetAssociatedProjects()
        {
            if (!MainModel.Instance.Workspace.IsRelevant())
            {
                return null;
            }

            var targets = MainModel.Instance.Workspace.GetGmasTargets();
            if (targets == null)
            {
                return null;
            }

            var associated = new Dictionary<TargetModel, string>();
            var targetsPath = MainModel.Instance.Workspace.GetTargetsFolder(true);
            foreach (var target in targets)
            {
                string projectSettingsPath;

                var projectSettingsFile = FileHelper.CombinePath(targetsPath, string.Format("{0}\\{1}", target.Key, "GmasIEC61131Project.xml"));
                if (!File.Exists(projectSettingsFile))
                {
                    continue;
                }

                projectSettingsPath = XmlSerializationHelper<string>.DeserializeObject(projectSettingsFile);
                if (!string.IsNullOrWhiteSpace(projectSettingsPath) 
                    && File.Exists(FileHelper.CombinePath(projectSettingsPath, "appli.k5p")))
                {
                    // The value is the last segment of the stored path; for example, Projects\Pump
                    // gives Pump.
                    associated.Add(target.Value, new DirectoryInfo(projectSettingsPath).Name);
                }
            }

            return associated;
        }
        #endregion

        #region Read-Only parameters
        public static string ProjectsListFilePath
        {
            get { return Path.Combine(FileHelper.IECProgrammingDataFolder(), "Gallerex.W5L"); }
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Reads the items in index order and joins them with CRLF. A separator is added only once
        /// text is non-empty, so leading empty items leave no blank lines. An empty list box gives
        /// an empty string.
        /// </summary>
        public static string GetListBoxText(IntPtr hWnd)
        {
            var text = "";
            var count = GetListBoxItemsCount(hWnd);
            for (var i = 0; i < count; i++)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += "\r\n";
                }
                text += GetListBoxItemText(hWnd, i);
            }
            return text;
        }

        /// <summary>
        /// Get the list box items count
        /// </summary>
        public static int GetListBoxItemsCount(IntPtr hWnd)
        {
            return CWnd.SendMessage(hWnd, Const.LB_GETCOUNT, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Get the list box item at specified index
        /// </summary>
        public static string GetListBoxItemText(IntPtr hWnd, Int32 index)
        {
            // The buffer size is the first SendMessage result plus one, with 4096 characters as
            // the floor. LB_GETTEXT then fills the buffer with the item at index.
            var sb = new StringBuilder(Math.Max(4096, CWnd.SendMessage(hWnd, 0x18A, index, IntPtr.Zero) + 1));
            CWnd.SendMessage(hWnd, Const.LB_GETTEXT, index, sb);
            return sb.ToString();
        }
        #endregion
    }
}
