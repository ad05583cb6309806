/*
 * Names each tree event handler a caller may record as last invoked.
 */
namespace SyreLio.Core.UI.Tree
{
    public enum TreeCallWays
    {
        NoFunctionCalled,
        MouseDownCalled,
        BeforeSelectCalled,
        AfterSelectCalled,
        MouseUpCalled,
        BeforeCheckCalled,
        AfterCheckCalled
    };
}
