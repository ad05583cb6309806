/*
 * Holds a perspective of four tool frames, a layout setting and a dictionary that maps each tool's
 * view model to its content. The constructor registers four named tools, each with a new TextBlock
 * as content, and places each in its own ToolFrameVM. Each frame gets this object so it can read
 * the shared Tools dictionary when listing and showing tools.
 */
using SyreLio.Core.Base;
using SyreLio.Core.UI.ToolContainer;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SyreLio.View.Toolset
{
    public class PerspectiveVM : ObservableObject
    {
        /// <summary>
        /// Shared by every ToolFrameVM made here: frames list its keys as selectable tools and look
        /// up content by key. Content stays tied to its tool after the tool is removed from a
        /// frame. The setter raises no change notification.
        /// </summary>
        private Dictionary<ToolViewVM, object> _tools;
        public Dictionary<ToolViewVM, object> Tools
        {
            get { return _tools; }
            set { this._tools = value; }
        }


        public PerspectiveVM()
        {
            ToolLayout = ToolLayout.Layout_Single;

            // Explicitly updating because of initialization.
            UpdateLayout();

            Tools = new Dictionary<ToolViewVM, object>();

            ToolViewVM Tool1 = new ToolViewVM() { Name = "Tool1" };
            ToolViewVM Tool2 = new ToolViewVM() { Name = "Tool2" };
            ToolViewVM Tool3 = new ToolViewVM() { Name = "Tool3" };
            ToolViewVM Tool4 = new ToolViewVM() { Name = "Tool4" };

            Tools.Add(Tool1, new TextBlock());
            Tools.Add(Tool2, new TextBlock());
            Tools.Add(Tool3, new TextBlock());
            Tools.Add(Tool4, new TextBlock());

            // Each frame starts with its tool and that tool's Tools entry, so it shows the same
            // object that a later lookup on that tool returns.
            ToolFrame1 = new ToolFrameVM(this) { ToolVM = Tool1, ToolContent = Tools[Tool1] };
            ToolFrame2 = new ToolFrameVM(this) { ToolVM = Tool2, ToolContent = Tools[Tool2] };
            ToolFrame3 = new ToolFrameVM(this) { ToolVM = Tool3, ToolContent = Tools[Tool3] };
            ToolFrame4 = new ToolFrameVM(this) { ToolVM = Tool4, ToolContent = Tools[Tool4] };
        }

        private ToolLayout _ToolLayout;
        public ToolLayout ToolLayout
        {
            get { return _ToolLayout; }
            set 
            { 
                // Stores the value before UpdateLayout runs, so the switch sees the new layout,
                // and only then notifies bindings.
                _ToolLayout = value;
                UpdateLayout();

                RaisePropertyChanged("ToolLayout");
            }
        }

        /// <summary>
        /// Switches on the layout type that is currently used.
        /// </summary>
        private void UpdateLayout()
        {
            switch (ToolLayout)
            {
                case ToolLayout.Layout_Single:
                    break;
                case ToolLayout.Layout_Dual_Horizontal:
                    break;
                case ToolLayout.Layout_Dual_Vertical:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Typed as object but set to ToolFrameVM instances by the constructor; each setter raises
        /// its own name, so a view bound to one slot updates when that slot is replaced.
        /// </summary>
        private object _ToolFrame1;
        public object ToolFrame1
        {
            get { return _ToolFrame1; }
            set { _ToolFrame1 = value; RaisePropertyChanged("ToolFrame1"); }
        }

        private object _ToolFrame2;
        public object ToolFrame2
        {
            get { return _ToolFrame2; }
            set { _ToolFrame2 = value; RaisePropertyChanged("ToolFrame2"); }
        }

        private object _ToolFrame3;
        public object ToolFrame3
        {
            get { return _ToolFrame3; }
            set { _ToolFrame3 = value; RaisePropertyChanged("ToolFrame3"); }
        }

        private object _ToolFrame4;
        public object ToolFrame4
        {
            get { return _ToolFrame4; }
            set { _ToolFrame4 = value; RaisePropertyChanged("ToolFrame4"); }
        }
    }
}
