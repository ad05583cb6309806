/*
 * Presents one Maestro target as a tree node, keeping the target itself as the node's Content and
 * turning its connection, mode and runtime state into the node text, tooltip and icons. Whenever
 * Content changes, AfterContentUpdate calls ApplyContent, which recomputes the text and the three
 * icon values through the static helpers and then raises a "Content" change notification. The
 * static helpers read the operation mode and runtime state from the target's communication object,
 * so they can also be used without a node. Right-click requests pack the menu strip, the
 * programming model, the target and an optional owner and point into an object array and hand it
 * to a command fetched by name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.Tree;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    public class TargetTreeNodeModel : TreeNodeModelWithContent, IContextMenuOwner, IContextMenuPresenter, IDecoratedTreeNodeModel
    {
        #region Constructors

        /// <summary>
        /// The command is looked up once, by name, at construction; if the repository returns null,
        /// every ShowContextMenu call does nothing.
        /// </summary>
        public TargetTreeNodeModel()
        {
            NodeType = TreeNodeType.IEC61131Target;
            XmlElementTag = TargetTag;

            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuCommand = CommandRepository.Instance.GetCommand("ShowContextMenuTargetIECCommand");
        }

        public TargetTreeNodeModel(MaestroTargetModel target)
            : this()
        {
            // Target and Content are the same stored value, so assigning Target replaces Content.
            Target = target;
        }

        #endregion

        #region Base implementation

        public override void BeforeContentUpdate(object oldVal, object newVal)
        {
        }

        public override void AfterContentUpdate(object oldVal, object newVal)
        {
            // BeforeContentUpdate does nothing, so all display refresh happens here, after the new
            // content is in place.
            ApplyContent();
        }

        public void ApplyContent()
        {
            Text = TargetName;
            ImageIndex = GetGmasIcon(Target);
            LeftImageName = GetGmasLeftIconName(Target);
            RightImageName = GetGmasRightIconName(Target);

            // Raised only after Text and every image value are set, so listeners reading them see
            // a consistent state.
            OnPropertyChanged("Content");
        }

        #endregion

        public MaestroTargetModel Target
        {
            // An explicit cast, so a non-null Content of another type throws InvalidCastException,
            // while a null Content gives a null Target.
            get { return (MaestroTargetModel)Content; }
            set { Content = value; }
        }

        public string TargetName
        {
            get { return Target != null ? Target.Name : string.Empty; }
        }

        public override string ToolTip
        {
            get
            {
                // A node without a target falls back to the base tooltip.
                if (Target == null)
                    return base.ToolTip;

                // The description is built by concatenating resource strings: a connection state,
                // then for connected targets an operation mode, then an optional error part. The
                // result is shown as "Name (description)".
                var description = string.Empty;
                if (!Target.Connected)
                {
                    description += Resources.TargetTreeNodeModel_ToolTip_Disconnected;
                }
                else
                {
                    description += Resources.TargetTreeNodeModel_ToolTip_Connected;

                    if (Target.IsOperationalMode)
                    {
                        description += Resources.TargetTreeNodeModel_ToolTip_OP_Mode;
                    }
                    else
                    {
                        description += Resources.TargetTreeNodeModel_ToolTip_Pre_OP_Mode;
                    }

                    if (Target.IsFatalError)
                    {
                        // The code of the target's last error message is inserted into the
                        // critical-error resource text.
                        description += String.Format(Resources.TargetTreeNodeModel_ToolTip_Critical_Error, Target.LastErrorMessage.CodeID);
                    }
                }

                // The base tooltip is used only when the concatenated resource texts are empty.
                return !string.IsNullOrEmpty(description) ? string.Format("{0} ({1})", TargetName, description) : base.ToolTip;
            }
        }

        public IGMASCommunication Communication
        {
            // Returns the target's communication, or null when there is no target.
            get { return Target != null ? Target.Communication as IGMASCommunication : null; }
        }

        public bool Connected
        {
            get
            {
                return Target != null && Target.Connected;
            }
        }

        /// <summary>
        /// Maps the communication's operation mode to an image index: -1 selects the offline image,
        /// 0 the operational image, and any other value the pre-operational image. IsPMAS chooses
        /// between the Plat and Gold variants. For example, a connected non-PMAS target in mode 0
        /// gets MaestroGoldOnlineOpMode. A null or disconnected target always gets
        /// MaestroPlatOffline, whatever its kind.
        /// </summary>
        public static int GetGmasIcon(MaestroTargetModel target)
        {
            if (target != null && target.Connected)
            {
                var communication = target.Communication as IGMASCommunication;
                switch (MaestroHelper.GmasOperationMode(communication))
                {
                    case -1:
                        return (int)(target.IsPMAS() ? TreeImageIndices.MaestroPlatOffline : TreeImageIndices.MaestroGoldOffline);

                    case 0:
                        return (int)(target.IsPMAS() ? TreeImageIndices.MaestroPlatOnlineOpMode : TreeImageIndices.MaestroGoldOnlineOpMode);

                    default:
                        return (int)(target.IsPMAS() ? TreeImageIndices.MaestroPlatOnlinePreopMode : TreeImageIndices.MaestroGoldOnlinePreopMode);
                }
            }

            return (int)TreeImageIndices.MaestroPlatOffline;
        }

        /// <summary>
        /// Uses the same mapping as GetGmasIcon but returns the enum member's name instead of its
        /// number, so the two methods must change together.
        /// </summary>
        public static string GetGmasLeftIconName(MaestroTargetModel target)
        {
            if (target != null && target.Connected)
            {
                var communication = target.Communication as IGMASCommunication;
                switch (MaestroHelper.GmasOperationMode(communication))
                {
                    case -1:
                        return (target.IsPMAS() ? TreeImageIndices.MaestroPlatOffline : TreeImageIndices.MaestroGoldOffline).ToString();

                    case 0:
                        return (target.IsPMAS() ? TreeImageIndices.MaestroPlatOnlineOpMode : TreeImageIndices.MaestroGoldOnlineOpMode).ToString();

                    default:
                        return (target.IsPMAS() ? TreeImageIndices.MaestroPlatOnlinePreopMode : TreeImageIndices.MaestroGoldOnlinePreopMode).ToString();
                }
            }

            return TreeImageIndices.MaestroPlatOffline.ToString();
        }

        /// <summary>
        /// The value depends only on whether the runtime is started; a null or disconnected target
        /// gets an empty name, meaning no right icon.
        /// </summary>
        public static string GetGmasRightIconName(MaestroTargetModel target)
        {
            if (target != null && target.Connected)
            {
                var communication = target.Communication as IGMASCommunication;
                return !MaestroHelper.IsRuntimeStarted(communication) ?
                    "IEC61131RuntimeStopped"
                    :
                    "IEC61131RuntimeStarted";
            }

            return string.Empty;
        }

        #region IContextMenuOwner implementation

        public ICommand ContextMenuCommand { get; set; }

        public ContextMenuStrip ContextMenuStrip { get; set; }

        /// <summary>
        /// The three overloads send arrays of five, four or three elements, with owner and point
        /// included or left out, so the command has to tell the forms apart by length. Because the
        /// context is converted with "as", a context that is not a ProgrammingModel arrives as
        /// null.
        /// </summary>
        public void ShowContextMenu(Control owner, Point point, object context)
        {
            object[] parameter = { ContextMenuStrip, context as ProgrammingModel, Target, owner, point };
            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(Point point, object context)
        {
            object[] parameter = { ContextMenuStrip, context as ProgrammingModel, Target, point };
            ShowContextMenu(parameter);
        }

        public void ShowContextMenu(object context)
        {
            object[] parameter = { ContextMenuStrip, context as ProgrammingModel, Target };
            ShowContextMenu(parameter);
        }

        private void ShowContextMenu(object[] parameter)
        {
            // The command is executed only when it exists and accepts this exact parameter array.
            if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
                return;
            
            ContextMenuCommand.Execute(parameter);
        }

        #endregion

        /// <summary>
        /// Set by ApplyContent and read by the tree's image lookups.
        /// </summary>
        public string LeftImageName { get; protected set; }

        public string RightImageName { get; protected set; }
    }
}
