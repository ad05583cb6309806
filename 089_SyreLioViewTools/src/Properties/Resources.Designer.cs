// Strongly typed access to the strings and the image this part's views use. The texts are not
// known (no source text survived), so Resources.resx keeps empty values; the lamp image is a
// blank placeholder.
namespace SyreLio.View.Tools.Properties {
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.View.Tools.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Bitmap LED_indicator_2 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("LED_indicator_2", resourceCulture))); }
        }

        internal static string DriveProfilerParametersTitle {
            get { return ResourceManager.GetString("DriveProfilerParametersTitle", resourceCulture); }
        }

        internal static string Drive_ProfilerError_Header {
            get { return ResourceManager.GetString("Drive_ProfilerError_Header", resourceCulture); }
        }

        internal static string GMAS_ProfilerError_Header {
            get { return ResourceManager.GetString("GMAS_ProfilerError_Header", resourceCulture); }
        }

        internal static string GmasProfilerParametersTitle {
            get { return ResourceManager.GetString("GmasProfilerParametersTitle", resourceCulture); }
        }

        internal static string PrameterExplorerInvalidFormat {
            get { return ResourceManager.GetString("PrameterExplorerInvalidFormat", resourceCulture); }
        }

        internal static string UpdateFailed {
            get { return ResourceManager.GetString("UpdateFailed", resourceCulture); }
        }

        internal static string Value {
            get { return ResourceManager.GetString("Value", resourceCulture); }
        }
    }
}
