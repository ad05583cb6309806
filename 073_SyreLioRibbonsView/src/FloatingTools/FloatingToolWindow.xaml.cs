using System;
using System.Windows;
using SyreLio.Core.Model;
using SyreLio.Ribbons.ViewModel.FloatingTools;
using SyreLio.Settings.Model;
using SyreLio.View.Tools;

namespace SyreLio.Ribbons.View.FloatingTools
{
    /// <summary>
    /// A tool shown in a window of its own, over a FloatingToolVM: the tool's ribbon above its view.
    /// The window's place, size and state are kept in the floating model.
    /// </summary>
    public partial class FloatingToolWindow : Window
    {
        private IToolView _toolView;

        public FloatingToolWindow()
        {
            InitializeComponent();

            SourceInitialized += FloatingToolWindow_SourceInitialized;
            LocationChanged += FloatingToolWindow_LocationChanged;
            SizeChanged += FloatingToolWindow_SizeChanged;
            StateChanged += FloatingToolWindow_StateChanged;
            Closed += FloatingToolWindow_Closed;
        }

        /// <summary>
        /// The window opens at the default place and size instead of those of its floating model.
        /// </summary>
        public bool UseDefaultSettings { get; set; }

        /// <summary>
        /// The view shown in the window; set after DataContext, it is handed the window's tool model.
        /// </summary>
        public IToolView ToolView
        {
            get { return _toolView; }
            set
            {
                _toolView = value;

                var vm = DataContext as FloatingToolVM;
                if (_toolView != null && vm != null)
                {
                    _toolView.ToolModel = vm.ToolModel;

                    if (vm.ToolModel.IsFloatingReplication)
                    {
                        var viewer = _toolView as ISupportViewer;
                        if (viewer != null)
                        {
                            viewer.IsInViewer = true;
                        }
                    }
                    else
                    {
                        OpenFlotingToolsContainer.Instance.Add(_toolView);
                    }
                }

                toolViewHost.Content = _toolView;
            }
        }

        private FloatingToolModel FloatingModel
        {
            get
            {
                var vm = DataContext as FloatingToolVM;
                return vm == null ? null : vm.FloatingModel;
            }
        }

        private void FloatingToolWindow_SourceInitialized(object sender, EventArgs e)
        {
            FloatingToolModel model = FloatingModel;
            if (UseDefaultSettings || model == null || model.ActualWidth <= 0 || model.ActualHeight <= 0)
            {
                return;
            }

            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = model.Left;
            Top = model.Top;
            Width = model.ActualWidth;
            Height = model.ActualHeight;
        }

        private void FloatingToolWindow_LocationChanged(object sender, EventArgs e)
        {
            FloatingToolModel model = FloatingModel;
            if (model != null && WindowState == WindowState.Normal)
            {
                model.Left = Left;
                model.Top = Top;
            }
        }

        private void FloatingToolWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FloatingToolModel model = FloatingModel;
            if (model != null && WindowState == WindowState.Normal)
            {
                model.ActualWidth = ActualWidth;
                model.ActualHeight = ActualHeight;
            }
        }

        private void FloatingToolWindow_StateChanged(object sender, EventArgs e)
        {
            FloatingToolModel model = FloatingModel;
            if (model != null)
            {
                model.WindowState = WindowState;
            }
        }

        /// <summary>
        /// A floating tool's view goes back to the factory and its model is kept among the closed
        /// floating tools; a viewer of a docked tool lets go of that tool.
        /// </summary>
        private void FloatingToolWindow_Closed(object sender, EventArgs e)
        {
            var vm = DataContext as FloatingToolVM;
            if (vm == null || vm.ToolModel == null)
            {
                return;
            }

            if (vm.ToolModel.IsFloatingReplication)
            {
                var viewer = _toolView as ISupportViewer;
                if (viewer != null)
                {
                    viewer.ClearViewer();
                    viewer.IsInViewer = false;
                }

                if (_toolView != null)
                {
                    _toolView.ToolModel = null;
                }

                vm.ToolModel.IsFloatingReplication = false;
                vm.ToolModel.FloatingToolWindow = null;
                return;
            }

            vm.ToolModel.Visible = false;
            vm.ToolModel.Deactivate();

            if (_toolView != null)
            {
                OpenFlotingToolsContainer.Instance.Remove(_toolView);
                ToolViewFactory.Instance.ReturnToolView(_toolView);
            }

            ViewSettings settings = EASApplicationContext.Instance.CurrentSettingsModel.ViewSettings;
            if (vm.FloatingModel != null && settings.OpenedFloatingTools.Remove(vm.FloatingModel))
            {
                settings.ClosedFloatingTools[vm.FloatingModel.ID] = vm.FloatingModel;
            }
        }
    }
}
