/*
 * Presents one graphic file of an IEC 61131 project as a renamable tree node whose Content is a
 * GraphicModel, from which the label, owning project and tooltip are read. The node keeps its edit
 * permission in step with the project by attaching to the project's status event after each
 * content change, and by detaching before the next change and on Dispose. OnTextChanged turns an
 * edited label into a rename: it finds the owning project node, checks the name with
 * VerifyGraphicName, then saves, closes the editor, renames and writes the project and tree XML.
 * Context-menu requests are packed into an object array for a command looked up by name.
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

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    public class GraphicTreeNodeModel : TreeNodeModelWithContent, IContextMenuOwner, IContextMenuPresenter
    {
        #region Constructors

        /// <summary>
        /// Sets the fixed node kind, icon and XML tag. The command is fetched by name from the
        /// shared repository and may be null, which the private ShowContextMenu tolerates. No
        /// status subscription is made here, because there is no graphic yet.
        /// </summary>
        public GraphicTreeNodeModel()
        {
            NodeType = Core.UI.Tree.TreeNodeType.IEC61131Graphics;
            ImageIndex = GetLanguageIcon();
            XmlElementTag = FileTag;

            ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand("ShowContextMenuGraphicIECCommand");
        }

        /// <summary>
        /// UpdateAllowEdit must follow the assignment because it reads Graphic, which is Content.
        /// </summary>
        public GraphicTreeNodeModel(GraphicModel graphic)
            : this()
        {
            Graphic = graphic;
            UpdateAllowEdit();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Detaches from the status event before base disposal, so a project that outlives the node
        /// no longer calls back into it.
        /// </summary>
        public override void Dispose()
        {
            UnsubscribeFromProjectStatusEvent();
            base.Dispose();
        }

        #endregion

        #region TreeNodeModelWithContent Members 

        /// <summary>
        /// Detaches through Project, which is read from the current Content. It only reaches the
        /// old project if Content has not yet been replaced when this hook runs; otherwise the old
        /// project would keep calling this node.
        /// </summary>
        public override void BeforeContentUpdate(object oldVal, object newVal)
        {
            UnsubscribeFromProjectStatusEvent();
        }

        /// <summary>
        /// Refreshes the label from the new graphic, then attaches to its project. With no graphic
        /// or no project, nothing is attached.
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

        /// <summary>
        /// Any status change, whatever its statuses and debugging parameters, re-evaluates
        /// AllowEdit.
        /// </summary>
        private void OnProjectStatusEvent(ProjectModel sender, uint comstatus, uint appstatus, DebuggingParams dbgparams)
        {
            UpdateAllowEdit();
        }

        public void ApplyContent()
        {
            Text = GraphicNameWithoutExtension;
            OnPropertyChanged("Content");
        }

        #endregion

        #region Properties

        public GraphicModel Graphic
        {
            get
            {
                return (GraphicModel)Content;
            }
            set
            {
                Content = value;
            }
        }

        /// <summary>
        /// Return the graphic name with file extension
        /// </summary>
        public string GraphicName
        {
            get
            {
                if (Graphic != null)
                {
                    return Graphic.Name;
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Return the graphic name without file extension
        /// </summary>
        public string GraphicNameWithoutExtension
        {
            get
            {
                if (Graphic != null)
                {
                    return Graphic.NameWithoutExtension;
                }

                return String.Empty;
            }
        }

        public ProjectModel Project
        {
            get
            {
                if (Graphic != null)
                {
                    return Graphic.Project;
                }

                return null;
            }
        }

        public static string GetLanguageSymbol()
        {
            return "(GRA)";
        }

        public static int GetLanguageIcon()
        {
            return 18;
        }

        /// <summary>
        /// With a project, formats the name without extension and the project name into the
        /// resource text; otherwise returns the plain graphic label.
        /// </summary>
        public override string ToolTip
        {
            get
            {
                if (Project != null)
                {
                    return String.Format(Resources.GraphicTreeNodeModel_ToolTip_Graphic_for_project,
                                         GraphicNameWithoutExtension,
                                         Project.Name);
                }

                return Resources.GraphicTreeNodeModel_ToolTip_Graphic;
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
        /// Packs the items by position: strip, context as ProgrammingModel (null for any other
        /// type), graphic, owner control, point. The shorter overloads drop trailing items, so the
        /// command can tell the forms apart by array length.
        /// </summary>
        public void ShowContextMenu(System.Windows.Forms.Control owner, Point point, object context)
        {
            object[] parameter = new object[] 
                                    {
                                        ContextMenuStrip,
                                        context as ProgrammingModel,
                                        Graphic,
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
                                        Graphic,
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
                                        Graphic
                                    };
            ShowContextMenu(parameter);
        }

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
        /// Editing is allowed only when a graphic with a project exists, the project is not
        /// read-only and IsProjectNotConnected is true. For example, a writable project that
        /// reports a connection yields false. AllowEditOnClick is reset to false on every call.
        /// </summary>
        public void UpdateAllowEdit()
        {
            AllowEditOnClick = false;
            AllowEdit = (Graphic != null) &&
                (Graphic.Project != null) &&
                (!Graphic.Project.ReadOnly) &&
                (Graphic.Project.IsProjectNotConnected);
        }

        /// <summary>
        /// Is called when user finished editing the name of node.
        /// </summary>
        public override void OnTextChanged()
        {
            // Acts only when editing is allowed, a graphic with a project exists and Text differs
            // from the name without extension, so confirming an unchanged name does nothing.
            if (AllowEdit && Graphic != null && Project != null)
            {
                if (GraphicNameWithoutExtension != Text)
                {
                    // The owning project node supplies the ProgrammingModel through which the
                    // save, refresh and close requests are made. Without it the edit is undone by
                    // restoring the old name.
                    ProjectTreeNodeModel projNode = GetOwner(this);

                    if (projNode == null || projNode.ProgrammingModel == null)
                    {
                        //Project tree is invalid
                        MessageModelHelper.ShowErrorMessage(Resources.Invalid_Project_Tree, Resources.GraphicTreeNodeModel_OnTextChanged_Rename_Graphic);
                        //Restore original name
                        Text = GraphicNameWithoutExtension;
                        return;
                    }

                    // An empty result means the name passed; any other text is shown as the error,
                    // and then the old name is restored.
                    string message = VerifyGraphicName(Text, Graphic); 
                    if (!String.IsNullOrEmpty(message))
                    {
                        MessageModelHelper.ShowErrorMessage(message, Resources.GraphicTreeNodeModel_OnTextChanged_Rename_Graphic);
                        //Restore original name
                        Text = GraphicNameWithoutExtension;
                        return;
                    }

                    //Save the graphic file.
                    projNode.ProgrammingModel.FireSaveFile(Graphic);
                    //Refresh project nodes.
                    projNode.ProgrammingModel.FireRefreshProjectsItemLayout(Graphic);
                    //Close the graphic editor.
                    projNode.ProgrammingModel.FireCloseGraphicEditor(Graphic);

                    //Rename Graphic
                    Project.RenameGraphic(GraphicNameWithoutExtension, Text);

                    //Refresh project nodes.
                    projNode.ProgrammingModel.FireRefreshProjectsItem(Graphic);
                    // The save, layout refresh and editor close above run while
                    // GraphicNameWithoutExtension still returns the old name, which RenameGraphic
                    // receives as the name to replace. After the rename, the tree is refreshed,
                    // accessibility is updated and the project file is saved.
                    projNode.ProgrammingModel.FireUpdateAccessibility();
                    //Save project file.
                    Project.SaveProject();

                    //Save xml
                    ProjectTreeModel xmlNode = new ProjectTreeModel(projNode, Project);
                    // The tree XML is written last, through a new ProjectTreeModel for the owning
                    // node. An ApplicationException is reported, but the rename already made stays
                    // in place; other exception types propagate.
                    try
                    {
                        xmlNode.SerializeProject();
                    }
                    catch (ApplicationException exception)
                    {
                        MessageModelHelper.ShowErrorMessage(exception.Message, Resources.GraphicTreeNodeModel_OnTextChanged_Rename_Graphic);
                    }
                }
            }
        }

        /// <summary>
        /// Recursively climbs ParentNode and returns the first ProjectTreeNodeModel at or above
        /// node, or null once the chain ends.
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
        /// The first failure wins, in this order: blank or whitespace text, missing graphic or
        /// project, an existing graphic of that name, an existing program of that name, then the
        /// database rule applied to the name with an extension added. For example, a name of only
        /// spaces is reported as empty before any project lookup.
        /// </summary>
        private static string VerifyGraphicName(string value, GraphicModel graphic)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                return Resources.Graphic_name_is_empty;
            }

            if (graphic == null || graphic.Project == null)
            {
                return Resources.GraphicTreeNodeModel_VerifyGraphicName_Invalid_graphic;
            }

            if (graphic.Project.ContainsGraphic(value))
            {
                return String.Format(Resources.Graphic_with_name_already_exist, value);
            }

            if (graphic.Project.ContainsProgram(value))
            {
                return String.Format(Resources.ValidateName_Program_already_exist, value);
            }

            if (!GraphicModel.IsValidName(graphic.DatabaseClient, graphic.DatabaseProject, GraphicModel.PrepareNameWithExtension(value)))
            {
                return String.Format(Resources.GraphicTreeNodeModel_VerifyGraphicName_Invalid_graphic_name, value);
            }

            return string.Empty;
        }

        #endregion
    }
}
