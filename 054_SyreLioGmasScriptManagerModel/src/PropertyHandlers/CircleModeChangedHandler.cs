/*
 * Sets up the circle-arc properties from the selected circle mode. The changed value is cast to
 * NC_CIRC_MODE_ENUM, and each mode decides which of AuxPoint, EndPoint, Angle, PathChoice and
 * ArcShortLong are visible and what label AuxPoint carries. All five are looked up by name,
 * flagged FromHandler for the whole switch, then unflagged, and a refresh is always requested. In
 * angle mode the angle can be seeded from the end point, and the angle property's own handler is
 * then run.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.GmasScriptManager.Model.Properties;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class CircleModeChangedHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            // Each of the five names must be present in the list, because the lookup results are
            // used without null checks.
            var propertyAuxPoint = propertyList.FirstOrDefault(x => x.Name == "AuxPoint");
            var propertyEndPoint = propertyList.FirstOrDefault(x => x.Name == "EndPoint");
            var propertyAngle = propertyList.FirstOrDefault(x => x.Name == "Angle");
            var propertyPathChoice = propertyList.FirstOrDefault(x => x.Name == "PathChoice");
            var propertyArcShortLong = propertyList.FirstOrDefault(x => x.Name == "ArcShortLong");

            propertyAuxPoint.FromHandler = true;
            propertyEndPoint.FromHandler = true;
            propertyAngle.FromHandler = true;
            propertyPathChoice.FromHandler = true;
            propertyArcShortLong.FromHandler = true;

            // A value outside the five listed modes matches no case. Visibility and labels then
            // stay as they were, but the flags are still cleared and a refresh is still requested.
            switch ((NC_CIRC_MODE_ENUM)changedProperty.GetValue())
            {
                case NC_CIRC_MODE_ENUM.mcCircModeNone:
                    propertyAuxPoint.IsPropertyVisible = false;
                    propertyEndPoint.IsPropertyVisible = false;
                    propertyArcShortLong.IsPropertyVisible = false;
                    propertyPathChoice.IsPropertyVisible = false;
                    propertyAngle.IsPropertyVisible = false;
                    break;
                // The border, center and middle modes all show AuxPoint and EndPoint and hide
                // Angle. They differ in the AuxPoint label and in the extras: border shows
                // neither, center shows ArcShortLong only, and middle shows both ArcShortLong and
                // PathChoice.
                case NC_CIRC_MODE_ENUM.mcCircModeBorder:
                    VisibleAuxAndEndPoint(propertyAuxPoint, propertyEndPoint, propertyAngle);
                    propertyAuxPoint.DisplayName = Resources.BorderPointDisplayName;
                    propertyArcShortLong.IsPropertyVisible = false;
                    propertyPathChoice.IsPropertyVisible = false;
                    break;
                case NC_CIRC_MODE_ENUM.mcCircModeCenter:
                    VisibleAuxAndEndPoint(propertyAuxPoint, propertyEndPoint, propertyAngle);
                    propertyAuxPoint.DisplayName = Resources.CenterPointDisplayName;
                    propertyArcShortLong.IsPropertyVisible = true;
                    propertyPathChoice.IsPropertyVisible = false;
                    break;
                case NC_CIRC_MODE_ENUM.mcCircModeMiddle:
                    VisibleAuxAndEndPoint(propertyAuxPoint, propertyEndPoint, propertyAngle);
                    propertyAuxPoint.DisplayName = Resources.DirectionVectorDisplayName;
                    propertyArcShortLong.IsPropertyVisible = true;
                    propertyPathChoice.IsPropertyVisible = true;
                    break;
                case NC_CIRC_MODE_ENUM.mcCircModeAngle:
                    VisibleAuxAndAngle(propertyAuxPoint, propertyEndPoint, propertyAngle);
                    // Seeding is skipped when the changed property carries FromSetModel, leaving
                    // the Angle value as it is in that case.
                    if (!changedProperty.FromSetModel)
                    {
                        SetAngle(propertyEndPoint, propertyAngle, propertyList);
                    }

                    propertyAuxPoint.DisplayName = Resources.CenterPointDisplayName;
                    propertyArcShortLong.IsPropertyVisible = false;
                    propertyPathChoice.IsPropertyVisible = false;
                    break;
            }
            propertyAuxPoint.FromHandler = false;
            propertyEndPoint.FromHandler = false;
            propertyAngle.FromHandler = false;
            propertyPathChoice.FromHandler = false;
            propertyArcShortLong.FromHandler = false;
            refresh = true;
        }

        /// <summary>
        /// Angle-mode layout: AuxPoint and Angle are shown in place of EndPoint.
        /// </summary>
        private void VisibleAuxAndAngle(IPropItem auxPointProperty, IPropItem endPointProperty, IPropItem angleProperty)
        {
            auxPointProperty.IsPropertyVisible = true;
            endPointProperty.IsPropertyVisible = false;
            angleProperty.IsPropertyVisible = true;
        }

        /// <summary>
        /// Copies the first element of the EndPoint array into Angle, then runs Angle's own change
        /// handler so its dependents follow. The handler's refresh result is discarded because
        /// Execute already requests one. Example: an end point of {90, 0} sets Angle to 90. Nothing
        /// happens while EndPoint has no value.
        /// </summary>
        private void SetAngle(IPropItem endPointProperty, IPropItem angleProperty, Collection<IPropItem> propertyList)
        {
            if (endPointProperty != null && endPointProperty.GetValue() !=null)
            {
                double endPointValue = ((double[])endPointProperty.GetValue())[0]; //X dimention value

                angleProperty.SetValue(endPointValue);

                if (angleProperty.PropItemChangedHandler != null)
                {
                    bool tempRefresh;
                    angleProperty.PropItemChangedHandler.Execute(angleProperty, propertyList, out tempRefresh);
                }
            }
        }

        /// <summary>
        /// Layout shared by the border, center and middle modes.
        /// </summary>
        private void VisibleAuxAndEndPoint(IPropItem auxPointProperty, IPropItem endPointProperty, IPropItem angleProperty)
        {
            auxPointProperty.IsPropertyVisible = true;
            endPointProperty.IsPropertyVisible = true;
            angleProperty.IsPropertyVisible = false;
        }
    }
}
