using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using SyreLio.Core.Base.Interfaces;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.DriveProgramming.ViewModel;
using Binding = System.Windows.Data.Binding;
using BindingMode = System.Windows.Data.BindingMode;
using TabControl = System.Windows.Controls.TabControl;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// The program editor tabs, one EditorTabItem per open file. A Windows Forms control, hosted
    /// by DriveProgrammingView1 in a WindowsFormsHost; the tabs themselves are WPF, in an
    /// ElementHost.
    /// </summary>
    public class EditorViewControl : UserControl
    {
        private readonly TabControl _tabControl = new TabControl();
        private DriveProgrammingViewModel _viewModel;

        public EditorViewControl()
        {
            // The selected tab goes to the view model, which puts its file on top of the tabs
            // model.
            _tabControl.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedEditorPage") { Mode = BindingMode.TwoWay });
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = _tabControl });
        }

        public DriveProgrammingViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                _tabControl.DataContext = value;
            }
        }

        private ProgramTabsModel ProgramTabsModel
        {
            get { return _viewModel != null ? _viewModel.ProgramTabsModel : null; }
        }

        private IEnumerable<EditorTabItem> Pages
        {
            get { return _tabControl.Items.OfType<EditorTabItem>(); }
        }

        public int SelectedPageIndex
        {
            get { return _tabControl.SelectedIndex; }
            set { _tabControl.SelectedIndex = value; }
        }

        public EditorTabItem GetPage(IProgramEditorModel programEditorModel)
        {
            return Pages.FirstOrDefault(page => page.ProgramEditorModel == programEditorModel);
        }

        public IEditor GetEditor(IProgramEditorModel programEditorModel)
        {
            EditorTabItem page = GetPage(programEditorModel);
            return page != null ? page.Editor : null;
        }

        /// <summary>
        /// The tab index of the file, or -1 when it has no tab.
        /// </summary>
        public int GetEditorIndex(IProgramEditorModel programEditorModel)
        {
            EditorTabItem page = GetPage(programEditorModel);
            return page != null ? _tabControl.Items.IndexOf(page) : -1;
        }

        /// <summary>
        /// The model of an open file: one with a tab, or one the tabs model holds that has no tab
        /// yet.
        /// </summary>
        public IProgramEditorModel GetEditorModel(string path)
        {
            EditorTabItem tab = Pages.FirstOrDefault(page => string.Equals(page.ProgramEditorModel.FilePath, path, StringComparison.OrdinalIgnoreCase));
            if (tab != null)
            {
                return tab.ProgramEditorModel;
            }
            return ProgramTabsModel != null ? ProgramTabsModel.GetEditorModel(path) : null;
        }

        public IProgramEditorModel GetEditorModel(IEditor editor)
        {
            EditorTabItem tab = Pages.FirstOrDefault(page => page.Editor == editor);
            return tab != null ? tab.ProgramEditorModel : null;
        }

        /// <summary>
        /// Opens a tab with a new editor for the file, records the editor in the tabs model and
        /// brings the tab to the front.
        /// </summary>
        public IEditor AddPage(IProgramEditorModel programEditorModel)
        {
            EditorTabItem page = new EditorTabItem(programEditorModel, ProgramTabsModel);
            if (ProgramTabsModel != null)
            {
                ProgramTabsModel.EditorModelMap.SetEditor(programEditorModel, page.Editor);
            }
            _tabControl.Items.Add(page);
            _tabControl.SelectedItem = page;
            return page.Editor;
        }

        public void CloseTab(IProgramEditorModel programEditorModel)
        {
            EditorTabItem page = GetPage(programEditorModel);
            if (page != null)
            {
                _tabControl.Items.Remove(page);
            }
        }
    }
}
