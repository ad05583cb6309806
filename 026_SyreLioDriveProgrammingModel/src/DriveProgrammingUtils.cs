/*
 * Static helpers for the drive programming tool. They work out which project, target and editor
 * the user is acting on, build file paths from the workspace and project settings, and look up
 * command and variable data for editor tooltips. The selection helpers prefer the right-click tree
 * selection over the tool model's current selection. GetEditorTooltip combines the command
 * reference, the project's image parser variables and, during a matching debug session, a live
 * value read from the debugger. GetPossibleEntrtPoints reads the program's .ehl file with GetText,
 * strips comments with GetUncommented and CheckString, then collects labels and parameterless
 * functions.
 */
using System;
using System.Collections.Generic;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using SyreLio.Core.Base;
using System.Text.RegularExpressions;
using SyreLio.Core.Model;
using System.IO;
using Common.Logging;
using SyreLio.Settings.Model;
using SyreLio.DriveProgramming.Debugger.SimpleIQDebugger;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.DriveProgramming.Model.Properties;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Main.Model;
using SyreLio.DriveProgramming.Debugger;
using System.Windows;

namespace SyreLio.DriveProgramming.Model
{
    public static class DriveProgrammingUtils
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DriveProgrammingUtils));

        /// <summary>
        /// Read once during type initialization from the class factory. If the object is missing or
        /// is not a List&lt;string&gt;, this stays null and IsForbiddenCommand returns false for
        /// every name.
        /// </summary>
        private static List<string> _forbiddenCommands = ClassFactory.Instance.GetObject("DriveForbiddenCommands") as List<string>;


        /// <summary>
        /// Get the project that relate to the Active program tab in the tool model
        /// </summary>
        /// <param name="toolModel"></param>
        /// <returns></returns>
        public static DriveProjectModel GetProjectModel(DriveUPtoolModel toolModel)
        {
            DriveProjectModel projectModel = null;

            if (toolModel != null)
            {
                // A right-click on a solution project node wins over the tool's selected project,
                // so context-menu commands act on the clicked project.
                if ((toolModel.RightClickSelectionResults != null) && (toolModel.RightClickSelectionResults.SelectedNodeType == Core.UI.Tree.TreeNodeType.SolutionProject))
                {
                    projectModel = toolModel.Solution.GetProjectByName(toolModel.RightClickSelectionResults.SelectedNodeName);
                }
                else
                {
                    projectModel = toolModel.SelectedProject;
                }
            }

            return projectModel;
        }

        public static DriveProjectModel GetLinkedProjectOfTarget(DriveUPtoolModel toolModel, TargetModel targetModel)
        {
            DriveProjectModel projectModel = null;

            DriveProjectRelationshipModel projectRelationshipDictionary;
            // The target's Name keys the relationship dictionary. Every step of the chain must be
            // present and the project name must be non-empty; otherwise null is returned. When all
            // of these hold, the project is fetched from the tool model by name.
            if (toolModel != null && toolModel.UserProgramModel != null &&
                toolModel.UserProgramModel.TargetProjectRelationships != null &&
                toolModel.UserProgramModel.TargetProjectRelationships.TryGetValue(targetModel.Name, out projectRelationshipDictionary) &&
                projectRelationshipDictionary != null &&
                projectRelationshipDictionary.Project != null &&
                !string.IsNullOrEmpty(projectRelationshipDictionary.Project.ProjectName))
            {
                projectModel = toolModel.GetProjectModelByName(projectRelationshipDictionary.Project.ProjectName);
            }

            return projectModel;
        }

        /// <summary>
        /// Get the target model that relate to the Active Target in the tool model
        /// </summary>
        /// <param name="toolModel"></param>
        /// <returns></returns>
        public static TargetModel GetContextMenuTargetModel(DriveUPtoolModel toolModel)
        {
            TargetModel targetModel = null;

            if (toolModel != null)
            {
                // Uses the same precedence as GetProjectModel: a right-clicked single-drive node
                // is looked up by name in the workspace targets, otherwise the tool's selected
                // target is used.
                if ((toolModel.RightClickSelectionResults != null) && (toolModel.RightClickSelectionResults.SelectedNodeType == Core.UI.Tree.TreeNodeType.SingleDrive))
                {
                    targetModel = MainModel.Instance.Workspace.Targets.GetTarget(toolModel.RightClickSelectionResults.SelectedNodeName);
                }
                else
                {
                    targetModel = toolModel.SelectedTarget;
                }
            }

            return targetModel;
        }

        public static string GetImagePath(DriveProjectModel dpr, TargetModel targetModel)
        {
            string imagePath = string.Empty;

            if (dpr != null)
            {
                SingleAxisTargetModel driveTargetModel = targetModel as SingleAxisTargetModel;

                string dir = string.Empty;
                // This stays as the folder name when the target is not a single-axis model or
                // reports no firmware version.
                string targetVersion = "NoVersion";

                if (driveTargetModel != null && !string.IsNullOrEmpty(driveTargetModel.FirmwareVersion))
                {
                    targetVersion = driveTargetModel.FirmwareVersion;
                }

                // Example: project Axis in C:\Proj, Release mode and no single-axis target give
                // C:\Proj\Release\NoVersion\Axis.img. A null project gives the empty string.
                if (dpr.Mode == Core.Programs.CompilationMode.Debug)
                {
                    dir = Path.Combine(dpr.ProjectDirectory, "Debug", targetVersion);
                }
                else
                {
                    dir = Path.Combine(dpr.ProjectDirectory, "Release", targetVersion);
                }

                var filename = dpr.ProjectName + ".img";
                imagePath = Path.Combine(dir, filename);
            }
            return imagePath;
        }

        public static string GetUserProgramPath()
        {
            string configPath;
            string workspacePath = MainModel.Instance.Workspace.Path;
            FileInfo file = new FileInfo(workspacePath);

            // If the workspace path is a folder, the environment file goes inside it. Otherwise
            // the path is taken as a file, and UserProgramEnv.xml sits beside it.
            if ((file.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
            {
                configPath = Path.Combine(workspacePath, "UserProgramEnv.xml");
            }
            else
            {
                configPath = Path.Combine(Path.GetDirectoryName(workspacePath), "UserProgramEnv.xml");
            }

            return configPath;
        }

        /// <summary>
        /// Get the current program statement line number in the current editor of a project
        /// </summary>
        /// <param name="toolModel"></param>
        /// <returns></returns>
        public static int GetCurrentEditorCurrentLineNumber(DriveUPtoolModel toolModel)
        {
            int currentEditorLineNumber = -1;

            if (toolModel != null)
            {
                if (toolModel.ActiveEditorModel != null)
                {
                    currentEditorLineNumber = toolModel.ActiveEditorModel.CurrentLine;
                }
                // CurrentEditorLine overrides the active editor's own line whenever it is not -1.
                // The result is -1 when the tool model is null, or when there is no editor and
                // CurrentEditorLine is -1.
                if (toolModel.CurrentEditorLine != -1)
                {
                    currentEditorLineNumber = toolModel.CurrentEditorLine;
                }
            }

            return currentEditorLineNumber;
        }

        public static bool IsInRecordingOrDataLoadOn(SingleAxisTargetModel target)
        {
            bool ans = false;
            if (target != null)
            {
                if (target.DataLoadOn || target.IsInRecordingMode)
                    return true;
            }
            return ans;
        }

        /// <summary>
        /// Returns the Command References per target
        /// </summary>
        /// <param name="target">the target</param>
        /// <returns>a dictionary of the target's command references</returns>
        public static Dictionary<string, CommandReferenceObject>.ValueCollection GetCommandReference(TargetModel target)
        {
            // A null target is treated like a Gold or Plat drive and gets the Gold reference;
            // every other target gets the SimplIQ reference. The ValueCollection returned is a
            // live view of the shared dictionary.
            if (target == null || target.IsGoldOrPlatDrive())
            {
                return EASApplicationContext.Instance.GoldCommandReferenceModel.CommandReference.Values;
            }
            else
            {
                return EASApplicationContext.Instance.SimplIQCommandReferenceModel.CommandReference.Values;
            }
        }

        /// <summary>
        /// Get the Parameters for the given device type
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static Dictionary<string, ParameterBase> GetDriveParameters(TargetModel target)
        {
            DeviceType type = PersonalityUtils.GetTargetDeviceType(target);
            PersonalityBase p = PersonalitiesRepository.Instance.GetDefaultPersonality(type);
            return p.ParametersDictionary;
        }


        public static bool IsValidDriveCommand(string name)
		{

			// Regex.Match finds the first match anywhere in the string, so the Value == name check
			// is what makes the whole name fit the pattern. AC and AC[2] pass; ACX fails because
			// the match is only AC; A[2] fails because two letters are needed.
			Match m = Regex.Match(name, "[a-zA-Z]{2}(\\[\\d+\\])?");
			if (m.Success && m.Value == name)
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// If the word has a brackets it will remove it
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
    	public static string RemoveBrackets(string word)
        {
            // Example: AC[2] becomes AC. A word without '[' comes back unchanged, and null or
            // empty input yields null.
            if (string.IsNullOrEmpty(word))
                return null;

            int index = word.IndexOf('[');
            if (index >= 0)
            {
                return word.Substring(0, index);
            }
            return word;
        }

        /// <summary>
        /// Converts SymbolType 
        /// </summary>
        /// <param name="symbolType"></param>
        /// <returns></returns>
        public static string GetSymbolType(SymbolType symbolType)
        {
            Type type = typeof(SymbolType);
            System.Reflection.MemberInfo[] memInfo = type.GetMember(symbolType.ToString());
            // Expects every SymbolType member to carry a DescriptionAttribute, because the first
            // attribute is indexed and cast directly.
            object[] attributes = memInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            string description = ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description;
            return description;
        }

        /// <summary>
        /// Builds the Tooltip Window
        /// </summary>
        /// <param name="toolModel"></param>
        /// <param name="editorModel"></param>
        /// <param name="word"></param>
        /// <returns></returns>
        public static object GetEditorTooltip(DriveUPtoolModel toolModel, IProgramEditorModel editorModel, string word)
        {
            try
            {
                if (editorModel != null)
                {
                    List<SymbolInfo> list = new List<SymbolInfo>();
                    string version = null;
                    //handle linked project
                    SingleAxisTargetModel target = toolModel.ActiveTarget as SingleAxisTargetModel;
                    // Only reference entries whose Key has the two-letter command form are listed.
                    // The symbol's Name is set to the entry's Description, so for commands the
                    // later prefix search compares against description text.
                    foreach (CommandReferenceObject c in DriveProgrammingUtils.GetCommandReference(target))
                    {
                        if (DriveProgrammingUtils.IsValidDriveCommand(c.Key))
                            list.Add(new SymbolInfo() { Name = c.Description, SymbolType = SymbolType.DriveCommand, HelpKey = c.HelpLink });
                    }
                    DriveProjectModel projectModel = toolModel.GetProjectModel(editorModel);
                    // Without a project for this editor nothing is shown, even when the word is a
                    // drive command.
                    if (projectModel != null)
                    {
                        if (toolModel.IsLinked(projectModel, toolModel.ActiveTarget))
                        {
                            target = toolModel.ActiveTarget as SingleAxisTargetModel;
                        }
                        if (target != null)
                        {
                            // The firmware version selects the image parser that the project
                            // returns. With no single-axis target, the parser is requested with a
                            // null version.
                            version = target.FirmwareVersion;
                        }
                        List<SymbolInfo> clist = new List<SymbolInfo>();
                        SimpleIQImageParser parser = projectModel.GetParser(version);
                        if (parser != null)
                        {
                            clist = parser.GetVariableList();
                            list.AddRange(clist);
                        }
                        string key = DriveProgrammingUtils.RemoveBrackets(word);
                        // Commands were added before variables, so when both match, the command
                        // wins. The match ignores case and uses the bracket-free key, so AC[2]
                        // looks up AC.
                        SymbolInfo item = list.Find(x => x.Name.StartsWith(key, StringComparison.InvariantCultureIgnoreCase));
                        if (item != null)
                        {
                            FrameworkElement toolTipWindow = ClassFactory.Instance.GetObject("EditorTooltipView") as FrameworkElement;
                            IEritorTooltipViewModel model = ClassFactory.Instance.GetObject("EditorTooltipViewModel") as IEritorTooltipViewModel;
                            if (toolTipWindow != null && model != null)
                            {
                                // Commands are shown upper-cased with their reference text as the
                                // description. Variables keep the hovered spelling and get no
                                // description.
                                model.Name = item.SymbolType == SymbolType.DriveCommand ? word.ToUpper() : word;
                                if (item.SymbolType == SymbolType.DriveCommand)
                                    model.Description = item.Name;
                                else
                                    model.Description = null;
                                model.Type = GetSymbolType(item.SymbolType);
                                // Get variable value from drive
                                DebugModel debugModel = toolModel.DebugModel;
                                // A live value is read only while a debug session is running for
                                // this same project on this same target, and never for names in
                                // the forbidden list.
                                if (debugModel != null && debugModel.IsRunning() &&
                                    target != null &&
                                    debugModel.ProjectModel == projectModel &&
                                    debugModel.Target == target &&
                                    !DriveProgrammingUtils.IsForbiddenCommand(word)) // don't show res value
                                {
                                    string value = null, units = null, result = null;
                                    STACK_ENTRY_TYPE unitsType;
                                    if (toolModel.DebugModel.Debugger.CanGetVariableValue)
                                    {
                                        toolModel.DebugModel.Debugger.GetVariableValue(word, out value, out units, out unitsType, out result, false);
                                    }
                                    // A non-empty result is treated as a failed read, so the value
                                    // is shown only when one came back and result stayed empty.
                                    if (!string.IsNullOrEmpty(value) && string.IsNullOrEmpty(result))
                                    {
                                        model.Value = value;
                                    }
                                }
                                model.HelpKey = item.HelpKey;
                                toolTipWindow.DataContext = model;
                                return toolTipWindow;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while building the tooltip is logged, and the method then returns
                // null, the same as when there is no tooltip.
                log.Error(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Checks if the command is a forbidden command
        /// </summary>
        /// <param name="name">The Command Name</param>
        /// <returns></returns>
        public static bool IsForbiddenCommand(string name)
        {
            if (_forbiddenCommands != null && !string.IsNullOrEmpty(name))
            {
                // Only the name is lower-cased, so only lower-case list entries can match. Null or
                // empty names are never forbidden.
                if (_forbiddenCommands.Contains(name.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Outputs a user message according to the received format and the required active target and project
        /// </summary>
        /// <param name="toolModel">The model to which the message should be added</param>
        /// <param name="format">The message format</param>
        public static void OutputDebugMessage(DriveUPtoolModel toolModel, string format)
        {
            string prName = "<Unknown>";

            DriveProjectModel dpr = GetLinkedProjectOfTarget(toolModel, toolModel.ActiveTarget);
            if (dpr != null)
            {
                prName = Path.GetFileName(dpr.ActiveProgramPath);
            }

            // {0} receives the active program's file name from the project linked to the active
            // target, or <Unknown> when there is no link. {1} receives the active target itself.
            string msg = string.Format(format, prName, toolModel.ActiveTarget);
            toolModel.OutputModel.AddMessage(msg);
        }

        public static IProgramEditorModel GetProgramEditorModel(DriveUPtoolModel toolModel, IEditor editor)
        {
            if (toolModel != null)
            {
                // EditorModelMap is keyed by editor model, so this scans the keys for the one
                // whose value equals the editor. It returns the first match, or null.
                foreach (IProgramEditorModel key in toolModel.ProgramTabsModel.EditorModelMap.Keys)
                {
                    if (key != null)
                    {
                        if (toolModel.ProgramTabsModel.EditorModelMap[key] == editor)
                        {
                            return key;
                        }
                    }
                }
            }
            return null;
        }

		public static List<string> GetPossibleEntrtPoints(DriveProjectModel dpr)
		{
			List<string> res = new List<string>();
			if (dpr != null)
			{
				// If the .ehl file can't be read, GetText returns null and GetUncommented passes
				// it on. The label and function scans then return empty lists, so the result is
				// empty rather than null. Labels come before functions.
				List<string> text = GetText(dpr);
				List<string> uncommented = GetUncommented(text);
				res.AddRange(GetLabels(uncommented));
				res.AddRange(GetFunctions(uncommented));
			}
			return res;
		}

		public static List<string> GetUncommented(List<string> text)
		{
			if (text == null) return null;
			List<string> result = new List<string>();
			int index;
			string comm = "/*";
			bool after = false;
			foreach (string item in text)
			{
				if (!after)
				{
					index = item.IndexOf("//");
					if (index >= 0)
					{
						// A line that starts with // is dropped. Otherwise the text before // is
						// kept, after CheckString removes any block comment inside it.
						if (index == 0)
						{
							continue;
						}
						string k = item.Substring(0, index);
						CheckString(ref k);
						result.Add(k.Trim(new char[] { ' ' }));
						continue;
					}
				}
				index = item.IndexOf(comm);
				if (!after)
				{
					if (index >= 0)
					{
						comm = "*/";
						after = true;
						string k = item;
						if (CheckString(ref k))
						{
							comm = "/*";
							after = false;
						}
						if (!string.IsNullOrEmpty(k))
						{
							result.Add(k.Trim(new char[] { ' ' }));
						}
						continue;
					}
				}
				else
				{
					if (index >= 0)
					{
						comm = "/*";
						after = false;
						string k = item.Substring(index + comm.Length, item.Length - (index + comm.Length));
						if (!string.IsNullOrEmpty(k))
						{
							result.Add(k);
						}
						continue;
					}
				}
				// Any line not handled above is kept as it is, unless it is empty.
				if (!string.IsNullOrEmpty(item))
				{
					result.Add(item);
				}
			}
			return result;
		}

		private static bool CheckString(ref string str)
		{
			string open_comm = "`";
			string markedText = str.Replace("/*", open_comm);
			markedText = markedText.Replace("*/", open_comm);
			int n = 0;
			string result = string.Empty;
			char[] val = new char[str.Length];
			int j = 0;
			foreach (char ch in markedText)
			{
				if (ch == open_comm[0])
				{
					n++;
				}
				else
				{
					if ((n % 2) == 0)
					{
						val[j] = ch;
						j++;
					}
				}
			}
			str = new string(val, 0, j);
			return ((n % 2) == 0);
		}

		public static List<string> GetText(DriveProjectModel dpr)
		{
			List<string> lines = new List<string>();
			try
			{
				// The .ehl file sits beside the active program with the same base name:
				// C:\Proj\Main.src gives C:\Proj\Main.ehl.
				string uph = Path.Combine(Path.GetDirectoryName(dpr.ActiveProgramPath), Path.GetFileNameWithoutExtension(dpr.ActiveProgramPath) + ".ehl");
				TextReader reader = new StreamReader(uph);

				string line;
				while ((line = reader.ReadLine()) != null)
				{
					lines.Add(line);
				}

				reader.Close();
				reader.Dispose();
				reader = null;
			}
			catch (Exception exc)
			{
				// A missing or unreadable file is logged and reported as null, not as an empty
				// list.
				log.Error(exc.ToString());
				return null;
			}
			return lines;
		}

		private static List<string> GetLabels(List<string> text)
		{
			List<string> result = new List<string>();
			if (text == null) return result;
			string label = "##";
			string label1 = "#@";
			foreach (string item in text)
			{
				// Only lines starting with ## or #@ at column 0 count, and the two marker
				// characters are cut off, so '##Start' yields 'Start'. Lines that GetUncommented
				// keeps untrimmed must have no leading spaces to match.
				if (item.IndexOf(label) == 0)
				{
					result.Add(item.Substring(2));
				}
				if (item.IndexOf(label1) == 0)
				{
					result.Add(item.Substring(2));
				}
			}
			return result;
		}

		private static List<string> GetFunctions(List<string> text)
		{
			List<string> result = new List<string>();
			if (text == null) return result;
			string func = "function";
			string open_br = "(";
			string close_br = ")";
			foreach (string item in text)
			{
				if (item.IndexOf(func) == 0)
				{
					string s = item.Substring(func.Length);
					s = s.Trim(new char[] { ' ' });
					int op = s.IndexOf(open_br);
					int cl = s.IndexOf(close_br);
					// Only parameterless functions are returned, with () appended. 'function Init'
					// gives Init() and 'function Stop( )' gives Stop(), while 'function Move(a)'
					// is left out. The keyword must start the line and is case-sensitive.
					if (op == -1 && cl == -1)//without parameters
					{
						string k = s.Trim() + "()";
						result.Add(k);
					}
					else if (op == -1 || cl != -1)
					{
						if (op != -1 && cl != -1) //normal function
						{
							//t for param is contain space, string is empty
							string t = s.Substring(op + 1, cl - op - 1);
							if (string.IsNullOrEmpty(t))
							{
								string k = s.Substring(0, op).Trim() + "()";
								result.Add(k);
							}
							else
							{
								bool isEmpty = true;
								foreach (char c in t)
								{
									if (c != ' ')
									{
										isEmpty = false;
										break;
									}
								}
								if (isEmpty)
								{
									string k = s.Substring(0, op).Trim() + "()";
									result.Add(k);
								}
							}
						}
					}
				}
			}
			return result;
		}

        /// <summary>
        /// The Targets folder is placed in the folder containing the workspace path. An empty
        /// workspace path gives the empty string.
        /// </summary>
        public static string GetTargetsPath()
        {
            string path = MainModel.Instance.Workspace.Path;
            if (!String.IsNullOrEmpty(path))
            {
                string workspacePath = System.IO.Path.GetDirectoryName(path);
                string targetPath = System.IO.Path.Combine(workspacePath, "Targets");
                return targetPath;
            }
            return string.Empty;
        }
    }
}
