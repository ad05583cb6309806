/*
 * Opens a floating window for the tool id carried by a FloatingWindowCommandParameter. It returns
 * quietly if the parameter or the tool model is missing. If a view for the tool is already
 * floating, a tool that allows only one window has that window brought forward instead. A tool
 * that allows several is capped by MultipleFloatingWindowsCount. The floating model comes from the
 * parameter, from the saved closed-tool settings, or is created new. The window is then built,
 * shown, and the tool activated and made visible.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Ribbons.ViewModel.FloatingTools;
using SyreLio.Settings.Model;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Properties;
using SyreLio.View.Tools;

namespace SyreLio.Ribbons.View.FloatingTools.Commands
{
    public class CreateFloatingWindowCommand : ICommand
    {
        public static string CreateTargetGroupId = "CreateTargetGroup";
        private event EventHandler m_CanExecuteChanged;
        public IActionBase Action { get; set; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            FloatingWindowCommandParameter floatingParameter = parameter as FloatingWindowCommandParameter;
            if (floatingParameter == null)
            {
                return;
            }

            string toolId = floatingParameter.ToolId;

            IToolModel toolModel = ToolModelFactory.Instance.GetToolModel(toolId);

            if (toolModel == null)
            {
                return;
            }

            // Set before the limit checks, so the flag stays true even when an early return below
            // opens no window.
            toolModel.IsFloating = true;

            IToolView floatingToolView = OpenFlotingToolsContainer.Instance.GetToolViewByID(toolId);
            // A non-null view means at least one floating window for this tool id is already open.
            if (floatingToolView != null)
            {
                if (toolModel.AllowMultipleFloatingWindows == false)
                {
                    Window window = GetParentWindow(floatingToolView);
                    if (window != null)
                    {
                        window.Activate();
                        // For single-window tools the existing window is brought forward and
                        // restored instead of opening a second one.
                        NativeMethods.RestoreWindow(window);
                    }

                    return;
                }

                // Zero means no cap. With a cap of 3 and exactly 3 open views for this id, an info
                // message is shown and no window opens.
                if (toolModel.MultipleFloatingWindowsCount != 0)
                {
                    int count =
                        OpenFlotingToolsContainer.Instance.Where((IToolView i) => i.ToolModel.ID == toolId).Count();
                    if (count == toolModel.MultipleFloatingWindowsCount)
                    {
                        // Reports the "FloatingLimit" message with the cap and the tool's display
                        // name as arguments.
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Info, true, "FloatingLimit",
                                                                          new string[]
                                                                              {
                                                                                  toolModel.MultipleFloatingWindowsCount.ToString
                                                                                    (),
                                                                                  toolModel.DisplayName
                                                                              });

                        return;
                    }
                }
            }

            FloatingToolWindow floatingWindow = new FloatingToolWindow();
            floatingWindow.Title = Resources.ResourceManager.GetString(toolId + "_Name");

            FloatingToolModel floatingModel = floatingParameter.FloatingModel;

            ViewSettings settings =
                EASApplicationContext.Instance.CurrentSettingsModel.ViewSettings;

            // A floating model supplied in the parameter is used as it is and is not added to
            // OpenedFloatingTools.
            if (floatingModel == null)
            {
                if (settings.ClosedFloatingTools.Keys.Contains(toolId))
                {
                    if (toolModel.AllowMultipleFloatingWindows)
                    {
                        // Tools that allow several windows get a copy of the saved model, so their
                        // windows do not share one instance. Single-window tools reuse the saved
                        // object itself.
                        floatingModel = settings.ClosedFloatingTools[toolId].GetCopy();
                    }
                    else
                    {
                        floatingModel = settings.ClosedFloatingTools[toolId];
                    }
                }
                else
                {
                    // With no saved layout for this tool, the window is told to use default
                    // settings on a fresh model.
                    floatingWindow.UseDefaultSettings = true;
                    floatingModel = new FloatingToolModel(toolId);
                }

                settings.OpenedFloatingTools.Add(floatingModel);
            }

            var vm = new FloatingToolVM(toolId, toolModel, floatingModel);
            floatingWindow.DataContext = vm;
            // The view is borrowed under the plain tool id, while the replication command borrows
            // under "<id>_Viewer".
            floatingWindow.ToolView = ToolViewFactory.Instance.BorrowToolView(toolId);
            vm.ToolModel.FloatingToolWindow = floatingWindow;

            floatingWindow.Show();

            // Once the window is shown the tool is activated with the current toolset's selection,
            // then marked visible, as a docked tool is.
            MainModel.Instance.CurrentActivity.CurrentToolset.ActivateTool(toolModel);
            toolModel.Visible = true;
        }

        /// <summary>
        /// Returns the window recorded on the view's tool model, or null when the view or its model
        /// is missing.
        /// </summary>
        private Window GetParentWindow(IToolView selectedTool)
        {
            Window window = null;

            if (selectedTool != null && selectedTool.ToolModel != null)
            {
                window = selectedTool.ToolModel.FloatingToolWindow;
            }

            return window;
        }

        public event EventHandler CanExecuteChanged
        {
            add { m_CanExecuteChanged += value; }
            remove { m_CanExecuteChanged -= value; }
        }
    }
}
