namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// A delegate for AllTargetsStatusChanged() method of the GMAS script manager.
    /// </summary>
    public delegate void UpdateRibbon();

}
