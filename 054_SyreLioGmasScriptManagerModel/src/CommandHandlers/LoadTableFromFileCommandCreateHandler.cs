/*
 * Extends the "TableType" choice list of a load-table-from-file command with the motion table
 * types that the connected target supports. Execute checks two feature names on the target, each
 * through a cast to MaestroTargetModel and an IsContainsFeature call. For each feature found, it
 * appends one enum entry to the value list of the "TableType" property. Targets of any other model
 * type get no extra entries.
 */
using System.Collections.ObjectModel;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.PropertyGrid.Utils;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.GmasScriptManager.Model.CommandHandlers
{
    public class LoadTableFromFileCommandCreateHandler : IScriptCommandHandler
    {
        /// <summary>
        /// The checks run in a fixed order, so when both features are present the PVT quintic entry
        /// comes before the OSpline entry in the list.
        /// </summary>
        public void Execute(Collection<IPropItem> propertyList, ITargetModel gmasTarget)
        {
            bool maestroContainsPVTQuinticTypeFeatures = IsMaestroContainsPVTQuinticTypeFeatures(gmasTarget);
            if (maestroContainsPVTQuinticTypeFeatures)
            {
                AddTablePVTFileQuinticCubItem(propertyList);
            }

            bool maestroContainsOSplineTypeFeatures = IsMaestroContainsOSplineTypeFeatures(gmasTarget);
            if (maestroContainsOSplineTypeFeatures)
            {
                AddTableOSplineFileItem(propertyList);
            }
        }

        private void AddTablePVTFileQuinticCubItem(Collection<IPropItem> propertyList)
        {
            //Add Combobox item
            IPropItem option = PropertyGridUtils.GetProperty(propertyList, "TableType");
            // A missing "TableType" property or a null value list leaves everything unchanged,
            // with no error.
            if (option != null)
            {
                ObservableCollection<ListItemModel> parentItems = option.ValuesList;
                if (parentItems != null)
                {
                    // Add Table PVT Quintic and Cubic source File
                    var listSource = NC_MOTION_TABLE_TYPE_ENUM.NC_MOTION_TABLE_TYPE_PVT_QUINTIC_TABLE;
                    string displayName = listSource.ToString();
                    // The display text is the enum member name from ToString. Nothing looks for an
                    // existing entry first, so each run appends a new item.
                    var listItemSource = new ListItemModel { Value = listSource, DisplayName = displayName };
                    parentItems.Add(listItemSource);
                }
            }
        }

        private bool IsMaestroContainsPVTQuinticTypeFeatures(ITargetModel maestroTarget)
        {
            string feature = NotationConventions.MaestroFeatureVersion_PVT_QUINTIC_TYPE;
            // The "as" cast yields null for any target that is not a MaestroTargetModel, and the
            // && then returns false without querying features.
            var maestroTargetModel = maestroTarget as MaestroTargetModel;
            bool isMaestroContainsPvtQuinticTypeFeatures = maestroTargetModel != null && maestroTargetModel.IsContainsFeature(feature);
            return isMaestroContainsPvtQuinticTypeFeatures;
        }

        private void AddTableOSplineFileItem(Collection<IPropItem> propertyList)
        {
            //Add Combobox item
            IPropItem option = PropertyGridUtils.GetProperty(propertyList, "TableType");
            if (option != null)
            {
                ObservableCollection<ListItemModel> parentItems = option.ValuesList;
                if (parentItems != null)
                {
                    // Add Table OSpline source File
                    var listSource = NC_MOTION_TABLE_TYPE_ENUM.NC_MOTION_TABLE_TYPE_T_OSPLINE_TABLE;
                    string displayName = listSource.ToString();
                    var listItemSource = new ListItemModel { Value = listSource, DisplayName = displayName };
                    parentItems.Add(listItemSource);
                }
            }
        }

        private bool IsMaestroContainsOSplineTypeFeatures(ITargetModel maestroTarget)
        {
            // This is the same check as the PVT one, but it uses the online spline feature name.
            string feature = NotationConventions.MaestroFeatureVersion_PT_ONLINE_SPLINE;
            var maestroTargetModel = maestroTarget as MaestroTargetModel;
            bool isMaestroContainsOSplineTypeFeatures = maestroTargetModel != null && maestroTargetModel.IsContainsFeature(feature);
            return isMaestroContainsOSplineTypeFeatures;
        }
    }
}
