/*
 * Works out how many columns a multi-axes motion tool shows for a Maestro target. When the device
 * is connected and in operational mode, the count comes from its live Axes and Groups. Otherwise
 * it comes from the axis and group targets the workspace stores under the Maestro's name, and
 * those lists are handed to the tool model. Except for the early returns, the result is then
 * capped by the general settings.
 */
#region Usings

using System.Collections.Generic;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Target.Model;

using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Core.UI.WPF.ViewModel;

#endregion

namespace SyreLio.View.Model
{
    /// <summary>
    /// Helper class for the multi axes motion tools
    /// </summary>
    public class GmasMotionToolsHelper
    {
        public MaestroTargetModel PrevGmas;

        public GmasMotionToolsHelper()
        {
        }

        #region Methods

        /// <summary>
        /// Setting the number of columns and the maestro axes info of the tool model
        /// </summary>
        /// <param name="toolModel">the multi axes tool model</param>
        /// <param name="isWhileSelectedTargetChanged">if is called while selectedTarget changed</param>
        public void SetMaestroAxesInfo(GmasMultiAxesBaseToolModel toolModel, bool isWhileSelectedTargetChanged)
        {
            // Selections that are not a Maestro leave the column count untouched.
            var maestro = toolModel.SelectedTarget as MaestroTargetModel;

            if (maestro == null) return;

            if (maestro.Connected && maestro.IsOperationalMode)
            {
                // With neither list present it returns before the cap, keeping the previous column
                // count.
                if ((maestro.Axes == null) && (maestro.Groups == null)) return;

                if (maestro.Axes == null)
                {
                    // With no axes list, every group gets one column.
                    toolModel.CurrentNumOfColumns = maestro.Groups.Count;
                }
                else
                {
                    int counter = 0;
                    // Only ds402 axes get a column. E.g. 3 axes, 2 of that type, plus 1
                    // group gives 3 columns.
                    foreach (var axis in maestro.Axes)
                    {
                        if (axis.DeviceType == DeviceTypeEnum.ds402)
                            counter++;
                    }

                    if ((maestro.Groups == null))
                    {
                        toolModel.CurrentNumOfColumns = counter;
                    }
                    else
                    {
                        toolModel.CurrentNumOfColumns = counter + maestro.Groups.Count;
                    }
                }
            }
            else
            {
                // Offline path: every workspace axis counts, with no ds402 filter, e.g. 2 axes and
                // 1 group give 3 columns.
                List<TargetModel> axes = getAxesFromWs(maestro);
                List<TargetModel> groups = getGroupsFromWs(maestro);
                if (axes.Count > 0 || groups.Count > 0)
                {
                    toolModel.CurrentNumOfColumns = axes.Count + groups.Count;
                    toolModel.SetMaestroInfoFromWS(axes, groups, isWhileSelectedTargetChanged);
                }
                else
                {
                    toolModel.CurrentNumOfColumns = 0;
                    // With nothing stored, the tool model gets zero columns and null lists, so its
                    // stored Maestro info is reset as well.
                    toolModel.SetMaestroInfoFromWS(null, null, isWhileSelectedTargetChanged);
                }
            }

            // E.g. 10 computed columns with MultiAxisMaxNumOfColumns 8 end as 8; smaller counts
            // pass through.
            GeneralSettings set = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings;
            if (toolModel.CurrentNumOfColumns > set.MultiAxisMaxNumOfColumns)
                toolModel.CurrentNumOfColumns = set.MultiAxisMaxNumOfColumns;
        }

        /// <summary>
        /// demands whether current setup is set as default
        /// </summary>
        public bool IsAsDefaultSetUp(GmasMultiAxesBaseToolModel toolModel)
        {
            return false;
        }

        public List<TargetModel> getAxesFromWs(MaestroTargetModel maestro)
        {
            var axes = new TargetModelsCollection();
            // The workspace fills the collection by reference with targets matched by Maestro
            // name; the result is copied into a new List.
            MainModel.Instance.Workspace.Targets.GetMaestroNetworkNGTargets(maestro.Name, ref axes);
            return axes.ToList();
        }

        public List<TargetModel> getGroupsFromWs(MaestroTargetModel maestro)
        {
            var groups = new TargetModelsCollection();
            // Same lookup as the axes, but for the Maestro's group targets.
            MainModel.Instance.Workspace.Targets.GetMaestroGroupTargets(maestro.Name, ref groups);
            return groups.ToList();
        }
        #endregion
    }
}
