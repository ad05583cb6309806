// Strongly typed access to the motion status texts of the controller panels. The texts are not
// known (no source text survived), so MotionResources.resx keeps empty values.
namespace SyreLio.View.Tools.Properties {
    internal class MotionResources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.View.Tools.Properties.MotionResources", typeof(MotionResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string InMotion {
            get { return ResourceManager.GetString("InMotion", resourceCulture); }
        }

        internal static string MotionStatus_Home {
            get { return ResourceManager.GetString("MotionStatus_Home", resourceCulture); }
        }

        internal static string PLCStatusDisabled {
            get { return ResourceManager.GetString("PLCStatusDisabled", resourceCulture); }
        }

        internal static string PLCStatusError {
            get { return ResourceManager.GetString("PLCStatusError", resourceCulture); }
        }

        internal static string PLCStatusStandBy {
            get { return ResourceManager.GetString("PLCStatusStandBy", resourceCulture); }
        }

        internal static string PLCStatusStopping {
            get { return ResourceManager.GetString("PLCStatusStopping", resourceCulture); }
        }

        internal static string PLCStatusSyncMotion {
            get { return ResourceManager.GetString("PLCStatusSyncMotion", resourceCulture); }
        }
    }
}
