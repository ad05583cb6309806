/*
 * Hosts an inner tool view and frames it with a toolbar driven by the VmToolWithToolbar found in
 * DataContext. A WPF user control is placed directly as content, and any other tool is wrapped in
 * a WindowsFormsHost. The setters for the toolset, tool model, tree model and panel ID store the
 * value locally, then pass it to the view model and, where the inner tool supports it, to the
 * inner tool. Key presses either run matching toolbar buttons through RunCommandByKey or are
 * republished as Windows Forms key events through the messenger. The view model is looked up from
 * DataContext on each call, so every forwarding step is skipped when DataContext is unset or of
 * another type.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using SyreLio.Tools.Model;
using Common.Logging;
using System.Windows.Forms.Integration;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Core.UI.Tree;
using SyreLio.View.Tools.ViewModel;
using System.Windows.Forms;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Base.Prism;
using SyreLio.View.Model;
using SyreLio.View.Model.Toolbar;
using SyreLio.Settings.Model;
using SyreLio.View.WinStyle;
using SyreLio.Communication.Base;
using System.Windows.Input;
using System.ComponentModel;
using SyreLio.Core.Model;

namespace SyreLio.View.Tools
{
    /// <summary>
    /// Interaction logic for ToolWithToolbar.xaml
    /// </summary>
    public partial class ToolWithToolbar : System.Windows.Controls.UserControl, IToolView, IHelpService, IToolViewWithTreeModel, IColoredToolView
    {
        ILog log = LogManager.GetLogger(typeof(ToolWithToolbar));

        IToolsetModel _toolsetModel;
        IToolModel _toolModel;
        ITreeModel _treeModel;
        IToolView _innerTool;
        List<ToolStripItemModel> _toolStripItemModels;
        Dictionary<string, List<ToolStripItemModel>> _subToolStripItemModels;
        List<System.Windows.Controls.Control> _oldControls;

        ToolSelectorVM _ToolSelectorVM;
        ElementHost _host;
        int _panelID;

        public ToolWithToolbar()
        {
            InitializeComponent();
        }

        #region IToolView Members

        public IToolsetModel ToolsetModel
        {
            get
            {
                return _toolsetModel;
            }
            set
            {
                _toolsetModel = value;
                // Tree models reach the inner tool only when it implements
                // IToolViewWithTreeModels. Setting the toolset before InnerTool skips this step,
                // because the InnerTool setter does not repeat it.
                if (this.InnerTool is IToolViewWithTreeModels)
                    (this.InnerTool as IToolViewWithTreeModels).TreeModels = this._toolsetModel.TreeModels;
                VmToolWithToolbar VmToolWithToolbar = DataContext as VmToolWithToolbar;
                if (VmToolWithToolbar != null)
                {
                    VmToolWithToolbar.ToolsetModel = _toolsetModel;
                }
            }
        }

        public void SetColorScheme(ColorSchemeEnum scheme)
        {
            var toolView = InnerTool;

            System.Windows.Forms.Control ctrl = toolView as System.Windows.Forms.Control;

            if (ctrl != null)
            {
                // Only Windows Forms inner tools are styled, using the style registered for the
                // base Control type; WPF inner tools are left as they are.
                ControlStyleHelper.Instance.StyleDictionary[typeof(System.Windows.Forms.Control)].ApplyStyle(ctrl, scheme);
            }
        }

        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                _toolModel = value;

                VmToolWithToolbar VmToolWithToolbar = DataContext as VmToolWithToolbar;

                if (VmToolWithToolbar != null)
                {
                    // The view model gets the new model first, and UpateUIChanges runs only after
                    // the inner tool has received it as well.
                    VmToolWithToolbar.ChangeToolModel(value);
                }

                // A null model, or a model set before any inner tool exists, stays only in the
                // field. Only the Windows Forms branch of InnerTool hands the stored model over
                // later.
                if (_toolModel != null && _innerTool != null)
                {
                    _innerTool.ToolModel = _toolModel;

                    if (VmToolWithToolbar != null)
                    {
                        VmToolWithToolbar.UpateUIChanges();
                    }
                }
            }
        }

        public ITreeModel TreeModel
        {
            get
            {
                return _treeModel;
            }
            set
            {
                _treeModel = value;
                // Without an inner tool, the tree model waits in the field, and only the Windows
                // Forms branch of InnerTool applies it later.
                if (_innerTool != null && _innerTool is IToolViewWithTreeModel)
                    ((IToolViewWithTreeModel)_innerTool).TreeModel = _treeModel;
            }
        }

        public IToolView InnerTool
        {
            get
            {
                return _innerTool;
            }
            set
            {
                // A null value is ignored, so the previous inner tool stays in place.
                if (value != null)
                {
                    // WPF user controls become the content directly and receive neither the stored
                    // tool model nor the tree model here. For them, set ToolModel and TreeModel
                    // after InnerTool.
                    if (value is System.Windows.Controls.UserControl)
                    {
                        _innerTool = value;
                        this.InnerContent.Content = _innerTool;
                        return;
                    }
                    else
                    {
                        _innerTool = value;
                        if (_innerTool != null)
                        {
                            // Any tool that is not a UserControl is treated as a Windows Forms
                            // control: it first gets the stored models and is then wrapped in a
                            // new host. If it is not a Forms Control, the as-cast gives the host a
                            // null child.
                            WindowsFormsHost host = new WindowsFormsHost();
                            _innerTool.ToolModel = _toolModel;
                            if (_innerTool is IToolViewWithTreeModel)
                                ((IToolViewWithTreeModel)_innerTool).TreeModel = _treeModel;
                            host.Child = _innerTool as System.Windows.Forms.Control;
                            this.InnerContent.Content = host;
                            return;
                        }
                    }

                    return;
                }
            }
        }

        public List<ToolStripItemModel> ToolStripItemModels
        {
            get { return _toolStripItemModels; }
        }

        public void InitToolStrip()
        {
        }

        public Dictionary<string, List<ToolStripItemModel>> SubToolStripItemModels
        {
            get { return _subToolStripItemModels; }
        }

        public int PanelID
        {
            get
            {
                return _panelID;
            }
            set
            {
                _panelID = value;
                VmToolWithToolbar VmToolWithToolbar = DataContext as VmToolWithToolbar;
                if (VmToolWithToolbar != null)
                {
                    VmToolWithToolbar.PanelID = value;
                }
            }
        }

        public void RunCommandByKey(Key key)
        {
            VmToolWithToolbar VmToolWithToolbar = DataContext as VmToolWithToolbar;
            if (VmToolWithToolbar != null)
            {
                if (VmToolWithToolbar.ExtraItems != null)
                {
                    // Every toolbar button whose KeyToExec equals the key's enum name (for example
                    // "F5") and whose command can execute on the current tool model is run. When
                    // several buttons match, all of them run in list order, and buttons with an
                    // empty KeyToExec never match.
                    foreach (var item in VmToolWithToolbar.ExtraItems)
                    {
                        var btn = item as ToolbarButtonVM;
                        if (
                            btn != null
                            && !string.IsNullOrEmpty(btn.KeyToExec)
                            && btn.Command.CanExecute(VmToolWithToolbar.ToolModel)
                            && key.ToString() == btn.KeyToExec
                            )
                        {
                            btn.Command.Execute(VmToolWithToolbar.ToolModel);
                        }
                    }
                }
            }
        }

        public void ActivateToolSelector()
        {
            VmToolWithToolbar VmToolWithToolbar = DataContext as VmToolWithToolbar;
            if (VmToolWithToolbar != null)
            {
                VmToolWithToolbar.ShowContent = true;
                VmToolWithToolbar.OnCmdSwapTool();
            }
        }

        public string HelpKey
        {
            get
            {
                // Delegates to the inner tool, so InnerTool must be set before this is read.
                return this.InnerTool.HelpKey;
            }
        }
        #endregion

        private void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Key presses that reach this control are converted to Windows Forms event args and
            // published with a null Editor, whichever inner tool is hosted.
            System.Windows.Forms.KeyEventArgs args = GuiUtils.GetWinFormsKeyEventArgs(e);

            Messenger.Instance.GetEvent<EditorKeyDown>().Publish(new EditorKeyDownData()
            {
                Editor = null,
                Args = args
            });
        }
    }
}
