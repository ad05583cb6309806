namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Conditions on connected devices. Each "AtLeastOne" value is paired with its "No" opposite.
    /// </summary>
    public enum ButtonsVisibilityEventType
    {
        AtLeastOneGmasCANConnected,
        AtLeastOneGmasEtherCATConnected,
        AtLeastOneGmasConnected,
        NoGmasCANConnected,
        NoGmasEtherCATConnected,
        NoGmasConnected,
        AtLeastOnePlatConnected,
        NoPlatConnected,
        AtLeastOneNGConnected,
        NoNGConnected,
        AtLeastOneSimpliqConnected,
        NoSimpliqConnected,
        AtLeastOneSimpliqHostConnected,
        NoSimpliqHostConnected,
        AtLeastOneGoldHostConnected,
        NoGoldHostConnected,
        AtLeastOneNgSuitableForDlFwConnected,
        NoNgSuitableForDlFwConnected,
    }
}
