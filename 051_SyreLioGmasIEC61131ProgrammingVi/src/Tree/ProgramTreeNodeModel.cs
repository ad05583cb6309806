/*
 * Represents one program of an IEC 61131 project as a renamable tree node whose Content is a
 * ProgramModel. The node is decorated with an icon chosen by language and enabled state, a left
 * image named after the language, and a right image marking subprograms and UDFBs. After each
 * content change, ApplyContent recomputes these and the node attaches to the project's status
 * event; it detaches before the next change and on Dispose, so AllowEdit follows the project's
 * state. OnTextChanged turns an edited label into a checked rename that saves, closes the editor,
 * renames and writes the project and tree XML.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.Core.UI.ContextMenus;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    public class ProgramTreeNodeModel : TreeNodeModelWithContent, IContextMenuOwner, IContextMenuPresenter, IDecoratedTreeNodeModel
    {
        #region Constructors

        /// <summary>
        /// No ImageIndex, Text or image names are set here; ApplyContent fills them in once a
        /// program is assigned.
        /// </summary>
        public ProgramTreeNodeModel()
        {
            NodeType = Core.UI.Tree.TreeNodeType.Program;
            XmlElementTag = ProgramTag;

            ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand("ShowContextMenuProgramIECCommand");
        }

        /// <summary>
        /// The program is assigned before UpdateAllowEdit, which reads it to decide whether
        /// renaming is permitted.
        /// </summary>
        public ProgramTreeNodeModel(ProgramModel program)
            : this()
        {
            Program = program;
            UpdateAllowEdit();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Detaches from the status event before base disposal, so the project stops calling back
        /// into a disposed node.
        /// </summary>
        public override void Dispose()
        {
            UnsubscribeFromProjectStatusEvent();
            base.Dispose();
        }

        #endregion

        #region TreeNodeModelWithContent Members 

        /// <summary>
        /// Uses Project, which is read through the current Content, so it reaches the old project
        /// only while Content still holds the previous program.
        /// </summary>
        public override void BeforeContentUpdate(object oldVal, object newVal)
        {
            UnsubscribeFromProjectStatusEvent();
        }

        /// <summary>
        /// Recomputes the label and images first, then attaches to the new program's project, if
        /// there is one.
        /// </summary>
        public override void AfterContentUpdate(object oldVal, object newVal)
        {
            ApplyContent();
            SubscribeToProjectStatusEvent();
        }

        private void UnsubscribeFromProjectStatusEvent()
        {
            if (Project != null)
            {
                Project.ProjectStatusEvent -= OnProjectStatusEvent;
            }
        }

        private void SubscribeToProjectStatusEvent()
        {
            if (Project != null)
            {
                Project.ProjectStatusEvent += OnProjectStatusEvent;
            }
        }

        private void OnProjectStatusEvent(ProjectModel sender, uint comstatus, uint appstatus, DebuggingParams dbgparams)
        {
            UpdateAllowEdit();
        }

        /// <summary>
        /// Derives the label, icon and both image names from the current Program. With no program,
        /// the label is empty, the icon takes its default, the left image becomes "Prg" and the
        /// right image is empty.
        /// </summary>
        public void ApplyContent()
        {
            Text = ProgramName;
            ImageIndex = GetLanguageIcon(Program);
            LeftImageName = GetLeftImageName(Program);
            RightImageName = GetRightImageName(Program);
            OnPropertyChanged("Content");
        }

        /// <summary>
        /// Appends "Prg" to the language symbol: FBD gives "FBDPrg", and an empty symbol gives just
        /// "Prg".
        /// </summary>
        public string GetLeftImageName(ProgramModel program)
        {
            return string.Format("{0}Prg", GetLanguageSymbol(Program));    //for example "STPrg"
        }

        /// <summary>
        /// Subprogram is tested before UDFB, so a program reporting both gets the subprogram image.
        /// Neither, or no program, gives an empty name.
        /// </summary>
        public string GetRightImageName(ProgramModel program)
        {
            if (Program != null)
            {
                if (Program.IsSubProgram())
                {
                    return "IEC61131ProjgramIsSubprogram";
                }
                else if (Program.IsUDFB())
                {
                    return "IEC61131ProjgramIsUDFB";
                }
            }

            return string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Typed view of Content; the cast fails if Content holds another type.
        /// </summary>
        public ProgramModel Program
        {
            get
            {
                return (ProgramModel)Content;
            }
            set
            {
                Content = value;
            }
        }

        /// <summary>
        /// Return the program name
        /// </summary>
        public string ProgramName
        {
            get
            {
                if (Program != null)
                {
                    return Program.Name;
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Return program project model
        /// </summary>
        public ProjectModel Project
        {
            get
            {
                if (Program != null)
                {
                    return Program.Project;
                }

                return null;
            }
        }

        /// <summary>
        /// A disabled program gets 42 whatever its language; otherwise the language picks the
        /// index. For example, enabled ST returns 19 and disabled ST returns 42. Null, SFCGRID and
        /// unlisted languages all return the default 24.
        /// </summary>
        public static int GetLanguageIcon(ProgramModel prg)
        {
            const int defaultIndex = 24;
            if (prg == null)
            {
                return defaultIndex;
            }

            if (!prg.Enabled)
            {
                return 42;
            }

            switch (prg.ProgramLanguage)
            {
                case ProgramLanguage.ST:
                    return 19;
                case ProgramLanguage.FBD:
                    return 22;
                case ProgramLanguage.LD:
                    return 21;
                case ProgramLanguage.IL:
                    return 20;
                case ProgramLanguage.SFC:
                    return 23;
                case ProgramLanguage.SFCGRID:
                    return 24;
                default:
                    return defaultIndex;
            }
        }

        /// <summary>
        /// Null and unlisted languages give an empty symbol, which GetLeftImageName and ToolTip use
        /// without further checks.
        /// </summary>
        public static string GetLanguageSymbol(ProgramModel prg)
        {
            if (prg == null)
            {
                return string.Empty;
            }

            switch (prg.ProgramLanguage)
            {
                case ProgramLanguage.SFCGRID:
                    return "SFCGRID";
                case ProgramLanguage.SFC:
                    return "SFC";
                case ProgramLanguage.ST:
                    return "ST";
                case ProgramLanguage.FBD:
                    return "FBD";
                case ProgramLanguage.LD:
                    return "LD";
                case ProgramLanguage.IL:
                    return "IL";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A null Project also covers a null Program, since Project is read through it, so the
        /// later Program accesses run only with a program present. The kind label prefers
        /// subprogram, then UDFB, then program, and is formatted with the name, language symbol and
        /// project name in that order.
        /// </summary>
        public override string ToolTip
        {
            get
            {
                if (Project == null)
                {
                    return Resources.ProgramTreeNodeModel_ToolTip_Program;
                }

                string program;
                if (Program.IsSubProgram())
                {
                    program = Resources.ProgramTreeNodeModel_ToolTip_SubProgram;
                }
                else if (Program.IsUDFB())
                {
                    program = Resources.ProgramTreeNodeModel_ToolTip_UDFB;
                }
                else
                {
                    program = Resources.ProgramTreeNodeModel_ToolTip_Program;
                }

                return string.Format(Resources.ProgramTreeNodeModel_ToolTip_Project_Format,
                                     new object[] { program, Program.Name, GetLanguageSymbol(Program), Project.Name });
            }
        }


        #endregion

        #region IContextMenuOwner Members

        /// <summary>
        /// Context menu command
        /// </summary>
        public ICommand ContextMenuCommand { get; set; }

        public System.Windows.Forms.ContextMenuStrip ContextMenuStrip { get; set; }

        #endregion

        #region IContextMenuPresenter Members

        /// <summary>
        /// Packs strip, context as ProgrammingModel (null for other types), program, owner and
        /// point. The shorter overloads drop trailing items, so the command can tell the forms
        /// apart by array length.
        /// </summary>
        public void ShowContextMenu(System.Windows.Forms.Control owner, Point point, object context)
        {
            object[] parameter = new object[] 
                                    {
                                        ContextMenuStrip,
                                        context as ProgrammingModel,
                                        Program,
                                        owner,
                                        point
                                    };
            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(Point point, object context)
        {
            object[] parameter = new object[] 
                                    {
                                        ContextMenuStrip,
                                        context as ProgrammingModel,
                                        Program,
                                        point
                                    };
            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(object context)
        {
            object[] parameter = new object[] 
                                    {
                                        ContextMenuStrip,
                                        context as ProgrammingModel,
                                        Program
                                    };
            ShowContextMenu(parameter);
        }

        /// <summary>
        /// Does nothing when no command was registered under the name or CanExecute rejects the
        /// array.
        /// </summary>
        private void ShowContextMenu(object[] parameter)
        {
            if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
            {
                return;
            }

            ContextMenuCommand.Execute(parameter);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set only by ApplyContent, from GetLeftImageName and GetRightImageName.
        /// </summary>
        public string LeftImageName { get; protected set; }
        public string RightImageName { get; protected set; }

        /// <summary>
        /// Editing requires a program whose project is writable and reports IsProjectNotConnected
        /// as true. For example, a read-only project gives false whatever its connection.
        /// AllowEditOnClick is forced to false each time.
        /// </summary>
        public void UpdateAllowEdit()
        {
            AllowEditOnClick = false;
            AllowEdit = Program != null &&
                Program.Project != null &&
                !Program.Project.ReadOnly &&
                (Program.Project.IsProjectNotConnected);
        }

        /// <summary>
        /// Is called when user finished editing the name of node.
        /// </summary>
        public override void OnTextChanged()
        {
            // Acts only when editing is allowed, a program with a project exists and the new Text
            // differs from the current program name.
            if (AllowEdit && Program != null && Project != null)
            {
                if (ProgramName != Text)
                {
                    // The owning project node supplies the ProgrammingModel through which save,
                    // refresh and close are requested. Without it, the old name is restored.
                    ProjectTreeNodeModel projNode = GetOwner(this);

                    if (projNode == null || projNode.ProgrammingModel == null)
                    {
                        //Project tree is invalid
                        MessageModelHelper.ShowErrorMessage(Resources.Invalid_Project_Tree, Resources.ProgramTreeNodeModel_OnTextChanged_Rename_Program);
                        //Restore original name
                        Text = ProgramName;
                        return;
                    }

                    // An empty result means the name is valid; any message is shown and the label
                    // reverts.
                    string message = VerifyProgramName(Text, Program); 
                    if (!String.IsNullOrEmpty(message))
                    {
                        MessageModelHelper.ShowErrorMessage(message, Resources.ProgramTreeNodeModel_OnTextChanged_Rename_Program);
                        //Restore original name
                        Text = ProgramName;
                        return;
                    }

                    //Save the program file.
                    projNode.ProgrammingModel.FireSaveFile(Program);
                    //Refresh project nodes.
                    projNode.ProgrammingModel.FireRefreshProjectsItemLayout(Program);
                    //Close the program editor.
                    projNode.ProgrammingModel.FireCloseProgramEditor(Program);

                    //Rename program
                    Project.RenameProgram(ProgramName, Text);

                    //Refresh project nodes.
                    projNode.ProgrammingModel.FireRefreshProjectsItem(Program);
                    // Save, layout refresh and editor close above run while ProgramName still
                    // returns the old name, which RenameProgram receives first. Afterwards the
                    // tree is refreshed, accessibility is updated and the project file is saved.
                    projNode.ProgrammingModel.FireUpdateAccessibility();
                    //Save project file.
                    Project.SaveProject();

                    //Save xml
                    ProjectTreeModel xmlNode = new ProjectTreeModel(projNode, Project);
                    // The tree XML is written last, through a new ProjectTreeModel. Only an
                    // ApplicationException is caught and shown, and the rename stays in place when
                    // it is thrown.
                    try
                    {
                        xmlNode.SerializeProject();
                    }
                    catch (ApplicationException exception)
                    {
                        MessageModelHelper.ShowErrorMessage(exception.Message, Resources.ProgramTreeNodeModel_OnTextChanged_Rename_Program);
                    }
                }
            }
        }

        /// <summary>
        /// Same parent walk as the graphic node: returns the first ProjectTreeNodeModel at or above
        /// node, or null at the top.
        /// </summary>
        public static ProjectTreeNodeModel GetOwner(SyreLio.Core.UI.Tree.TreeNodeModel node)
        {
            if (node == null)
            {
                return null;
            }

            if (node is ProjectTreeNodeModel)
            {
                return node as ProjectTreeNodeModel;
            }

            return GetOwner(node.ParentNode);
        }

        #endregion

        #region Private Methods 

        /// <summary>
        /// The first failure wins: blank text, missing program or project, an existing program, an
        /// existing graphic, then the database rule. Unlike the graphic check, that rule also takes
        /// language, section and ParentID, and gets the name with no extension added.
        /// </summary>
        private static string VerifyProgramName(string value, ProgramModel program)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                return Resources.ValidateName_Program_name_is_empty;
            }

            if (program == null || program.Project == null)
            {
                return Resources.ProgramTreeNodeModel_VerifyProgramName_Invalid_program;
            }

            if (program.Project.ContainsProgram(value))
            {
                return String.Format(Resources.ValidateName_Program_already_exist, value);
            }

            if (program.Project.ContainsGraphic(value))
            {
                return String.Format(Resources.Graphic_with_name_already_exist, value);
            }

            //Check name using program's DB preferences
            if (!ProgramModel.IsValidName(program.DatabaseClient, program.DatabaseProject, program.ProgramLanguage, program.ProgramSection, program.ParentID, value))
            {
                return string.Format(Resources.Invalid_program_name, value);
            }

            return string.Empty;
        }

        #endregion
    }
}
