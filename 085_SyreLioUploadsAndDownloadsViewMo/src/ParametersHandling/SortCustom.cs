/*
 * Orders upload/download rows, each wrapping an UploadDownloadViewModel, so that gateway children
 * sit next to their parent device. Compare is the IComparer entry point. It classifies each row's
 * Target through PersonalityUtils as USB, CAN/Ethernet/EthernetCANopen or None, and matches a
 * child's ParentGMASName against a USB row's Name. Among children of one parent, the
 * GatewayAutomaticMatchingByID setting chooses between ordering by name suffix and ordering by ID.
 * Compare3 and Compare2 apply the same kind of rules to the row's Source model, reading its Type,
 * ParentName, Name and ID directly. They also move rows named NotationConventions.None to the end.
 * The setting comes from the lazily loaded SettingsModel property, which every comparison reads.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Strings;
using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
using System.Collections;

namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
    public class SortCustom : IComparer
    {
        private Settings.Model.ToolSettings.ApplicationParametersToolSettingsModel _settingsModel;
        public Settings.Model.ToolSettings.ApplicationParametersToolSettingsModel SettingsModel
        {
            get
            {
                // On first access, the tool settings entry is looked up by its SettingsID. If
                // absent, a new default instance is created and stored back into the shared
                // ToolSettings dictionary, so later readers get the same object.
                if (_settingsModel == null)
                {
                    Settings.Model.SettingsModel settings = Core.Model.EASApplicationContext.Instance.CurrentSettingsModel;
                    string id = Settings.Model.ToolSettings.ApplicationParametersToolSettingsModel.SettingsID;
                    if (settings.ToolSettings.ContainsKey(id))
                    {
                        _settingsModel = settings.ToolSettings[id] as Settings.Model.ToolSettings.ApplicationParametersToolSettingsModel;
                    }
                    else
                    {
                        _settingsModel = new Settings.Model.ToolSettings.ApplicationParametersToolSettingsModel();
                        settings.ToolSettings[id] = _settingsModel;
                    }
                }
                return _settingsModel;
            }

        }
        /// <summary>
        /// Returns negative when x sorts before y. Both arguments are cast with as, so a
        /// non-UploadDownloadViewModel x causes a NullReferenceException when its params model is
        /// read; only y's params model is null-checked.
        /// </summary>
        public int Compare(object x, object y)
        {
            bool isGatewayAutomaticMatchingByID = SettingsModel.GatewayAutomaticMatchingByID;
            DownloadParamsModel x1 = (x as UploadDownloadViewModel).UpDownloadParamsModel;
            DownloadParamsModel y1 = (y as UploadDownloadViewModel).UpDownloadParamsModel;
            if (y1 != null)
            {
                // USB against USB compares names with string.CompareTo, for example "GW1" against
                // "GW2" gives a negative result.
                switch (Target.Model.PersonalityUtils.GetTargetDeviceType(x1.Target))
                {
                    case DraleLix.Common.EASComponents.Personality.DeviceType.USB:
                        switch (Target.Model.PersonalityUtils.GetTargetDeviceType(y1.Target))
                        {
                            case DraleLix.Common.EASComponents.Personality.DeviceType.USB:
                                {
                                    if (x1.Target.Name == y1.Target.Name)
                                    {
                                        return 0;
                                    }
                                    return x1.Target.Name.CompareTo(y1.Target.Name);
                                }

                            case DraleLix.Common.EASComponents.Personality.DeviceType.CAN:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.Ethernet:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.EthernetCANopen:
                                // A USB row x against a child y: if y names a parent, the USB name
                                // is compared with that parent name, and an exact match returns -1
                                // so the parent precedes its own child. A child with no parent
                                // name sorts before the USB row.
                                if (!string.IsNullOrEmpty(y1.Target.ParentGMASName))
                                {
                                    if (x1.Target.Name != y1.Target.ParentGMASName)
                                    {
                                        return x1.Target.Name.CompareTo(y1.Target.ParentGMASName);
                                    }
                                    return -1;
                                }
                                return 1;
                            case DraleLix.Common.EASComponents.Personality.DeviceType.None:
                                return -1;
                            default:
                                return 1;
                        }
                    case DraleLix.Common.EASComponents.Personality.DeviceType.CAN:
                    case DraleLix.Common.EASComponents.Personality.DeviceType.Ethernet:
                    case DraleLix.Common.EASComponents.Personality.DeviceType.EthernetCANopen:
                        switch (Target.Model.PersonalityUtils.GetTargetDeviceType(y1.Target))
                        {
                            case DraleLix.Common.EASComponents.Personality.DeviceType.USB:
                                // The mirror of the USB-first case: a child whose parent name
                                // equals the USB row's name returns 1 so it follows its parent,
                                // and a child without a parent sorts first.
                                if (!string.IsNullOrEmpty(x1.Target.ParentGMASName))
                                {
                                    if (x1.Target.ParentGMASName != y1.Target.Name)
                                    {
                                        return x1.Target.ParentGMASName.CompareTo(y1.Target.Name);
                                    }
                                    return 1;
                                }
                                return -1;
                            case DraleLix.Common.EASComponents.Personality.DeviceType.CAN:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.Ethernet:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.EthernetCANopen:
                                // Without ID matching, children of the same parent are ordered by
                                // the text after the last '.'. "GW1.Axis2" against "GW1.Axis10"
                                // compares "Axis2" with "Axis10", so Axis10 sorts first. A name
                                // with no '.' gives LastIndexOf -1, and +1 makes the whole name
                                // the key.
                                if (!isGatewayAutomaticMatchingByID)
                                {
                                    if (!string.IsNullOrEmpty(x1.Target.ParentGMASName))
                                    {
                                        if (x1.Target.ParentGMASName == y1.Target.ParentGMASName)
                                        {
                                            return (string.Compare(x1.Target.Name.Substring(x1.Target.Name.LastIndexOf('.') + 1), y1.Target.Name.Substring(y1.Target.Name.LastIndexOf('.') + 1)));
                                        }
                                        // The null test applies only to y's parent name; an empty
                                        // parent name on y falls through to the CompareTo below.
                                        if (y1.Target.ParentGMASName == null)
                                            return 1;
                                        return x1.Target.ParentGMASName.CompareTo(y1.Target.ParentGMASName);
                                    }
                                    else if (!string.IsNullOrEmpty(y1.Target.ParentGMASName))
                                        return -1;
                                    else
                                    {
                                        return (string.Compare(x1.Target.Name, y1.Target.Name));
                                    }
                                }
                                else if (!string.IsNullOrEmpty(x1.Target.ParentGMASName))
                                {
                                    // With ID matching, siblings are ordered by Target.ID instead
                                    // of the name suffix; the cases for different or missing
                                    // parents match the name-based branch.
                                    if (x1.Target.ParentGMASName == y1.Target.ParentGMASName)
                                    {
                                        return x1.Target.ID.CompareTo(y1.Target.ID);
                                    }
                                    if (y1.Target.ParentGMASName == null)
                                        return 1;
                                    return x1.Target.ParentGMASName.CompareTo(y1.Target.ParentGMASName);
                                }
                                else if (!string.IsNullOrEmpty(y1.Target.ParentGMASName))
                                    return -1;
                                else
                                {
                                    return (string.Compare(x1.Target.Name, y1.Target.Name));
                                }

                            case DraleLix.Common.EASComponents.Personality.DeviceType.None:
                                // Every row of type None sorts after a CAN or Ethernet row, as
                                // it does after a USB row.
                                return -1;
                            // Any other device type of y places the CAN or Ethernet row x after
                            // it.
                            default:
                                return 1;
                        }
                    // A None row x equals a row with the same name, sorts before the
                    // NotationConventions.None placeholder, is ordered by name among other None
                    // rows, and otherwise sorts after typed rows.
                    case DraleLix.Common.EASComponents.Personality.DeviceType.None:
                        if (x1.Target.Name == y1.Target.Name)
                        {
                            return 0;
                        }
                        if (y1.Target.Name == NotationConventions.None)
                            return -1;
                        if (Target.Model.PersonalityUtils.GetTargetDeviceType(y1.Target) == DraleLix.Common.EASComponents.Personality.DeviceType.None)
                        {
                            return x1.Target.Name.CompareTo(y1.Target.Name);
                        }
                        return 1;
                    default:
                        return 1;
                }
            }
            // A row y without a params model makes x sort first.
            return -1;
        }



        /// <summary>
        /// Uses Source.Type as given instead of PersonalityUtils. Parent names are tested only
        /// against null here, so an empty ParentName is compared like any other name.
        /// </summary>
        public int Compare3(object x, object y)
        {
            bool isGatewayAutomaticMatchingByID = SettingsModel.GatewayAutomaticMatchingByID;
            SourceDownloadParamsModel x1 = (x as UploadDownloadViewModel).UpDownloadParamsModel.Source;
            SourceDownloadParamsModel y1 = (y as UploadDownloadViewModel).UpDownloadParamsModel.Source;
            if (y1 != null)
            {
                // Two placeholder rows are equal, and a placeholder x sorts after anything else. A
                // placeholder y is handled inside the type branches below.
                if (x1.Name == NotationConventions.None && y1.Name == NotationConventions.None)
                {
                    return 0;
                }
                if (x1.Name == NotationConventions.None && y1.Name != NotationConventions.None)
                {
                    return 1;
                }
                switch (x1.Type)
                {
                    case DraleLix.Common.EASComponents.Personality.DeviceType.USB:
                        switch (y1.Type)
                        {
                            case DraleLix.Common.EASComponents.Personality.DeviceType.USB:
                                {
                                    if (x1.Name == y1.Name)
                                    {
                                        return 0;
                                    }
                                    return x1.Name.CompareTo(y1.Name);
                                }

                            case DraleLix.Common.EASComponents.Personality.DeviceType.CAN:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.Ethernet:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.EthernetCANopen:
                                // A USB row x sorts before its own child and before a child with
                                // no parent; otherwise the USB name is compared with the child's
                                // parent name.
                                if (y1.ParentName != null)
                                {
                                    if (x1.Name != y1.ParentName)
                                    {
                                        return x1.Name.CompareTo(y1.ParentName);
                                    }
                                    return -1;
                                }
                                return -1;
                            case DraleLix.Common.EASComponents.Personality.DeviceType.None:
                                return -1;
                            default:
                                return 1;
                        }
                    case DraleLix.Common.EASComponents.Personality.DeviceType.CAN:
                    case DraleLix.Common.EASComponents.Personality.DeviceType.Ethernet:
                    case DraleLix.Common.EASComponents.Personality.DeviceType.EthernetCANopen:
                        switch (y1.Type)
                        {
                            case DraleLix.Common.EASComponents.Personality.DeviceType.USB:
                                // A child x follows its USB parent and also follows a USB row when
                                // it has no parent name.
                                if (x1.ParentName != null)
                                {
                                    if (x1.ParentName != y1.Name)
                                    {
                                        return x1.ParentName.CompareTo(y1.Name);
                                    }
                                    return 1;
                                }
                                return 1;
                            case DraleLix.Common.EASComponents.Personality.DeviceType.CAN:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.Ethernet:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.EthernetCANopen:
                                if (!isGatewayAutomaticMatchingByID)
                                {
                                    // Equal names count as equal before any parent check, so two
                                    // same-named children from different parents compare as 0.
                                    if (x1.Name == y1.Name)
                                    {
                                        return 0;
                                    }
                                    if (x1.ParentName != null)
                                    {
                                        if (x1.ParentName == y1.ParentName)
                                        {
                                            return (string.Compare(x1.Name.Substring(x1.Name.LastIndexOf('.') + 1), y1.Name.Substring(y1.Name.LastIndexOf('.') + 1)));
                                        }
                                        // Unlike Compare, a child with a parent sorts before a
                                        // parentless one here. Children of different parents are
                                        // compared by their full Names, not by their parent names.
                                        if (y1.ParentName == null)
                                            return -1;
                                        return x1.Name.CompareTo(y1.Name);

                                    }
                                    else if (y1.ParentName != null)
                                        return 1;
                                    else
                                    {
                                        return (string.Compare(x1.Name, y1.Name));
                                    }
                                }
                                else
                                {
                                    // With ID matching, equal IDs return 0 before parents are
                                    // looked at; siblings are then ordered by ID, and other pairs
                                    // by Name as in the name-based branch.
                                    if (x1.ID == y1.ID)
                                    {
                                        return 0;
                                    }
                                    if (x1.ParentName != null)
                                    {
                                        if (x1.ParentName == y1.ParentName)
                                        {
                                            return x1.ID.CompareTo(y1.ID);
                                        }
                                        if (y1.ParentName == null)
                                            return -1;
                                        return x1.Name.CompareTo(y1.Name);

                                    }
                                    else if (y1.ParentName != null)
                                        return 1;
                                    else
                                    {
                                        return (string.Compare(x1.Name, y1.Name));
                                    }
                                }
                            // A CAN or Ethernet row sorts before the placeholder and is otherwise
                            // compared by name with a None row.
                            case DraleLix.Common.EASComponents.Personality.DeviceType.None:
                                if (y1.Name == NotationConventions.None)
                                    return -1;
                                return x1.Name.CompareTo(y1.Name);
                            default:
                                return 1;
                        }
                    // Same rules as the None branch of Compare, but the type test reads y's
                    // Source.Type directly.
                    case DraleLix.Common.EASComponents.Personality.DeviceType.None:
                        if (x1.Name == y1.Name)
                        {
                            return 0;
                        }
                        if (y1.Name == NotationConventions.None)
                            return -1;
                        if (y1.Type == DraleLix.Common.EASComponents.Personality.DeviceType.None)
                        {
                            return x1.Name.CompareTo(y1.Name);
                        }
                        return 1;
                    default:
                        return 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Applies the same rules as Compare3, branch for branch, to the row's Source model.
        /// </summary>
        public int Compare2(object x, object y)
        {
            bool isGatewayAutomaticMatchingByID = SettingsModel.GatewayAutomaticMatchingByID;
            SourceDownloadParamsModel x1 = (x as UploadDownloadViewModel).UpDownloadParamsModel.Source;
            SourceDownloadParamsModel y1 = (y as UploadDownloadViewModel).UpDownloadParamsModel.Source;
            if (y1 != null)
            {
                // Placeholder rows are handled first: two placeholders are equal, and a
                // placeholder x sorts last.
                if (x1.Name == NotationConventions.None && y1.Name == NotationConventions.None)
                {
                    return 0;
                }
                if (x1.Name == NotationConventions.None && y1.Name != NotationConventions.None)
                {
                    return 1;
                }
                switch (x1.Type)
                {
                    case DraleLix.Common.EASComponents.Personality.DeviceType.USB:
                        switch (y1.Type)
                        {
                            case DraleLix.Common.EASComponents.Personality.DeviceType.USB:
                                {
                                    if (x1.Name == y1.Name)
                                    {
                                        return 0;
                                    }
                                    return x1.Name.CompareTo(y1.Name);
                                }

                            case DraleLix.Common.EASComponents.Personality.DeviceType.CAN:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.Ethernet:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.EthernetCANopen:
                                // A USB parent sorts before its own child and before a parentless
                                // child.
                                if (y1.ParentName != null)
                                {
                                    if (x1.Name != y1.ParentName)
                                    {
                                        return x1.Name.CompareTo(y1.ParentName);
                                    }
                                    return -1;
                                }
                                return -1;
                            case DraleLix.Common.EASComponents.Personality.DeviceType.None:
                                return -1;
                            default:
                                return 1;
                        }
                    case DraleLix.Common.EASComponents.Personality.DeviceType.CAN:
                    case DraleLix.Common.EASComponents.Personality.DeviceType.Ethernet:
                    case DraleLix.Common.EASComponents.Personality.DeviceType.EthernetCANopen:
                        switch (y1.Type)
                        {
                            case DraleLix.Common.EASComponents.Personality.DeviceType.USB:
                                if (x1.ParentName != null)
                                {
                                    if (x1.ParentName != y1.Name)
                                    {
                                        return x1.ParentName.CompareTo(y1.Name);
                                    }
                                    return 1;
                                }
                                return 1;
                            case DraleLix.Common.EASComponents.Personality.DeviceType.CAN:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.Ethernet:
                            case DraleLix.Common.EASComponents.Personality.DeviceType.EthernetCANopen:
                                if (!isGatewayAutomaticMatchingByID)
                                {
                                    // Without ID matching, equal names are equal. Siblings are
                                    // ordered by the text after the last '.', a parented child
                                    // sorts before a parentless one, and other pairs by full Name.
                                    if (x1.Name == y1.Name)
                                    {
                                        return 0;
                                    }
                                    if (x1.ParentName != null)
                                    {
                                        if (x1.ParentName == y1.ParentName)
                                        {
                                            return (string.Compare(x1.Name.Substring(x1.Name.LastIndexOf('.') + 1), y1.Name.Substring(y1.Name.LastIndexOf('.') + 1)));
                                        }
                                        if (y1.ParentName == null)
                                            return -1;
                                        return x1.Name.CompareTo(y1.Name);

                                    }
                                    else if (y1.ParentName != null)
                                        return 1;
                                    else
                                    {
                                        return (string.Compare(x1.Name, y1.Name));
                                    }
                                }
                                else
                                {
                                    // With ID matching, equal IDs are equal and siblings are
                                    // ordered by ID.
                                    if (x1.ID == y1.ID)
                                    {
                                        return 0;
                                    }
                                    if (x1.ParentName != null)
                                    {
                                        if (x1.ParentName == y1.ParentName)
                                        {
                                            return x1.ID.CompareTo(y1.ID);
                                        }
                                        if (y1.ParentName == null)
                                            return -1;
                                        return x1.Name.CompareTo(y1.Name);

                                    }
                                    else if (y1.ParentName != null)
                                        return 1;
                                    else
                                    {
                                        return (string.Compare(x1.Name, y1.Name));
                                    }
                                }

                            case DraleLix.Common.EASComponents.Personality.DeviceType.None:
                                if (y1.Name == NotationConventions.None)
                                    return -1;
                                return x1.Name.CompareTo(y1.Name);
                            default:
                                return 1;
                        }
                    // A None row sorts after typed rows and before the placeholder, and is ordered
                    // by name among None rows.
                    case DraleLix.Common.EASComponents.Personality.DeviceType.None:
                        if (x1.Name == y1.Name)
                        {
                            return 0;
                        }
                        if (y1.Name == NotationConventions.None)
                            return -1;
                        if (y1.Type == DraleLix.Common.EASComponents.Personality.DeviceType.None)
                        {
                            return x1.Name.CompareTo(y1.Name);
                        }
                        return 1;
                    default:
                        return 1;
                }
            }
            // A y row with a null Source makes x sort first.
            return -1;
        }



    }
}
