// Strongly typed access to the strings this part's models show. The texts themselves are not
// known (no source text survived), so Resources.resx keeps empty values.
namespace SyreLio.DriveProgramming.Model.Properties {
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.DriveProgramming.Model.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string LinkProjectToTarget {
            get { return ResourceManager.GetString("LinkProjectToTarget", resourceCulture); }
        }

        internal static string TargetAlreadyContainProject {
            get { return ResourceManager.GetString("TargetAlreadyContainProject", resourceCulture); }
        }

        internal static string TargetIsRunningCanNotLinkProject {
            get { return ResourceManager.GetString("TargetIsRunningCanNotLinkProject", resourceCulture); }
        }

        internal static string WorkspacTree_CANNetwork {
            get { return ResourceManager.GetString("WorkspacTree_CANNetwork", resourceCulture); }
        }

        internal static string WorkspacTree_EtherCATNetwork {
            get { return ResourceManager.GetString("WorkspacTree_EtherCATNetwork", resourceCulture); }
        }

        internal static string WorkspacTree_Gateway {
            get { return ResourceManager.GetString("WorkspacTree_Gateway", resourceCulture); }
        }

        internal static string WorkspacTree_Groups {
            get { return ResourceManager.GetString("WorkspacTree_Groups", resourceCulture); }
        }

        internal static string WorkspacTree_RootName {
            get { return ResourceManager.GetString("WorkspacTree_RootName", resourceCulture); }
        }

        internal static string WorkspacTree_RootNoName {
            get { return ResourceManager.GetString("WorkspacTree_RootNoName", resourceCulture); }
        }
    }
}
