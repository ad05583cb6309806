/*
 * A TabControl that builds each tab's content itself, using the tab's ComponentTabViewModel,
 * instead of relying on templates. The control's own DataContext must be a
 * GmasProgrammingViewModel before items are prepared, because the shared programming model is
 * taken from it for every editor. Content is chosen first by component type and then, for
 * programs, by language. Windows Forms editors are wrapped in a WindowsFormsHost, and those hosts
 * also get the view model and a ModifyBehavior attached. Home and End key presses are redirected
 * to the selected tab's hosted inner editor as native key messages.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.WpfView.Behaviors;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.GmasIEC61131Programming.ViewModel.Profiles;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using System.Windows.Interactivity;

using Control = System.Windows.Forms.Control;

namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
    public class TabControlCustom : TabControl
    {
        /// <summary>
        /// The preview (tunnelling) override sees Home and End before the tab control's own key
        /// handling runs. The keys are forwarded only when the selected content is an
        /// IComponentHost whose panel and inner editor both exist.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e) 
        {
            switch (e.Key) 
            {
                case Key.Home:
                    var component = SelectedContent as IComponentHost;

                    if (component != null && component.GetPanel() != null && component.GetPanel().InnerEditor != null) 
                    {
                        // SendMessage posts WM_KEYDOWN straight to the inner editor's window
                        // handle. Marking the event handled and returning skips the base handling,
                        // so the tab control does not also act on the key.
                        CWnd.SendMessage(component.GetPanel().InnerEditor.Handle, CWnd.WM_KEYDOWN, CWnd.VK_HOME, new IntPtr(0));
                        e.Handled = true;
                        return;
                    }
                    // If there is no hosted editor, the key goes on to the base handling
                    // unchanged.
                    break;
          
                case Key.End:
                    var component1 = SelectedContent as IComponentHost;

                    if (component1 != null && component1.GetPanel() != null && component1.GetPanel().InnerEditor != null) 
                    {
                        CWnd.SendMessage(component1.GetPanel().InnerEditor.Handle, CWnd.WM_KEYDOWN, CWnd.VK_END, new IntPtr(0));
                        e.Handled = true;
                        return;
                    }
                    break;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Containers that are not TabItems, and items that are not ComponentTabViewModel, skip all
        /// preparation, including the base call.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var tabItem = element as TabItem;
            var vm = item as ComponentTabViewModel;

            if (tabItem != null && vm != null)
            {
                // The base call runs first, so the Content assigned below replaces whatever the
                // base preparation put there.
                base.PrepareContainerForItemOverride(element, vm);

                tabItem.DataContext = vm;

                // GetContent builds a new element every time a container is prepared. It may
                // return null, and the tab is then left empty.
                var fe = GetContent(vm);
                // Only elements that are WindowsFormsHost instances get the view model as
                // DataContext and the ModifyBehavior. The Profiles view returned by GetContent is
                // not one of these.
                if (fe is WindowsFormsHost)
                {
                    fe.DataContext = vm;
                    Interaction.GetBehaviors(fe).Add(new ModifyBehavior());
                }
                tabItem.Content = fe;
            }
        }

        /// <summary>
        /// Returns null for a null view model, for programs with language None or
        /// unknown, and for unknown component types.
        /// </summary>
        public FrameworkElement GetContent(ComponentTabViewModel vm)
        {
            if (vm != null)
            {
                // The programming model for every editor comes from the tab control's DataContext,
                // not from the tab's view model.
                var programmingVm = DataContext as GmasProgrammingViewModel;

                var mot = vm as EditorTabViewModel;

        	    // For editor tabs, the shared programming model is copied onto the editor view
        	    // model before any control is built. This happens before the switch, so it applies
        	    // whatever the component type.
        	    if (mot != null)
        	    {
        	        mot.Editor.ProgrammingModel = (DataContext as GmasProgrammingViewModel).ProgrammingModel;
        	    }

                ProgramModel program;

                switch (vm.Component.ComponentType)
                {
                    case ComponentType.GlobalDefines:
                        // Global definitions, dictionary, profile and data type tabs are built on
                        // the component's Project.
                        return new WindowsFormsHost()
                        {
                            Child = new GlobalDefinesEditorPanel((programmingVm).ProgrammingModel, vm.Component.Project)
                        };
                    // Variables and DataTypes both use a DictionaryControl on the project. Only
                    // the Variables tab passes true as the third argument.
                    case ComponentType.Variables:
                        return new WindowsFormsHost()
                        {

                            Child = new DictionaryControl((programmingVm).ProgrammingModel, vm.Component.Project, true)
                        };


                    case ComponentType.Program:
                        program = vm.Component as ProgramModel;

                        // The editor and panel pair is picked by the program's language. None and
                        // unknown languages break out of the switch, which leads to null.
                        switch (program.ProgramLanguage)
                        {
                            case ProgramLanguage.None:
                                break;
                            case ProgramLanguage.ST:
                                // 'Editor = { ... }' is a nested object initializer. It sets
                                // EditorViewModel on the Editor object the host already has,
                                // rather than assigning a new Editor.
                                return new ComponentHost<StEditor, StEditorPanel>
						        	{
						        		Editor =
						        		{
                                            EditorViewModel = (vm as EditorTabViewModel).Editor
						        		}
						        	};

                            case ProgramLanguage.IL:
						        	return new ComponentHost<IlEditor, IlEditorPanel>
						        	{
						        		Editor =
						        		{
                                            EditorViewModel = (vm as EditorTabViewModel).Editor
						        		}
						        	};

                            case ProgramLanguage.FBD:
						        	return new ComponentHost<FbdEditor, FbdEditorPanel>
						        	{
						        		Editor =
						        		{
                                            EditorViewModel = (vm as EditorTabViewModel).Editor
						        		}
						        	};

                            case ProgramLanguage.LD:
						        	return new ComponentHost<LdEditor, LdEditorPanel>
						        	{
						        		Editor =
						        		{
                                            EditorViewModel = (vm as EditorTabViewModel).Editor
						        		}
						        	};

                            case ProgramLanguage.SFC:
                                // SFC programs also need the tab to be an SFCEditorTabViewModel,
                                // which supplies the level-two startup layout along with the
                                // editor view model.
                                return new ComponentHost<SfcEditor, SfcEditorPanel>
						        	{
						        		Editor =
						        		{
						        			SfcLevelTwoStartupLayout = (vm as SFCEditorTabViewModel).SfcLevelTwoStartupLayout,
                                            EditorViewModel = (vm as EditorTabViewModel).Editor
						        		}
						        	};

                            default:
                                break;
                        }
                        break;
                    case ComponentType.Profiles:
                        // Profiles gets a WPF view built on a new view model over the programming
                        // model and the project, so no WindowsFormsHost is involved.
                        return new ProfilesEditorView(new ProfilesEditorViewModel(programmingVm.ProgrammingModel, vm.Component.Project));

                     case ComponentType.DataTypes:
                         return new WindowsFormsHost()
                                    {
                                        Child = new DictionaryControl((programmingVm).ProgrammingModel, vm.Component.Project)
                                    };
                        
                    case ComponentType.Graphic:
                        // Graphic components follow the same ComponentHost pattern as the program
                        // editors. The tab is cast to EditorTabViewModel to obtain its editor view
                        // model.
                        return new ComponentHost<GraphicEditor, GraphicEditorPanel>
                            {
                                Editor = { EditorViewModel = (vm as EditorTabViewModel).Editor }
                            };
                    default:
                        break;
                }
            }
            return null;
        }


    }
}
