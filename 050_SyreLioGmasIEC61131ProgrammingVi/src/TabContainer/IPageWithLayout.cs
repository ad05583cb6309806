/*
 * Tab-page layouts pair one main tool with no auxiliary tool, a top one, a bottom one, or two of
 * them; pages expose their layout, their inner editor and a step that prepares them for removal.
 */
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;

namespace SyreLio.GmasIEC61131Programming.View.TabContainer
{
    public enum TabPageLayoutType
    {
        MainTool,
        MainToolWithTopAuxiliaryTool,
        MainToolWithBottomAuxiliaryTool,
        MainToolWithTwoAuxiliaryTools
    }

    public interface IPageWithLayout
    {
        TabPageLayoutType TabPageLayoutType { get; set; }
        IBaseEditor TabPageInnerEditor { get; }
        void PrepareTabPageToRemoving();
    }
}
