// Strongly typed access to the strings this part's views show. The texts themselves are not
// known (no source text survived), so Resources.resx keeps empty values.
namespace SyreLio.DriveProgramming.View.Properties {
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.DriveProgramming.View.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CannotSet_RemoveBreakpoint {
            get { return ResourceManager.GetString("CannotSet_RemoveBreakpoint", resourceCulture); }
        }

        internal static string FileNotAssociatedWithProject {
            get { return ResourceManager.GetString("FileNotAssociatedWithProject", resourceCulture); }
        }
    }
}
