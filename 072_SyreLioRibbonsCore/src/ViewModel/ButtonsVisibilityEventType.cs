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
        // Raised on every connect and disconnect (not only the first and the last) of a Gold
        // drive on a controller's EtherCAT network and of a SimplIQ drive connected directly.
        GoldConnectedEcat,
        GoldDisconnectedEcat,
        SimpliqConnectedUsb,
        SimpliqDisconnectedUsb,
    }
}
