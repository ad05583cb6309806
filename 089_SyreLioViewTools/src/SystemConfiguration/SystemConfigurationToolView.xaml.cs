/*
 * WPF user control for the system configuration tool that binds itself to a
 * SystemConfigurationViewModel and exposes that view model's tree model, tool model and help key
 * through the tool view interfaces. The constructor loads the XAML and then assigns a new view
 * model, which also sets the DataContext. TreeModel and ToolModel read and write through the
 * DataContext, so they return null or do nothing while it is null.
 */
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Core.PropertyGrid;
using SyreLio.Core.UI.Tree;
using SyreLio.Tools.Model;
using SyreLio.View.Model.SystemConfiguration;

namespace SyreLio.View.Tools.SystemConfiguration
{
    /// <summary>
    /// Interaction logic for SystemConfigurationToolView.xaml
    /// </summary>
    public partial class SystemConfigurationToolView : UserControl, IToolView, IHelpService, IToolViewWithTreeModel
    {
        private DataGrid innerGrid;
        private bool sizeChanged;

        private SystemConfigurationViewModel _propertyEditorVM;
        /// <summary>
        /// Setting this also replaces the DataContext, so the XAML bindings and the TreeModel and
        /// ToolModel members follow the new view model.
        /// </summary>
        public SystemConfigurationViewModel PropertyEditorVM
        {
            get { return _propertyEditorVM; }
            set
            {
                if (_propertyEditorVM == null)
                {
                    _propertyEditorVM = new SystemConfigurationViewModel();
                }
                _propertyEditorVM = value;
                DataContext = _propertyEditorVM;
            }
        }

        public SystemConfigurationToolView()
        {
            this.InitializeComponent();
            this.PropertyEditorVM = new SystemConfigurationViewModel();
        }

        #region IToolView Members

        public ITreeModel TreeModel
        {
            get
            {
                if (this.DataContext != null)
                {
                    return (this.DataContext as SystemConfigurationViewModel).TreeModel;
                }

                return null;
            }

            set
            {
                // The tree model is written only when the new value differs from the current one.
                if (this.DataContext != null &&
                    (this.DataContext as SystemConfigurationViewModel).TreeModel != value)
                {
                    (this.DataContext as SystemConfigurationViewModel).TreeModel = value;
                }
            }
        }

        public IToolModel ToolModel
        {
            get
            {
                if (this.DataContext != null)
                {
                    return (this.DataContext as SystemConfigurationViewModel).ToolModel;
                }

                return null;
            }

            set
            {
                // Unlike TreeModel, the tool model is assigned even when it equals the current
                // value.
                if (this.DataContext != null)
                {
                    (this.DataContext as SystemConfigurationViewModel).ToolModel = value;
                }
            }
        }

        #endregion

        #region IHelpService Members

        /// <summary>
        /// ToolModel is an IToolModel, which extends IHelpService, so the key is read from it directly.
        /// </summary>
        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }

        #endregion
    }
}
