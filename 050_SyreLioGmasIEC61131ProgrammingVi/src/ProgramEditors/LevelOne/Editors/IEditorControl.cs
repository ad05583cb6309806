/*
 * Lets callers reach a level-one editor control's view model and obtain its editor panel.
 */
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.ViewModel;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors
{
    public interface IEditorControl
    {
        EditorViewModel EditorViewModel { get; }
        EditorPanel GetEditorPanel();
    }
}
