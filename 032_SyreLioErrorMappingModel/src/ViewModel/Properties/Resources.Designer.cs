// Strongly typed access to the strings the error mapping views show for table limits. The texts
// themselves are not known (no source text survived), so Resources.resx keeps empty values.
namespace SyreLio.ErrorMapping.ViewModel.Properties {
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.ErrorMapping.ViewModel.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string InvalidEndPositionTitle {
            get { return ResourceManager.GetString("InvalidEndPositionTitle", resourceCulture); }
        }

        public static string InvalidEndPosistionMessage {
            get { return ResourceManager.GetString("InvalidEndPosistionMessage", resourceCulture); }
        }

        public static string InvalidNumberOfPointsTitle {
            get { return ResourceManager.GetString("InvalidNumberOfPointsTitle", resourceCulture); }
        }

        public static string InvalidNumberOfPointsMessage {
            get { return ResourceManager.GetString("InvalidNumberOfPointsMessage", resourceCulture); }
        }

        public static string InvalidNumberOfPointsAndChangeValueMessage {
            get { return ResourceManager.GetString("InvalidNumberOfPointsAndChangeValueMessage", resourceCulture); }
        }
    }
}
