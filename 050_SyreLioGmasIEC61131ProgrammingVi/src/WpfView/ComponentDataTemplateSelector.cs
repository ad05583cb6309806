/*
 * Picks a data template for a component tab in code rather than XAML. Only a ComponentTabViewModel
 * whose component is a program written in FBD gets a template, which builds a ComponentHost
 * pairing the FBD editor with its panel. Every other component type and language, and any item of
 * another type, falls through to a null result.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.ViewModel;

namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
    public class ComponentDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The 'as' cast leaves vm null for items of any other type, so they skip both switches
            // and reach the final null return.
            var vm = item as ComponentTabViewModel;
            if (vm != null)
            {
                DataTemplate template;
                switch (vm.Component.ComponentType)
                {
                    case ComponentType.GlobalDefines:
                        break;
                    case ComponentType.Variables:
                        break;
                    case ComponentType.Profiles:
                        break;
                    case ComponentType.DataTypes:
                        break;
                    case ComponentType.Program:
                        var program = vm.Component as ProgramModel;
                        // The language is read from the component cast to ProgramModel, so a
                        // Program component is expected to be a ProgramModel.
                        switch (program.ProgramLanguage)
                        {
                            case ProgramLanguage.None:
                                break;
                            case ProgramLanguage.ST:
                                break;
                            case ProgramLanguage.IL:
                                break;
                            case ProgramLanguage.FBD:

                                // A fresh template is built on every call. Its visual tree is a
                                // factory, so each time WPF applies the template it constructs a
                                // new ComponentHost instance.
                                template = new DataTemplate();
                                template.VisualTree = new FrameworkElementFactory(typeof(ComponentHost<FbdEditor, FbdEditorPanel>));

                                return template;

                            case ProgramLanguage.LD:
                                break;
                            case ProgramLanguage.SFC:
                                break;
                            default:
                                break;
                        }
                        break;
                    case ComponentType.Graphic:
                        break;
                    default:
                        break;
                }
            }

        	// This is the result for every case that only breaks out of the switches.
        	return null;
        }
    }
}
