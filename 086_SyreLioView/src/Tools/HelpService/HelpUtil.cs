/*
 * Finds a help key for the control that has keyboard focus and shows the matching help page in a
 * dialog that runs on its own STA thread. HandleF1Key uses an open F1 tooltip's key if there is
 * one. Otherwise it maps the native focus handle to a WPF or Windows Forms object and searches
 * that object's ancestors or descendants for an IHelpService. ShowHelp(string) builds the link and
 * stores it in the shared view model. It then starts the dialog thread, which is created on first
 * use and dropped when its window closes.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Common.Logging;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.WPF.ControlHost;

namespace SyreLio.View.Tools.HelpService
{
    public static class HelpUtil
    {
        #region dll import declearations

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr GetFocus();

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern IntPtr GetParent(IntPtr hWnd);

        #endregion

        /// <summary>
        /// Created on first access and reused for every dialog, so a link stored before the thread
        /// starts is already in the model the new dialog receives.
        /// </summary>
        private static HelpDialogViewModel helpDialogViewModel;

        public static HelpDialogViewModel HelpDialogViewModel
        {
            get
            {
                if (helpDialogViewModel == null)
                {
                    helpDialogViewModel = new HelpDialogViewModel();
                }

                return helpDialogViewModel;
            }
        }

        public static HelpDialog HelpDialog;
        private static Thread worker;
        /// <summary>
        /// Holds the result of RecursiveFindHelpKeyInsideElementHost. It must be reset to null
        /// before each search, because once it is set the search never overwrites it.
        /// </summary>
        private static string foundKey;

        public static Thread Worker
        {
            get
            {
                if (worker == null)
                {
                    // The thread builds the dialog, shows it and then runs a dispatcher loop. That
                    // loop ends when the Closed handler shuts the dispatcher down. The handler
                    // also clears worker, so the next Worker access creates a new thread, since a
                    // finished Thread cannot be started again.
                    worker =
                        new Thread(() =>
                        {
                            HelpDialog = new HelpDialog(HelpDialogViewModel);
                            HelpDialog.Title = SyreLio.View.Help.Properties.Resources.HelpDialogTitle;
                            HelpDialog.Show();

                            HelpDialog.Closed +=
                                (sender, e) =>
                                {
                                    HelpDialog.Dispatcher.InvokeShutdown();
                                    worker = null;
                                };

                            Dispatcher.Run();
                        });

                    // WPF windows need an STA thread, and a background thread does not keep the
                    // process alive on exit.
                    worker.SetApartmentState(ApartmentState.STA);
                    worker.IsBackground = true;
                }

                return worker;
            }
        }
        
        public static bool ContainsKey(string helpKey)
        {
            return !string.IsNullOrWhiteSpace(helpKey) && EASApplicationContext.Instance.HelpSettingsModel.HelpTopic.ContainsKey(helpKey);
        }

        public static void ShowHelp(string helpKey)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                log.Info("Show Help Key = " + helpKey);
                // The link is the help folder plus the default path, followed by an optional "#!"
                // fragment. A key containing "Documents/" is appended as it is, and a key found in
                // HelpTopic appends its mapped value. Any other key, including null or empty,
                // leaves the default page; for example, "Documents/a" gives
                // folder+path+"#!Documents/a".
                string helpLink = EASApplicationContext.Instance.HelpSettingsModel.HelpFolder + EASApplicationContext.Instance.HelpSettingsModel.DefaultPath;
                
                if (helpKey != null && helpKey.Contains("Documents/"))
                {
                    helpLink = helpLink + @"#!" + helpKey;
                }
                else if (helpKey != null && EASApplicationContext.Instance.HelpSettingsModel.HelpTopic.ContainsKey(helpKey))
                {
                    helpLink = helpLink + "#!" + EASApplicationContext.Instance.HelpSettingsModel.HelpTopic[helpKey];
                }
                // The link is set before the thread check: a running dialog reacts by coming to
                // the front, while a new dialog gets the model with the link already stored.
                HelpDialogViewModel.Link = helpLink;

                // Starts the dialog thread only if none is running.
                if (Worker.IsAlive == false) Worker.Start();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// Shows the help for the specified input object.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public static void ShowHelp(object obj)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                if (obj == null)
                {
                    log.Info("No focus control found, shows default help");
                    ShowHelp(string.Empty);
                    return;
                }

                // First, the element's visual tree is searched for a focused element, and the
                // search climbs upward from there. If nothing in the tree has focus, the tree is
                // searched from the bottom up for any element or DataContext that provides a key.
                if (obj is System.Windows.UIElement) // either a WPF window or a ElementHost (embeded WPF) inside a winform window shows this behavior
                {
                    object foundObject = null;
                    RecursiveFindFocusControlInsideElementHost(obj, ref foundObject);

                    if (foundObject == null)
                    {
                        foundKey = null;
                        RecursiveFindHelpKeyInsideElementHost(obj);
                        ShowHelp(foundKey);
                        return;
                    }

                    var helpKey = RecursiveFindHelpKey(foundObject);
                    ShowHelp(helpKey);
                    return;
                }
                
                // Anything that is not a UIElement is searched through its parents as a Windows
                // Forms control.
                log.Info("Focus control is System.Windows.Forms.Control " + obj.ToString());

                var controlHelpKey = RecursiveFindHelpKey(obj);
                ShowHelp(controlHelpKey);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public static void HandleF1Key()
        {
            // An open tooltip's key takes priority over the focused control.
            if (ToolTipWithF1Helper.IsThereToolTipOpen)
            {
                ShowHelp(ToolTipWithF1Helper.HelpKey);
                return;
            }
            
            var focusedObject = GetFocusedControl();

            if (focusedObject == null)
            {
                return;
            }
            ShowHelp(focusedObject);
        }

        /// <summary>
        /// Checks run in this order: the object itself, then a ControlHostWindow's hosted control
        /// or its DataContext, then a WfControlHostWindow's hosted control. A host without a
        /// provider continues to the later checks. Windows Forms controls and FrameworkElements
        /// then climb their parents. The method returns an empty string when the chain ends without
        /// a match, and ShowHelp(string) turns that into the default page.
        /// </summary>
        private static string RecursiveFindHelpKey(object obj)
        {
            string helpKey = string.Empty;
            
            if (obj == null)
            {
                return string.Empty;
            }

            if (obj is IHelpService) // if the control is a viewmodel which can provide help
            {
                log.Info("Focus control found " + obj.ToString());
                return (obj as IHelpService).HelpKey;
            }

            if (obj is ControlHostWindow)
            {
                var controlHost = obj as ControlHostWindow;
                if (controlHost.HostedControl != null)
                {
                    IHelpService helpService = controlHost.HostedControl as IHelpService ?? controlHost.HostedControl.DataContext as IHelpService;
                    if (helpService != null)
                    {
                        return helpService.HelpKey;
                    }
                }
            }

            if (obj is WfControlHostWindow)
            {
                var controlHost = obj as WfControlHostWindow;
                if (controlHost.HostedControl != null)
                {
                    IHelpService helpService = controlHost.HostedControl as IHelpService;
                    if (helpService != null)
                    {
                        return helpService.HelpKey;
                    }
                }
            }

            if (obj is System.Windows.Forms.Control) // if the control is windows.forms can't check viewmodel therefore check control's parent
            {
                log.Info("Focus control found " + obj.ToString());
                if ((obj as System.Windows.Forms.Control).Parent != null)
                {
                    helpKey = RecursiveFindHelpKey((obj as System.Windows.Forms.Control).Parent);
                }
                else
                {
                    // Embeded WPF control
                    System.Windows.Forms.Control control = obj as System.Windows.Forms.Control;

                    object foundObject = null;
                    // A Windows Forms control with no Parent is mapped through its native parent
                    // handle back to WPF content, and the focused element inside that content is
                    // searched.
                    RecursiveFindFocusControlInsideElementHost(GetWindowFromHandle(GetParent(control.Handle)), ref foundObject);
                    helpKey = RecursiveFindHelpKey(foundObject);
                }
            }
                        
            if (obj is System.Windows.FrameworkElement) // if the control is wpf can check viewmodel, if no viewmodel assigned to datacontext, check parent(s)
            {
                System.Windows.FrameworkElement control = obj as System.Windows.FrameworkElement;
                if (control.DataContext is IHelpService)
                {
                    log.Info("Focus control found " + obj.ToString());
                    return (control.DataContext as IHelpService).HelpKey;
                }

                if (control.Parent != null)
                {
                    helpKey = RecursiveFindHelpKey(control.Parent);
                }
                else
                {
                    // An element with no logical parent still reaches its container through the
                    // visual tree.
                    System.Windows.DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(control);
                    helpKey = RecursiveFindHelpKey(parent);
                }
            }

            return helpKey;
        }

        /// <summary>
        /// Walks the visual tree depth-first. Each focused element it meets overwrites returnObj,
        /// so the last one in traversal order wins. If nothing has focus, returnObj is left
        /// unchanged. Children that are not FrameworkElements are not searched.
        /// </summary>
        private static void RecursiveFindFocusControlInsideElementHost(object obj, ref object returnObj)
        {
            if (obj is System.Windows.FrameworkElement)
            {
                System.Windows.FrameworkElement element = obj as System.Windows.FrameworkElement;

                if (element.IsFocused)
                {
                    returnObj = element;
                }

                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(element); i++)
                {
                    System.Windows.DependencyObject child = VisualTreeHelper.GetChild(element, i);
                    RecursiveFindFocusControlInsideElementHost(child, ref returnObj);
                }
            }
        }

        /// <summary>
        /// Children are searched before their parent, so the deepest provider in the first branch
        /// that yields a non-null key wins, and later nodes return without overwriting it. When one
        /// node matches as itself and also through its DataContext, the DataContext key replaces
        /// the other.
        /// </summary>
        private static void RecursiveFindHelpKeyInsideElementHost(object obj)
        {
            if (obj is System.Windows.FrameworkElement)
            {
                System.Windows.FrameworkElement element = obj as System.Windows.FrameworkElement;

                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(element); i++)
                {
                    System.Windows.DependencyObject child = VisualTreeHelper.GetChild(element, i);
                    RecursiveFindHelpKeyInsideElementHost(child);
                }

                if (foundKey != null)
                    return;
                if (obj is IHelpService) // if the control is a viewmodel which can provide help
                {
                    log.Info("Focus control found " + obj.ToString());
                    foundKey = (obj as IHelpService).HelpKey;
                }

                if (element.DataContext is IHelpService)
                {
                    log.Info("Focus control found " + obj.ToString());
                    foundKey = (element.DataContext as IHelpService).HelpKey;
                }    
                
            }
        }
        #region Helper methods

        /// <summary>
        /// GetFocus returns the focused window only if it belongs to the calling thread's message
        /// queue; a zero handle means nothing has focus.
        /// </summary>
        static object GetFocusedControl()
        {
            IntPtr focus = GetFocus();

            if (focus != IntPtr.Zero)
            {
                return GetWindowFromHandle(focus);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Tries three mappings in turn. A WPF HwndSource gives the first logical child of its root
        /// visual. A Windows Forms handle gives its control. Any other handle repeats the lookup on
        /// its native parent, and a zero handle ends the search with null.
        /// </summary>
        static object GetWindowFromHandle(IntPtr WindowHandle)
        {
            if (WindowHandle == IntPtr.Zero)
            {
                return null;
            }

            HwndSource source = HwndSource.FromHwnd(WindowHandle);
            if (source != null)
            {
                System.Windows.DependencyObject rootVisual = source.RootVisual;
                IEnumerable visualChildren = System.Windows.LogicalTreeHelper.GetChildren(rootVisual);

                IEnumerator e = visualChildren.GetEnumerator();
                e.MoveNext();

                return e.Current;
            }

            System.Windows.Forms.Control winform = System.Windows.Forms.Control.FromHandle(WindowHandle);
            if (winform != null)
            {
                return winform;
            }

            return GetWindowFromHandle(GetParent(WindowHandle));
        }

        #endregion

        private static readonly ILog log = LogManager.GetLogger(typeof(HelpUtil));
    }
}
