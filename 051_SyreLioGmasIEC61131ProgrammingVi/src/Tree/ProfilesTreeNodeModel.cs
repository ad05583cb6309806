/*
 * Represents a project's profiles folder as a tree node whose Content is the ProjectModel itself,
 * with a fixed label, icon and XML tag. Unlike the graphic and program nodes it subscribes to
 * nothing, so its content hooks are empty and it has no Dispose override. Its context menu goes
 * through a command looked up by name, which receives the strip, the programming model and the
 * project in an object array, followed by the owner control and point when they are given.
 */
using System;
using System.Drawing;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    public class ProfilesTreeNodeModel : TreeNodeModelWithContent, IContextMenuOwner, IContextMenuPresenter
    {
        #region Constructors

        public ProfilesTreeNodeModel()
        {
            NodeType = Core.UI.Tree.TreeNodeType.IEC61131Profiles;
            ImageIndex = 16;
            Text = Resources.ProfilesTreeNodeModel_ProfilesTreeNodeModel_Profiles;
            XmlElementTag = ProfilesTag;

            ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand("ShowContextMenuProfilesIECCommand");
        }

        /// <summary>
        /// Sets Content to the project. Text keeps the fixed resource label and does not depend on
        /// the project.
        /// </summary>
        public ProfilesTreeNodeModel(ProjectModel project)
            : this()
        {
            Project = project;
        }

        #endregion

        #region TreeNodeModelWithContent Members 

        /// <summary>
        /// Empty: the node holds no event subscriptions, so there is nothing to detach or reattach
        /// when the project changes.
        /// </summary>
        public override void BeforeContentUpdate(object oldVal, object newVal)
        {
        }

        public override void AfterContentUpdate(object oldVal, object newVal)
        {
        }

        #endregion

        #region Properties

        public ProjectModel Project
        {
            get
            {
                return (ProjectModel)Content;
            }
            set
            {
                Content = value;
            }
        }

        /// <summary>
        /// Names the project when one is set; otherwise falls back to the same label the
        /// constructor put into Text.
        /// </summary>
        public override string ToolTip
        {
            get
            {
                if (Project != null)
                {
                    return String.Format(Resources.ProfilesTreeNodeModel_ToolTip_Profiles_for_project, Project.Name);
                }

                return Resources.ProfilesTreeNodeModel_ProfilesTreeNodeModel_Profiles;
            }
        }

        #endregion
        
        #region IContextMenuOwner Members 

        public ICommand ContextMenuCommand { get; set; }

        public System.Windows.Forms.ContextMenuStrip ContextMenuStrip { get; set; }

        #endregion

        #region IContextMenuPresenter Members 

        /// <summary>
        /// The project takes the third slot, where the graphic and program nodes put their own
        /// content. Context becomes null unless it is a ProgrammingModel.
        /// </summary>
        public void ShowContextMenu(System.Windows.Forms.Control owner, Point point, object context)
        {
            object[] parameter = new object[] 
                                    {
                                        ContextMenuStrip,
                                        context as ProgrammingModel,
                                        Project,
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
                                        Project,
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
                                        Project
                                    };
            ShowContextMenu(parameter);
        }

        /// <summary>
        /// Ignores the request when no command was found under the name or the command rejects the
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
    }
}
