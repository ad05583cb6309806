/*
 * Root tree node for the IEC 61131 solution, holding the ProgrammingModel as its Content and
 * showing a fixed label, icon and tooltip taken from resources. It overrides no content hooks and
 * sets no XML tag. Its context-menu arrays carry no per-node content: only the strip, the context
 * cast to ProgrammingModel, and optionally the owner control and point, before being passed to a
 * command found by name.
 */
using System.Drawing;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.Core.UI.ContextMenus;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    public class ProgrammingTreeNodeModel : TreeNodeModelWithContent, IContextMenuOwner, IContextMenuPresenter
    {
        #region Constructors

        /// <summary>
        /// Constructors
        /// </summary>
        public ProgrammingTreeNodeModel()
        {
            NodeType = Core.UI.Tree.TreeNodeType.IEC61131ProjectsRoot;
            ImageIndex = 0;
            Text = Resources.ProgrammingTreeNodeModel_ToolTip_IEC61131_Solution;
            
            // The strip starts empty. The command fetched by name may be null, in which case menu
            // requests are ignored.
            ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand("ShowContextMenuProgrammingIECCommand");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Typed view of Content; the cast fails if another type is stored.
        /// </summary>
        public ProgrammingModel ProgrammingModel
        {
            get
            {
                return (ProgrammingModel)Content;
            }
            set
            {
                Content = value;
            }
        }

        /// <summary>
        /// Returns the same text the constructor puts into Text, independent of Content.
        /// </summary>
        public override string ToolTip
        {
            get
            {
                return Resources.ProgrammingTreeNodeModel_ToolTip_IEC61131_Solution;
            }
        }

        #endregion

        #region IContextMenuOwner Members 

        public ICommand ContextMenuCommand { get; set; }

        public System.Windows.Forms.ContextMenuStrip ContextMenuStrip { get; set; }

        #endregion

        #region IContextMenuPresenter Members 

        /// <summary>
        /// Unlike the child nodes, the array has no content slot, so the owner control is the third
        /// item rather than the fourth.
        /// </summary>
        public void ShowContextMenu(System.Windows.Forms.Control owner, Point point, object context)
        {
            object[] parameter = new object[] 
                                    {
                                        ContextMenuStrip,
                                        context as ProgrammingModel,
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
                                        point
                                    };
            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(object context)
        {
            object[] parameter = new object[] 
                                    {
                                        ContextMenuStrip,
                                        context as ProgrammingModel
                                    };
            ShowContextMenu(parameter);
        }

        /// <summary>
        /// Executes only when a command exists and accepts the array.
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
