/*
 * Adjusts which homing parameters are visible in a property grid after the homing method value
 * changes. It finds the acceleration item by its name or by the older name "Acceleration", and
 * changes no visibility if neither exists. Each call first restores a base layout, with
 * acceleration and the velocities shown and the limit and detection items hidden, then shows or
 * hides items for methods 35, 33 and 34, and -1 to -4. It always reports that the grid needs a
 * refresh.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tools.Model.Properties;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    public class HomingMethodChangedHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            #region 2_4 Handling

            IPropItem homeAcceleration = propertyList.FirstOrDefault(x => x.Name == "HomeAcceleration" );

           
            if (homeAcceleration == null)
            {
                // 2.1 backward compatibility - temporary
                homeAcceleration = propertyList.FirstOrDefault(x => x.Name == "Acceleration" );
            }
            // Without an acceleration item nothing is changed, but refresh is still set below.
            if (homeAcceleration != null)
            {
                IPropItem velocityHigh = propertyList.FirstOrDefault
                    (x => x.Name == "VelocityHigh");

                IPropItem velocityLow = propertyList.FirstOrDefault
                    (x => x.Name == "VelocityLow");

                IPropItem distanceLimit = propertyList.FirstOrDefault
                    (x => x.Name == "DistanceLimit");

                IPropItem torqueLimit = propertyList.FirstOrDefault
                    (x => x.Name == "TorqueLimit");

                IPropItem detectionTimeLimit = propertyList.FirstOrDefault
                    (x => x.Name == "DetectionTimeLimit");

                IPropItem detectionVelocityLimit = propertyList.FirstOrDefault
                    (x => x.Name == "DetectionVelocityLimit");

                homeAcceleration.IsPropertyVisible = true;

                // When VelocityHigh is present, VelocityLow and both detection items are used as
                // present too.
                if (velocityHigh != null)
                {
                    velocityHigh.IsPropertyVisible = true;
                    velocityLow.IsPropertyVisible = true;
                    // The label is reset on each call because the end of the method may have
                    // switched it to the plain velocity label on an earlier call.
                    velocityLow.DisplayName = Resources.VelocityLowProperty_DispalyName;
                    velocityLow.ResetToolTip();
                    detectionTimeLimit.IsPropertyVisible = false;
                    detectionVelocityLimit.IsPropertyVisible = false;
                }

                distanceLimit.IsPropertyVisible = false;
                torqueLimit.IsPropertyVisible = false;

                // Methods not listed keep the base layout set above.
                switch ((int)changedProperty.GetValue())
                {
                    // Method 35 hides acceleration and both velocities.
                    case 35:
                        {
                            homeAcceleration.IsPropertyVisible = false;

                            if (velocityHigh != null)
                            {
                                velocityHigh.IsPropertyVisible = false;
                                velocityLow.IsPropertyVisible = false;
                            }

                            break;
                        }
                    // Methods 33 and 34 keep the low velocity but hide the high one.
                    case 33:
                    case 34:
                        {
                            if (velocityHigh != null)
                            {
                                velocityHigh.IsPropertyVisible = false;
                            }

                            break;
                        }
                    // Methods -1 to -4 show the distance and torque limits and, when velocity
                    // items exist, both detection limits, hiding the high velocity.
                    case -4:
                    case -3:
                    case -2:
                    case -1:
                        {
                            distanceLimit.IsPropertyVisible = true;
                            torqueLimit.IsPropertyVisible = true;

                            if (velocityHigh != null)
                            {
                                detectionTimeLimit.IsPropertyVisible = true;
                                detectionVelocityLimit.IsPropertyVisible = true;
                                velocityHigh.IsPropertyVisible = false;
                            }

                            break;
                        }
                }

                // Whenever the high velocity ends up hidden, the low velocity takes the plain
                // velocity label; e.g. method 33 leaves only VelocityLow shown, labeled as
                // velocity.
                if (velocityHigh != null && !velocityHigh.IsPropertyVisible)
                {
                    velocityLow.DisplayName = Resources.VelocityProperty_DispalyName;
                    velocityLow.ResetToolTip();
                }
            }

            #endregion

            refresh = true;
        }
    }
}
