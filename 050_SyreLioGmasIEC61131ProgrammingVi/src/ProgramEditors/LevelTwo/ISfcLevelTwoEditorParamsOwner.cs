/*
 * Marks an object that carries settable level-two SFC editor parameters.
 */
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    public interface ISfcLevelTwoEditorParamsOwner
    {
        SfcLevelTwoEditorParams LevelTwoEditorParams { get; set; }
    }
}
